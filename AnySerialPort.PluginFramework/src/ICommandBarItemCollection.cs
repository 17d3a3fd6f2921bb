using System;
using System.Collections.Generic;
using Image = System.Drawing.Image;
using EventHandler = System.EventHandler;

namespace AnySerialPort.PluginFramework
{
    /// <summary>
    /// Represents an ordered collection of command bar items.
    /// </summary>
    public interface ICommandBarItemCollection : IList<ICommandBarItem>
    {
        #region Collection/List Methods

        #region AddRange

        /// <summary>
        /// Adds the elements of the specified collection to the end of the list.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of the list. 
        /// The collection itself cannot be null.
        /// </param>
        void AddRange(IEnumerable<ICommandBarItem> collection);

        #endregion

        #region AddButton

        /// <summary>
        /// Adds a new command bar item of type button to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the Click event.
        /// </param>
        ICommandBarButton AddButton(string text, EventHandler onClick);

        /// <summary>
        /// Adds a new command bar item of type button to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="image">
        /// The image of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the Click event.
        /// </param>
        ICommandBarButton AddButton(string text, Image image, EventHandler onClick);

        #endregion

        #region AddComboBox

        /// <summary>
        /// Adds a new command bar item of type combo box to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onSelectedIndexChanged">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the SelectedIndexChanged event.
        /// </param>
        ICommandBarComboBox AddComboBox(string text, EventHandler onSelectedIndexChanged);

        #endregion

        #region AddDropDown

        /// <summary>
        /// Adds a new command bar item of type drop down button to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onItemClicked">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the Click event.
        /// </param>
        ICommandBarDropDownButton AddDropDown(string text, EventHandler onItemClicked);

        #endregion

        #region AddLabel

        /// <summary>
        /// Adds a new command bar item of type label to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onClick">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the Click event.
        /// </param>
        ICommandBarLabel AddLabel(string text, EventHandler onClick);

        #endregion

        #region AddSeparator

        /// <summary>
        /// Adds a new command bar item of type separator to the end of the list.
        /// </summary>
        ICommandBarSeparator AddSeparator();

        #endregion

        #region AddTextBox

        /// <summary>
        /// Adds a new command bar item of type text box to the end of the list.
        /// </summary>
        /// <param name="text">
        /// The text of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        ICommandBarTextBox AddTextBox(string text);

        #endregion

        #region AddProgressBar

        /// <summary>
        /// Adds a new command bar item of type progress bar to the end of the list.
        /// </summary>
        /// <param name="name">
        /// The name of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        ICommandBarProgressBar AddProgressBar(string name);

        #endregion

        #region AddMenu

        /// <summary>
        /// Adds a new command bar item of type drop down menu to the end of the list.
        /// </summary>
        /// <param name="name">
        /// The name of the <see cref="ICommandBarItem"/> instance.
        /// </param>
        /// <param name="onItemClicked">
        /// A <see cref="EventHandler"/> that represents the callback method 
        /// that will be invoked on the Click event.
        /// </param>
        ICommandBarMenu AddMenu(string name, EventHandler onItemClicked);

        #endregion   

        #endregion
    }
}
