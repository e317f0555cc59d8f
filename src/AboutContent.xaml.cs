/*
 * Fills the About panel: on construction it writes a version line with a bitness tag, loads
 * license.rtf from the application's base directory into the rich text box, and shows the app
 * instance GUID from LocalHostManager. Version and license loading each sit in their own try
 * block, so a failure in one leaves the other and the constructor unaffected. Hyperlinks in the
 * panel route to a handler that passes the URI to the OS shell.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CommandPlayer
{
    public partial class AboutContent : UserControl
    {
        private static readonly ZensaLix.Command.Log LOG = ZensaLix.Command.Log.GetThisLog();
        public AboutContent()
        {
            InitializeComponent();

            // LoadBranding runs after InitializeComponent because it writes into TxtVersion and
            // TxtLicense, which are only set once the XAML has loaded.
            LoadBranding();
            LogGuid.Text = ZensaLix.Command.Data.LocalHost.LocalHostManager.AppInstanceGuid;
        }

        private void LoadBranding()
        {

            #region Populate Version
            try
            {
                String bitnessSuffix = String.Empty;
                // Amd64 and IA64 both count as 64-bit and X86 as 32-bit; any other architecture,
                // such as MSIL for an AnyCPU build, leaves the suffix empty.
                if (System.Reflection.Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture == System.Reflection.ProcessorArchitecture.Amd64 || System.Reflection.Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture == System.Reflection.ProcessorArchitecture.IA64)
                {
                    bitnessSuffix = " (64bit)";

                }
                else if (System.Reflection.Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture == System.Reflection.ProcessorArchitecture.X86)
                {
                    bitnessSuffix = " (32bit)";

                }

                TxtVersion.Text = Command.UI.Localization.Strings.AboutPanel_PlayerVersion + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version + bitnessSuffix;
            }
            catch (Exception)
            {
            }
            #endregion

            #region Load License
            try
            {
                string licensePath = AppDomain.CurrentDomain.BaseDirectory + @"\license.rtf";
                System.IO.FileStream licenseStream = new System.IO.FileStream(licensePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                try
                {
                    // The range spans the whole document, so Load replaces the box's content
                    // rather than appending to it.
                    System.Windows.Documents.TextRange licenseTR = new System.Windows.Documents.TextRange(TxtLicense.Document.ContentStart, TxtLicense.Document.ContentEnd);
                    licenseTR.Load(licenseStream, DataFormats.Rtf);
                }
                finally
                {
                    // Closes the file stream even when RTF parsing throws.
                    licenseStream.Close();
                }
            }
            catch (Exception)
            {
                // Any exception from opening or parsing the file is caught here and logged, so the
                // panel still opens without the file's license text.
                LOG.Error("license.rtf file not found");
            }
            #endregion
        }

        private void RequestNavigateEventHandler(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // A URL string passed to Process.Start is opened by the shell with its default
            // handler, usually the browser.
            System.Diagnostics.Process.Start(e.Uri.ToString());
        }
    }
}
