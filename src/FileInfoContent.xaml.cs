/*
 * Shows the case name, server name and file user name of a Command.UI.Common FileInfo in three
 * text fields; the parameterless constructor leaves them as the XAML defines.
 */
using System.Windows;
using System.Windows.Controls;
using Command.UI.Common;

namespace CommandPlayer
{
    /// <summary>
    /// Interaction logic for FileInfoContent.xaml
    /// </summary>
    internal partial class FileInfoContent : UserControl
    {
        public FileInfoContent()
        {
            this.InitializeComponent();
        }

        public FileInfoContent(FileInfo fi)
        {
            this.InitializeComponent();
            LoadFileInfo(fi);
        }

        /// <summary>
        /// fi must not be null, since each property is read without a check.
        /// </summary>
        void LoadFileInfo(FileInfo fi)
        {
            CtlCaseName.Text = fi.CaseName;
            CtlFileServerName.Text = fi.ServerName;
            CtlFileUserName.Text = fi.FileUserName;
        }
    }
}
