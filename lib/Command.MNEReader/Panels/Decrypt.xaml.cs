using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Command.MNEReader.Services;
using Command.UI.Localization;

namespace Command.MNEReader.Panels
{
    /// <summary>
    /// Decrypts one .mne file into the .cme beside it, on a worker thread.
    /// </summary>
    public partial class Decrypt : UserControl, IDisposable
    {
        private readonly string m_FilePath;

        // Set while a decryption runs.
        private CancellationTokenSource m_Cancel;
        private Action m_NextStep;

        public Decrypt(string filePath)
        {
            InitializeComponent();

            m_FilePath = filePath;
            TxtFileName.Text = Path.GetFileName(filePath);
        }

        /// <summary>
        /// False while a decryption runs.
        /// </summary>
        public bool CanClose
        {
            get { return m_Cancel == null; }
        }

        private async void BtnDecrypt_Click(object sender, RoutedEventArgs e)
        {
            string password = CtlPassword.Password;
            if (string.IsNullOrEmpty(password))
            {
                TxtStatus.Text = Strings.MNEReader_EmptyPassword;
                return;
            }

            m_Cancel = new CancellationTokenSource();
            CancellationToken token = m_Cancel.Token;
            Progress<double> progress = new Progress<double>(part => CtlProgress.Value = part);

            BtnDecrypt.IsEnabled = false;
            CtlPassword.IsEnabled = false;
            CtlProgress.Value = 0;
            TxtStatus.Text = Strings.Common_Working;
            LogService.Logger?.Log(0, "Decryption started: " + m_FilePath);

            try
            {
                string cmePath = await Task.Run(() => MneDecryptor.Decrypt(m_FilePath, password, token, progress));
                TxtStatus.Text = string.Format(Strings.MNEReader_Done, cmePath);
                LogService.Logger?.Log(0, "Decryption ended: " + cmePath);
            }
            catch (OperationCanceledException)
            {
                TxtStatus.Text = Strings.MNEReader_Cancelled;
                LogService.Logger?.Log(1, "Decryption cancelled: " + m_FilePath);
            }
            catch (Exception ex)
            {
                TxtStatus.Text = ex.Message;
                LogService.Logger?.LogException(ex, "Decryption failed: " + m_FilePath);
            }

            m_Cancel.Dispose();
            m_Cancel = null;
            BtnDecrypt.IsEnabled = true;
            CtlPassword.IsEnabled = true;

            Action nextStep = m_NextStep;
            m_NextStep = null;
            nextStep?.Invoke();
        }

        /// <summary>
        /// Called while a decryption runs: cancels it, and calls next once the worker has
        /// stopped. Of several calls before then, the last one's next runs, once.
        /// </summary>
        public void RequestClose(Action next)
        {
            m_NextStep = next;
            m_Cancel.Cancel();
        }

        /// <summary>
        /// Clears the password.
        /// </summary>
        public void Dispose()
        {
            CtlPassword.Clear();
        }
    }
}
