/*
 * Adds a LocalizedText property in the designer to controls, tool strip items and column headers,
 * holding a resource key per component in a hashtable. When a key is set, at EndInit, and on each
 * LocaleChanged, the component's Text is replaced with the string for the current UI culture. The
 * key "(None)" leaves the text as it is. Both constructors subscribe to the static event, and
 * Dispose unsubscribes.
 */
using System;
using System.Drawing.Design;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace AnySerialPort.Localization
{
	[ProvideProperty("LocalizedText", typeof(System.ComponentModel.Component))]
	public class LocalizedTextProvider : System.ComponentModel.Component, IExtenderProvider, ISupportInitialize
	{
		internal const string DefaultText = "(None)";

		Hashtable localizedTextList = new Hashtable();
		private System.ComponentModel.Container components = null;

		public LocalizedTextProvider()
		{
			InitializeComponent();

			Locale.LocaleChanged += new EventHandler(LocaleChanged);
		}

		public LocalizedTextProvider(System.ComponentModel.IContainer container)
		{
			container.Add(this);

			InitializeComponent();

			Locale.LocaleChanged += new EventHandler(LocaleChanged);
		}

		#region IExtenderProvider Members

		public bool CanExtend(object extendee)
		{
			return extendee is Control
				|| extendee is ToolStripItem
				|| extendee is ColumnHeader;
		}

		#endregion

		#region ISupportInitialize Members

		public void BeginInit()
		{ }

		public void EndInit()
		{
			Refresh();
		}

		#endregion

		public void Refresh()
		{
			foreach (Component component in localizedTextList.Keys)
			{
				UpdateText(component);
			}
		}

		void LocaleChanged(object sender, EventArgs e)
		{
			Refresh();
		}

		[DefaultValue(DefaultText)]
		[DisplayName("Localized Text")]
		[Editor(typeof(LocalizedTextEditor), typeof(UITypeEditor))]
		public string GetLocalizedText(System.ComponentModel.Component component)
		{
			if (localizedTextList.ContainsKey(component)
				&& localizedTextList[component] != null)
				return (string)localizedTextList[component];

			// Components that were never set, or were set to null, report "(None)", so UpdateText
			// skips them.
			return DefaultText;
		}

		public void SetLocalizedText(System.ComponentModel.Component component, string value)
		{
			// A null or "(None)" key is still stored, but the existing Text is kept.
			localizedTextList[component] = value;

			if (value != null && value != DefaultText)
				UpdateText(component);
		}

		private void UpdateText(Component component)
		{
			string name = GetLocalizedText(component);

			// "(None)" is no resource key: such a component keeps its caption, as in SetLocalizedText.
			if (name != null && name.Length > 0 && name != DefaultText)
			{
				if (component is Control)
				{
					(component as Control).Text = Locale.GetString(name);
				}
				else if (component is ToolStripItem)
				{
					(component as ToolStripItem).Text = Locale.GetString(name);
				}
				else if (component is ColumnHeader)
				{
					(component as ColumnHeader).Text = Locale.GetString(name);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// LocaleChanged is static, so without this removal a disposed provider would stay
				// referenced and keep refreshing. Removing a new delegate works because delegates
				// for the same method and target compare equal.
				Locale.LocaleChanged -= new EventHandler(LocaleChanged);
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
