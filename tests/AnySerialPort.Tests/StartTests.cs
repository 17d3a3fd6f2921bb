/*
 * Quick checks of startup pieces: the main window opens and is disposed on Close, Locale returns
 * text for core keys, and LocalizedTextProvider sets a control's Text and updates it when the
 * locale changes.
 */
using System.Windows.Forms;
using AnySerialPort.Localization;
using Xunit;

namespace AnySerialPort.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensAndCloses()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();
                Assert.True(form.Visible);
                Assert.NotNull(form.MainMenuStrip);
                form.Close();
                // Closing a shown form disposes it, so the using block's Dispose is a second call
                // on an already disposed form.
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void LocaleGivesTextForCoreKeys()
        {
            Assert.Equal("Port opened.", Locale.GetString("PORT_OPENED"));
            Assert.Contains("{0}", Locale.GetString("ERR_VALUE_MUST_BE_BETWEEN"));
        }

        [Fact]
        public void LocalizedTextProviderSetsTextAndRefreshesOnceOnLocaleChange()
        {
            using (var provider = new LocalizedTextProvider())
            using (var button = new Button())
            {
                provider.SetLocalizedText(button, "ID_OK");
                Assert.Equal("OK", button.Text);

                var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                try
                {
                    // Changing to the locale already in effect does not refresh captions, so the
                    // hand-set "changed" survives the second call. Switching back to the original
                    // culture does refresh and restores "OK". An empty culture name, the invariant
                    // culture, is mapped to "en-US".
                    Locale.ChangeLocale("fr-FR");
                    button.Text = "changed";
                    Locale.ChangeLocale("fr-FR");
                    Assert.Equal("changed", button.Text);
                    Locale.ChangeLocale(culture.Name == "" ? "en-US" : culture.Name);
                    Assert.Equal("OK", button.Text);
                }
                finally
                {
                    // Restores the thread's UI culture even when an assertion fails, so later
                    // tests still get English text.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                }

                // set back to the none entry: the caption stays through a refresh
                provider.SetLocalizedText(button, "(None)");
                button.Text = "mine";
                provider.EndInit();
                Assert.Equal("mine", button.Text);
            }
        }
    }
}
