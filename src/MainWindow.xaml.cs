/*
 * Hosts a media player whose main panel opens .cme files, while .mne files open in a separate
 * modeless reader window. Command-line arguments are parsed once the window has loaded. Switches
 * set the log level or process environment variables, and any other argument becomes a file that
 * is opened when the panel reports its plugin online. The open dialog, drag and drop and the
 * command line all lead to OpenFile(string), which picks the reader or the panel by extension; a
 * successful panel open sets Filename, which drives the title and the Evidence Info menu item.
 * Closing the window is cancelled while a reader is busy, and the reader's close callback closes
 * the window again once _applicationCloseDelayed has been set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

using ZensaLix.Command;
using ZensaLix.CommandPlayer.Theme.Controls;
using ZensaLix.CommandPlayer.Theme.Logos;
using ZensaLix.CommandPlayer.Assets.Icons;
using Command.UI;
using Command.UI.Controls;
using Command.UI.Panels;
using Command.UI.Localization;
using Command.UI.Utilities;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Telerik.Windows;
using Command.MNEReader.Panels;
using System.Windows.Controls;
using System.Windows.Threading;
using Command.MNEReader.Services;

namespace CommandPlayer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : WindowBorderless, INotifyPropertyChanged
    {
        /// <summary>
        /// Bindings in the window use this event because the constructor sets DataContext to the
        /// window itself.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private static Log LOG = Log.GetThisLog();

        /// <summary>
        /// Assigned to Log.LogPrefix in the constructor before any argument is parsed.
        /// </summary>
        private const string LOG_PREFIX = "CommandPlayerLog";

        /// <summary>
        /// The setter also raises MainWindowTitle because the title is computed from m_Filename. It
        /// has no equality check, so every assignment raises both notifications.
        /// </summary>
        public string Filename
        {
            get { return m_Filename; }
            set
            {
                m_Filename = value;
                OnPropertyChanged("MainWindowTitle");
                OnPropertyChanged("Filename");
            }
        }

        private const string CME_EXTENSION = ".cme";
        private const string MNE_EXTENSION = ".mne";
        /// <summary>
        /// Dropped files are matched against these by the end of the file name, ignoring case.
        /// </summary>
        private string[] _acceptedExtensions = new[] {
            CME_EXTENSION,
            MNE_EXTENSION,
        };

        /// <summary>
        /// Set by MainWindow_Closing when a reader blocks the close. The reader's close callback
        /// reads it to close the main window again once the reader has finished.
        /// </summary>
        private bool _applicationCloseDelayed = false;
        /// <summary>
        /// Saved when full screen is entered and restored when it is left, so it only holds a
        /// meaningful value after an enter.
        /// </summary>
        private WindowState _oldState;
        /// <summary>
        /// Set by the -p argument. It adds " Portable" to the title, starts the open dialog in the
        /// application folder and hides the Help menu item.
        /// </summary>
        private bool _isPortable;

        private bool _showAuthIcon = false;
        public bool ShowAuthIcon
        {
            get { return _showAuthIcon; }
            set
            {
                _showAuthIcon = value;
                OnPropertyChanged("ShowAuthIcon");
            }
        }

        /// <summary>
        /// Holds the single reader window that OpenMNEReader tracks; opening a new .mne file closes
        /// the previous one first.
        /// </summary>
        private RadWindow MneReaderWindow;

        /// <summary>
        /// Holds the last argument that was not a known switch. An empty value means no file is
        /// opened on startup.
        /// </summary>
        private string _commandLineFilename = "";


        string m_Filename = "";
        string m_MainWindowTitle = "Command Player";
        public string MainWindowTitle
        {
            get
            {
                // Example: portable mode with m_Filename "C:\data\case.cme" gives "Command Player
                // Portable - case.cme"; an empty filename leaves just the base text.
                string appPlayerTitle = m_MainWindowTitle;

                if (_isPortable)
                {
                    appPlayerTitle += " Portable";
                }

                // An exception from Path.GetFileName is swallowed, and the title is then shown
                // without the file part.
                try
                {
                    if (!string.IsNullOrEmpty(m_Filename))
                        appPlayerTitle += " - " + Path.GetFileName(m_Filename);
                }
                catch (Exception)
                {
                }

                return appPlayerTitle;
            }
        }

        public MainWindow()
        {
            // Error is the default level until ParseArgs, which runs on Loaded, applies any -l: or
            // /loglevel= switch.
            Log.BaseLogLevel = Log.LogLevel.Error;
            Log.LogPrefix = LOG_PREFIX;

            Loaded += MainWindow_Loaded;
            DataContext = this;

            // PanelMain is created by InitializeComponent, so the event subscriptions below must
            // come after it.
            InitializeComponent();

            // Attach to PanelMain events
            PanelMain.PluginOnline += panelMain_PluginOnline;
            PanelMain.FileOpened += panelMain_FileOpened;
            PanelMain.ModalDialog += PanelMain_ModalDialog;
            PanelMain.EnterFullScreen += panelMain_EnterFullScreen;

            // The |= adds TLS 1.2 to the process-wide protocol set while keeping the protocols
            // that are already enabled.
            System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;

            // Initialize Authentication Icons
            WaitAuth.State = "Working";
            WaitAuth.State = "InHeader";
        }

        private void PanelMain_ModalDialog(string title, object icon, object content)
        {
            // The panel's report ends the wait that BtnAuth_Click started.
            this.WaitAuth.Visibility = Visibility.Collapsed;
            this.BtnAuth.Visibility = Visibility.Visible;

            // A null or non-Dialog content only resets the authentication icons; nothing is shown.
            if (content == null)
                return;

            Dialog dlg = content as Dialog;

            if (dlg == null)
                return;
            else
            {
                dlg.VerticalAlignment = VerticalAlignment.Center;
                dlg.HorizontalAlignment = HorizontalAlignment.Center;
                // The dialog is shown inside LayoutRoot, centred over the window, and not as a
                // separate window.
                LayoutRoot.Children.Add(dlg);
                dlg.Show();
            }
        }

        private void panelMain_FileOpened(bool isFileOpened, string msg)
        {
            // On success the panel replaces the large-logo grid and the verify button is offered.
            if (isFileOpened)
            {
                this.PanelMain.Visibility = Visibility.Visible;
                LowGrid.Visibility = Visibility.Collapsed;

                //BtnAuth initial state
                this.BtnAuth.Visibility = Visibility.Visible;
                //WaitAuth Initial state
                this.WaitAuth.Visibility = Visibility.Collapsed;

                ShowAuthIcon = true;
            }
            else
            {
                this.PanelMain.Visibility = Visibility.Collapsed;
                //Logobig state
                LowGrid.Visibility = Visibility.Visible;

                // A failure with an empty message only switches back to the logo, without showing
                // an alert.
                if (!string.IsNullOrEmpty(msg))
                {
                    IconStatus iconStatus = new IconStatus() { State = "Warning" };
                    iconStatus.State = "InHeader";
                    RadWindow alert = new RadWindow();
                    alert.Owner = this;
                    alert.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

                    // Content
                    alert.Content = new TextBlock
                    {
                        Text = msg,
                        Margin = new Thickness(10),
                        TextWrapping = TextWrapping.Wrap,
                    };

                    // Title
                    alert.Header = Strings.Common_Error;
                    alert.Icon = iconStatus;

                    alert.HideMaximizeButton = true;
                    alert.ResizeMode = ResizeMode.NoResize;
                    alert.HideMinimizeButton = true;
                    alert.MinWidth = 300;
                    // ShowDialog blocks, so the authentication icons below are reset only after
                    // the alert has been closed.
                    alert.ShowDialog();
                }

                this.BtnAuth.Visibility = Visibility.Collapsed;
                this.WaitAuth.Visibility = Visibility.Collapsed;

                ShowAuthIcon = false;
            }
        }

        private void panelMain_PluginOnline(bool isOnline)
        {
            // The command-line file is opened only once the panel reports its plugin online.
            // BeginInvoke queues the open so that it runs after this event handler has returned.
            if (isOnline && !string.IsNullOrEmpty(_commandLineFilename))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    OpenFile(_commandLineFilename);
                }));
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // GetCommandLineArgs puts the executable path at index 0, which is why ParseArgs
            // starts its loop at 1.
            ParseArgs(Environment.GetCommandLineArgs());
        }

        private void ParseArgs(string[] args)
        {
            if (args == null)
            {
                return;
            }

            if (args.Length != 0)
            {
                // The arguments are joined with no separator, so they run together in the log.
                LOG.Debug("Args : " + string.Join("", args));
            }

            // Arguments are handled in order, so a later log level or file name replaces an
            // earlier one.
            for (int i = 1; i < args.Length; ++i)
            {
                // Example: "-l:debug" splits to "debug" and maps to Debug. "-l:foo" or "-l:" makes
                // GetLogLevelFromString throw, so the level falls back to Info, not to the
                // constructor's Error.
                if (args[i].StartsWith("-l:"))
                {
                    Log.LogLevel level = Log.LogLevel.Info;
                    try
                    {
                        level = GetLogLevelFromString(args[i].Split(':')[1]);
                    }
                    catch (Exception)
                    {
                        LOG.Error("Exception setting the LogLevel : Disabled, Fatal, Error, Warning, Info, Debug, Verbose");
                    }

                    Log.BaseLogLevel = level;
                }
                else if (args[i].StartsWith("/loglevel="))
                {
                    Log.LogLevel level = Log.LogLevel.Info;
                    try
                    {
                        level = GetLogLevelFromString(args[i].Split('=')[1]);
                    }
                    catch (Exception)
                    {
                        LOG.Error("Exception setting the LogLevel : Disabled, Fatal, Error, Warning, Info, Debug, Verbose");
                    }

                    Log.BaseLogLevel = level;
                }
                else if (args[i].CompareTo("-p") == 0)
                {
                    // Each environment switch writes its variable only when the variable is not
                    // already set, so a value inherited from the parent environment takes
                    // precedence.
                    if (Environment.GetEnvironmentVariable("DECODING_THREADS") == null)
                    {
                        Environment.SetEnvironmentVariable("DECODING_THREADS", "1");
                    }
                    _isPortable = true;
                    // The title binding has read MainWindowTitle already.
                    OnPropertyChanged("MainWindowTitle");
                }
                else if (args[i].CompareTo("-DEBUG") == 0)
                {
                    if (Environment.GetEnvironmentVariable("DEBUG") == null)
                    {
                        Environment.SetEnvironmentVariable("DEBUG", "True");
                    }
                }
                else if (args[i].CompareTo("-rd") == 0)
                {
                    if (Environment.GetEnvironmentVariable("DISABLE_SMOOTH_REVERSE") == null)
                    {
                        Environment.SetEnvironmentVariable("DISABLE_SMOOTH_REVERSE", "True");
                    }
                }
                else if (args[i].StartsWith("-rs:"))
                {
                    // Example: "-rs:64" stores "64". A non-numeric or missing value is logged, and
                    // continue skips to the next argument without setting anything.
                    int buff = 0;

                    try
                    {
                        buff = int.Parse(args[i].Split(':')[1]);
                    }
                    catch (Exception)
                    {
                        LOG.Error("Exception setting the Buffer Size for Reverse playback");
                        continue;
                    }

                    if (Environment.GetEnvironmentVariable("SMOOTH_REVERSE_BUFF_SIZE") == null)
                    {
                        Environment.SetEnvironmentVariable("SMOOTH_REVERSE_BUFF_SIZE", buff.ToString());
                    }
                }
                else if (args[i].CompareTo("-hw") == 0)
                {
                    if (Environment.GetEnvironmentVariable("HARDWARE_ACCELERATION") == null)
                    {
                        Environment.SetEnvironmentVariable("HARDWARE_ACCELERATION", "True");
                    }
                }
                else
                {
                    // Any unrecognised argument, including an unknown switch, is taken as the file
                    // to open.
                    _commandLineFilename = args[i];
                }
            }
        }

        private Log.LogLevel GetLogLevelFromString(string str)
        {
            // Matching ignores case, and the switch returns on all seven names; "WARNING" maps to
            // Warn. Any other string throws, and both callers then fall back to Info.
            Log.LogLevel logLevel = Log.LogLevel.Info;

            switch (str.ToUpperInvariant())
            {
                case "DEBUG":
                    logLevel = Log.LogLevel.Debug;
                    break;
                case "DISABLED":
                    logLevel = Log.LogLevel.Disabled;
                    break;
                case "ERROR":
                    logLevel = Log.LogLevel.Error;
                    break;
                case "FATAL":
                    logLevel = Log.LogLevel.Fatal;
                    break;
                case "INFO":
                    logLevel = Log.LogLevel.Info;
                    break;
                case "VERBOSE":
                    logLevel = Log.LogLevel.Verbose;
                    break;
                case "WARNING":
                    logLevel = Log.LogLevel.Warn;
                    break;
                default:
                    throw new Exception("Exception setting the LogLevel : Disabled, Fatal, Error, Warning, Info, Debug, Verbose");
            }

            return logLevel;
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            bool delaying = false;
            // Owned windows whose content is a RadWindow holding a Decrypt are the reader windows.
            // Each reader is closed whether or not it can close now; a busy reader cancels its own
            // close in MneReaderWindow_PreviewClosed and later closes this window again through
            // _applicationCloseDelayed.
            foreach (Window w in Application.Current.MainWindow.OwnedWindows)
            {
                RadWindow r = w?.Content as RadWindow;
                if (r != null)
                {
                    var decrypt = r.Content as Decrypt;
                    if (decrypt != null)
                    {
                        if (!decrypt.CanClose)
                        {
                            delaying = true;
                            _applicationCloseDelayed = true;
                        }

                        r.Close();
                    }
                }
            }

            // The application close is cancelled if any reader reported that it cannot close yet.
            e.Cancel = delaying;

            // The main panel and the logger are released only when the close goes ahead, so the
            // window stays usable while a delayed close waits.
            if (!delaying && PanelMain != null)
            {
                PanelMain.Dispose();
                PanelMain = null;
            }

            if (!delaying && LogService.Logger != null)
            {
                LogService.Logger = null;
            }

            BusySpinner.BusyContent = Strings.Common_Working;
            // The spinner stays visible while a delayed close waits and is cleared when the close
            // goes ahead.
            BusySpinner.IsBusy = delaying;
        }

        private void panelMain_EnterFullScreen(bool isFullScreen)
        {
            // The caption buttons are hidden while in full screen and shown again when it is left.
            ShowCaptionButtons = !isFullScreen;

            if (isFullScreen)
            {
                _oldState = WindowMain.WindowState;
                // The header row collapses to zero height. On leaving full screen it is restored
                // from the ApplicationHeaderHeight_Grid resource, which must hold a double because
                // of the cast.
                RowHeader.Height = new GridLength(0);
                WindowMain.WindowState = WindowState.Maximized;
                // SetResourceReference keeps the style tracking the resource if it changes.
                this.SetResourceReference(StyleProperty, "WindowBorderlessStyle_Fullscreen");
            }
            else
            {
                RowHeader.Height = new GridLength((double)FindResource("ApplicationHeaderHeight_Grid"));
                WindowMain.WindowState = _oldState;
                this.SetResourceReference(StyleProperty, "WindowBorderlessStyle");
            }
        }

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFile();
        }

        private void OpenFile()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (_isPortable)
            {
                // Only portable mode sets a starting folder; otherwise the dialog picks its own.
                dialog.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            }

            dialog.DefaultExt = CME_EXTENSION;
            // The filter has three entries: both types, .cme only and .mne only. The first is
            // selected by default.
            dialog.Filter = Strings.MainWindow_Command_Player_Files + " (*.cme;*.mne)|*.cme;*.mne" + "|" + Strings.MainWindow_Cme_files + " (*.cme)|*.cme" + "|" + Strings.MainWindow_Mne_Files + " (*.mne)|*.mne";

            if (dialog.ShowDialog() == true)
            {
                OpenFile(dialog.FileName);
            }
        }
        private bool HandleDroppedFile(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Takes the first dropped file with an accepted extension and ignores the rest.
                // Example: dropping a.txt, b.MNE and c.cme opens only b.MNE.
                var files = ((string[])e.Data.GetData(DataFormats.FileDrop))?.ToList();

                string file = files.FirstOrDefault(f =>
                {
                    var filename = Path.GetFileName(f);
                    foreach (string ext in _acceptedExtensions)
                    {
                        if (filename.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }

                    return false;
                });

                if (file != null)
                {
                    // The open is queued so that the drop handler returns first.
                    // MneReaderWindow_PreviewDropFile relies on this to close the reader before
                    // the new file is opened.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        OpenFile(file);
                    }));

                    // The return value tells the reader's drop handler whether to close its
                    // window.
                    return true;
                }
            }

            return false;
        }

        private void WindowMain_PreviewDropFile(object sender, DragEventArgs e)
        {
            HandleDroppedFile(e);
        }

        private void OpenFile(string filePath)
        {
            // Null, empty or whitespace paths are ignored.
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            // .mne files go to the reader and leave Filename and the title unchanged.
            if (Path.GetFileName(filePath).EndsWith(MNE_EXTENSION, StringComparison.OrdinalIgnoreCase))
            {
                OpenMNEReader(filePath);
                return;
            }

            // A failed open sets Filename to empty, which removes the file from the title and
            // disables the Evidence Info menu item.
            Filename = PanelMain.OpenFile(filePath)
                ? filePath
                : string.Empty;
        }

        private void menuOpen_Click(object sender, RadRoutedEventArgs e)
        {
            OpenFile();
        }

        private void menuAbout_Click(object sender, RadRoutedEventArgs e)
        {
            // The About window closes itself as soon as it loses activation, through
            // RadWindow_Deactivated.
            RadWindow myRadWindow = new RadWindow();

            myRadWindow.Owner = this;
            myRadWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // Content
            myRadWindow.Content = new AboutContent();

            // Title
            myRadWindow.Header = Strings.MainMenu_About;
            myRadWindow.Icon = new IconAbout();

            myRadWindow.HideMaximizeButton = true;
            myRadWindow.ResizeMode = ResizeMode.NoResize;
            myRadWindow.HideMinimizeButton = true;
            myRadWindow.Deactivated += RadWindow_Deactivated;
            myRadWindow.ShowDialog();
        }

        private void RadWindow_Deactivated(object sender, EventArgs e)
        {
            RadWindow myRadWindow = sender as RadWindow;

            if (myRadWindow != null)
            {
                // The handler is removed before Close so it runs only once per window; the owner
                // is then activated to take back focus.
                myRadWindow.Deactivated -= RadWindow_Deactivated;
                myRadWindow.Close();
                var ownerWindow = myRadWindow.Owner as Window;
                if (ownerWindow != null)
                {
                    ownerWindow.Activate();
                }
            }
        }

        private void menuEvidenceInfo_Click(object sender, RadRoutedEventArgs e)
        {
            RadWindow myRadWindow = new RadWindow();

            myRadWindow.Owner = this;
            myRadWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            // Content
            myRadWindow.Content = new FileInfoContent(PanelMain.OpenedFileInfo);

            // Title
            myRadWindow.Header = Strings.EvidenceInfo_InfoTitle;
            myRadWindow.Icon = new IconFileInfo();

            myRadWindow.HideMaximizeButton = true;
            myRadWindow.ResizeMode = ResizeMode.NoResize;
            myRadWindow.HideMinimizeButton = true;
            myRadWindow.Deactivated += RadWindow_Deactivated;
            myRadWindow.ShowDialog();
        }

        private void menuPreferences_Click(object sender, RadRoutedEventArgs e)
        {
            // The panel supplies the preferences dialog. A null result shows nothing; otherwise
            // the dialog is hosted in LayoutRoot like the panel's modal dialogs.
            Dialog dlg = PanelMain.PreferencesDialog();

            if (dlg == null)
                return;
            else
            {
                dlg.VerticalAlignment = VerticalAlignment.Center;
                dlg.HorizontalAlignment = HorizontalAlignment.Center;
                LayoutRoot.Children.Add(dlg);
                dlg.Show();
            }
        }

        private void menuHelp_Click(object sender, RadRoutedEventArgs e)
        {
            string pdfPath = string.Empty;
            try
            {
                pdfPath = AppDomain.CurrentDomain.BaseDirectory + @"\CommandPlayer.pdf";
                // Process.Start on a document path opens it through the shell's file association.
                // A missing file or missing viewer is only logged.
                Process.Start(pdfPath);
            }
            catch (Exception ex)
            {
                LOG.Error("Exception opening PDF guide (" + pdfPath + ")", ex.Message);
            }
        }

        private void RequestNavigateEventHandler(object sender, RequestNavigateEventArgs e)
        {
            // Opens the link's address through the shell.
            Process.Start(e.Uri.ToString());
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape only asks the panel to leave full screen when it is already in full screen;
            // otherwise the key is ignored here.
            if (PanelMain.IsInFullScreen && e.Key == Key.Escape)
            {
                PanelMain.EnterFullScreenMethod(sender, false);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region MainMenu Events

        private void RadMenuItemMainMenu_SubmenuOpened(object sender, RadRoutedEventArgs e)
        {
            // This is evaluated each time the main menu opens, so it follows the current Filename.
            MenuEvidenceInfo.IsEnabled = !string.IsNullOrEmpty(Filename);
        }

        #endregion
        private void mainButton_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isPortable)
            {
                // Help is hidden in portable mode, which depends on ParseArgs having already set
                // _isPortable.
                MenuHelp.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnAuth_Click(object sender, RoutedEventArgs e)
        {
            // Starts file verification and shows the wait icon. PanelMain_ModalDialog hides it
            // again and restores the button when the panel reports back.
            PanelMain.VerifyFile();
            this.BtnAuth.Visibility = Visibility.Collapsed;
            this.WaitAuth.Visibility = Visibility.Visible;
        }

        private void OpenMNEReader(string filePath)
        {
            // The reader services' logger is created on first use from LOG and cleared in
            // MainWindow_Closing when the close goes ahead.
            if (LogService.Logger == null)
            {
                LogService.Logger = new DependencyLogger(LOG);
            }

            if (MneReaderWindow != null)
            {
                // Closing the previous reader goes through MneReaderWindow_PreviewClosed, so a
                // busy reader defers its own close while the new window opens.
                MneReaderWindow.Close();
            }

            RadWindow myRadWindow = new RadWindow();
            myRadWindow.Owner = this;
            myRadWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;

            myRadWindow.Content = new Decrypt(filePath);
            myRadWindow.Header = new TextBlock()
            {
                TextTrimming = TextTrimming.CharacterEllipsis,
                Text = string.Format(Strings.MNEReader_Title, Path.GetFileName(filePath)),
            };
            myRadWindow.Icon = new IconMNEReader();

            myRadWindow.HideMaximizeButton = true;
            myRadWindow.ResizeMode = ResizeMode.NoResize;
            myRadWindow.HideMinimizeButton = true;
            myRadWindow.MinHeight = 100;
            myRadWindow.MaxHeight = 800;
            myRadWindow.Width = 650;
            // AllowDrop lets files dropped on the reader be handled by
            // MneReaderWindow_PreviewDropFile.
            myRadWindow.AllowDrop = true;
            MneReaderWindow = myRadWindow;

            MneReaderWindow.PreviewDrop += MneReaderWindow_PreviewDropFile;
            MneReaderWindow.PreviewClosed += MneReaderWindow_PreviewClosed;
            MneReaderWindow.Closed += MneReaderWindow_Closed;
            // Show keeps the reader modeless, so the main window stays usable.
            MneReaderWindow.Show();
        }

        private void MneReaderWindow_PreviewDropFile(object sender, DragEventArgs e)
        {
            // The reader is closed only when the drop held an accepted file; HandleDroppedFile has
            // already queued its opening.
            if (!HandleDroppedFile(e))
                return;

            RadWindow mneReaderWindow = sender as RadWindow;
            mneReaderWindow?.Close();

        }

        private void MneReaderWindow_PreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            var mneReaderWindow = sender as RadWindow;

            if (mneReaderWindow != null)
            {
                var mneReader = mneReaderWindow.Content as Decrypt;
                if (mneReader != null)
                {
                    // A reader that cannot close yet cancels this close and is handed a callback
                    // through RequestClose. The callback runs on the dispatcher, closes the reader
                    // again (which passes through this handler once more) and, if the application
                    // close was delayed, closes the main window so MainWindow_Closing runs again.
                    if (!mneReader.CanClose)
                    {
                        e.Cancel = true;

                        Action nextStep = () => {
                            Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        mneReaderWindow.Close();

                                        if (_applicationCloseDelayed)
                                        {
                                            this.Close();
                                        }
                                    }
                                    catch (Exception exception)
                                    {
                                        LOG.Error(exception, "Error MneReaderWindow_PreviewClosed callback: ");
                                    }
                                }));
                        };

                        mneReader.RequestClose(nextStep);
                    }
                    else
                    {
                        // A reader that can close is disposed here before its window finishes
                        // closing.
                        mneReader.Dispose();
                    }
                }
            }
        }

        private void MneReaderWindow_Closed(object sender, WindowClosedEventArgs e)
        {
            var closedMneReader = sender as RadWindow;

            if (closedMneReader != null)
            {
                // Detaches the drop and closed handlers from the closed reader and gives focus
                // back to the main window.
                closedMneReader.PreviewDrop -= MneReaderWindow_PreviewDropFile;
                closedMneReader.Closed -= MneReaderWindow_Closed;
            }

            Focus();
        }
    }
}
