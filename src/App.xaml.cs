/*
 * Sets up application-wide startup: the command-line arguments are saved to a static field, and
 * the log folder prefix and UI language are set when the Startup event fires.
 */
using System.Windows;

namespace CommandPlayer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static so other windows can read the command-line arguments; null until OnStartup runs.
        /// </summary>
        public static string[] Args;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Set before base.OnStartup, which raises the Startup event, so App_Startup and any
            // other Startup handlers already see Args.
            Args = e.Args;
            base.OnStartup(e);
        }

        public App()
        {
            this.Startup += new StartupEventHandler(App_Startup);
            this.Exit += new ExitEventHandler(App_Exit);
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
        }

        void App_Startup(object sender, StartupEventArgs e)
        {
            ZensaLix.Command.Log.LogFolderPrefix = "CommandPlayer_Log";

            // Load internationalized language
            Command.UI.Localization.LanguageHelper.Initialize();
        }

        void App_Exit(object sender, ExitEventArgs e)
        {
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
        }
    }
}
