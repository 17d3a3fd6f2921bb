/*
 * Supplies a design-time drop-down for picking a resource key. The static constructor collects
 * every string-valued key from the embedded Locale resources once. EditValue fills a sorted
 * ListBox with those keys plus "(None)", shows it through the editor service and returns the
 * selection. A click closes the drop-down, and the service reference is held only during one
 * EditValue call.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Resources;
using System.Reflection;
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.IO;

namespace AnySerialPort.Localization
{
	public class LocalizedTextEditor : UITypeEditor
	{
		public LocalizedTextEditor()
			: base()
		{ }

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
				return UITypeEditorEditStyle.DropDown;
			else
				return base.GetEditStyle(context);
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null
				&& provider != null
				&& context.Instance != null)
			{
				try
				{
					wfes = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

					ListBox listBox = new ListBox();

					listBox.Click += new EventHandler(listBox_Click);
					FillListBox(listBox);

					listBox.SelectedItem = value;
					// DropDownControl blocks until the drop-down closes, so the selected item read
					// next is the user's pick.
					wfes.DropDownControl(listBox);

					return listBox.SelectedItem;
				}
				finally
				{
					wfes = null;
				}
			}
			else
				return value;
		}

		void listBox_Click(object sender, EventArgs e)
		{
			wfes.CloseDropDown();
		}

		static ArrayList keys;
		static LocalizedTextEditor()
		{
			keys = new ArrayList();

			// The manifest name is the base name plus ".resources"; if it is absent, keys stays
			// empty and the list offers only "(None)".
			Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(Locale.ResourceKey + ".resources");
			if (stream != null)
			{
				ResourceReader reader = new ResourceReader(stream);

				foreach (DictionaryEntry item in reader)
				{
					if (item.Value is string)
					{
						keys.Add((string)item.Key);
					}
				}
				reader.Close();
			}
		}

		void FillListBox(ListBox listBox)
		{
			listBox.Items.Add(LocalizedTextProvider.DefaultText);
			int maxWidth = 0;
			foreach (string key in keys)
			{
				listBox.Items.Add(key);
				if (key.Length > maxWidth)
					maxWidth = key.Length;
			}
			listBox.Sorted = true;
			// Width allows 8 pixels per character of the longest key, so a 20-character key gives
			// 160 pixels.
			listBox.Width = maxWidth * 8;
		}

		private IWindowsFormsEditorService wfes = null;
	}
}
