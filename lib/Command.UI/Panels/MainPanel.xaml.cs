using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

using Command.UI.Controls;
using Command.UI.Localization;
using Command.UI.Utilities;
using ZensaLix.Command;

namespace Command.UI.Panels
{
    /// <summary>
    /// Plays the videos of the open .cme evidence file, from a temporary folder of its own.
    /// </summary>
    public partial class MainPanel : UserControl, IDisposable
    {
        private static readonly Log LOG = Log.GetThisLog();

        private const string HARDWARE_ACCELERATION = "HARDWARE_ACCELERATION";

        /// <summary>
        /// Raised once with true, when the panel and its player are ready.
        /// </summary>
        public event Action<bool> PluginOnline;

        /// <summary>
        /// True with no message on success; false with a message naming the file and the fault.
        /// </summary>
        public event Action<bool, string> FileOpened;

        /// <summary>
        /// The title, an icon (none is given) and the Dialog to show over the window.
        /// </summary>
        public event Action<string, object, object> ModalDialog;

        public event Action<bool> EnterFullScreen;

        private CmeReader m_Reader;
        private string m_TempFolder;
        private bool m_IsPlaying;

        public MainPanel()
        {
            InitializeComponent();
        }

        public Common.FileInfo OpenedFileInfo { get; private set; }

        public bool IsInFullScreen { get; private set; }

        /// <summary>
        /// Set by the -hw switch and by the preferences.
        /// </summary>
        private static bool HardwareAcceleration
        {
            get { return string.Equals(Environment.GetEnvironmentVariable(HARDWARE_ACCELERATION), "True", StringComparison.OrdinalIgnoreCase); }
            set
            {
                Environment.SetEnvironmentVariable(HARDWARE_ACCELERATION, value.ToString());
                ApplyRenderMode();
            }
        }

        private static void ApplyRenderMode()
        {
            RenderOptions.ProcessRenderMode = HardwareAcceleration ? RenderMode.Default : RenderMode.SoftwareOnly;
        }

        private void MainPanel_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MainPanel_Loaded;

            // The window's Loaded, raised before its children's, has read the command line.
            ApplyRenderMode();
            PluginOnline?.Invoke(true);
        }

        /// <summary>
        /// Closes the open file first, so a failure leaves no file open.
        /// </summary>
        public bool OpenFile(string path)
        {
            CloseFile();

            string tempFolder = Path.Combine(Path.GetTempPath(), "CommandPlayer_" + Guid.NewGuid().ToString("N"));
            CmeReader reader;
            try
            {
                reader = new CmeReader(path);
                Directory.CreateDirectory(tempFolder);
                reader.ExtractVideos(tempFolder);
            }
            catch (Exception ex)
            {
                LOG.Error(ex, "Error opening " + path);
                DeleteFolder(tempFolder);
                FileOpened?.Invoke(false, string.Format(Strings.MainPanel_OpenFailed, path, ex.Message));
                return false;
            }

            m_Reader = reader;
            m_TempFolder = tempFolder;
            OpenedFileInfo = reader.Info;

            // Selecting the first video plays it.
            CtlVideos.ItemsSource = reader.Videos;
            CtlVideos.SelectedIndex = 0;

            FileOpened?.Invoke(true, null);
            return true;
        }

        /// <summary>
        /// Checks the open file on a worker thread, then reports through ModalDialog.
        /// </summary>
        public async void VerifyFile()
        {
            CmeReader reader = m_Reader;
            string text;
            try
            {
                List<string> failed = await Task.Run(() => reader.Verify());
                text = failed.Count == 0
                    ? Strings.MainPanel_VerifyIntact
                    : string.Format(Strings.MainPanel_VerifyChanged, string.Join(", ", failed));
            }
            catch (Exception ex)
            {
                LOG.Error(ex, "Error verifying the file");
                text = ex.Message;
            }

            // A file closed in the meantime has nothing left to report.
            if (reader != m_Reader)
                return;

            Dialog dlg = new Dialog
            {
                Title = Strings.MainPanel_Verify,
                Body = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 },
            };
            ModalDialog?.Invoke(dlg.Title, null, dlg);
        }

        public Dialog PreferencesDialog()
        {
            CheckBox hardwareAcceleration = new CheckBox
            {
                Content = Strings.MainPanel_HardwareAcceleration,
                IsChecked = HardwareAcceleration,
            };
            hardwareAcceleration.Click += (s, e) => HardwareAcceleration = hardwareAcceleration.IsChecked == true;

            return new Dialog { Title = Strings.MainPanel_Preferences, Body = hardwareAcceleration };
        }

        public void EnterFullScreenMethod(object sender, bool isFullScreen)
        {
            IsInFullScreen = isFullScreen;
            EnterFullScreen?.Invoke(isFullScreen);
        }

        private void BtnFullScreen_Click(object sender, RoutedEventArgs e)
        {
            EnterFullScreenMethod(sender, !IsInFullScreen);
        }

        private void BtnPlayPause_Click(object sender, RoutedEventArgs e)
        {
            if (Player.Source == null)
                return;

            if (m_IsPlaying)
                Player.Pause();
            else
                Player.Play();

            m_IsPlaying = !m_IsPlaying;
        }

        private void CtlVideos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string video = CtlVideos.SelectedItem as string;
            if (video == null)
                return;

            Player.Source = new Uri(Path.Combine(m_TempFolder, Path.GetFileName(video)));
            Player.Play();
            m_IsPlaying = true;
        }

        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            Player.Stop();
            m_IsPlaying = false;
        }

        private void Player_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            LOG.Error(e.ErrorException, "Error playing " + Player.Source);
            m_IsPlaying = false;
        }

        private void CloseFile()
        {
            Player.Stop();
            Player.Source = null;
            m_IsPlaying = false;
            CtlVideos.ItemsSource = null;
            m_Reader = null;
            OpenedFileInfo = null;

            if (m_TempFolder != null)
            {
                DeleteFolder(m_TempFolder);
                m_TempFolder = null;
            }
        }

        private static void DeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex, "Error deleting " + folder);
            }
        }

        /// <summary>
        /// Stops the player and deletes its temporary folder.
        /// </summary>
        public void Dispose()
        {
            CloseFile();
        }
    }
}
