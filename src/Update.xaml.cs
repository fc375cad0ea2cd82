/*
 * Window that starts device updates over the SSH session taken from MainWindow. Each button sends
 * one command string through SSH.SendToMcuSsh. The server update runs its command on a background
 * task while a second task animates the progress bar on a fixed timer, not tied to the command's
 * real progress.
 */
using Renci.SshNet;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace BidentifieR100
{
    /// <summary>
    /// Update.xaml 的交互逻辑
    /// </summary>
    public partial class Update : Window
    {
        /// <summary>
        /// Shell command sent as-is to the device for the server-based update.
        /// </summary>
        public static string UPDATEServer = "swupdate -L -d '-u http://updates.example/bdr-100e-update.swu' -p \"reboot\"";
        private MainWindow mainWindow;
        public SshClient sshClient;
        public Update(MainWindow _mainWindow)
        {
            InitializeComponent();
            mainWindow = _mainWindow;
            // The client is read once here, so a later replacement of mainWindow.sshClient is not
            // seen by this window.
            sshClient = mainWindow.sshClient;
        }
        private void UpdateFromServer_Click(object sender, RoutedEventArgs e)
        {

            // Both tasks start together and neither waits for the other.
            Task.Run(() => this.UpdateProgress());
            Task.Run(() => SSH.SendToMcuSsh(UPDATEServer, sshClient));
        }


        private void UpdateFromWeb_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the server update, these handlers send on the UI thread, so the window waits
            // for SendToMcuSsh to return.
            SSH.SendToMcuSsh(EvdebexCmd.UPDATELocal, sshClient);
        }

        private void Flashing_Click(object sender, RoutedEventArgs e)
        {
            SSH.SendToMcuSsh(EvdebexCmd.FLASH, sshClient);
        }

        void UpdateProgress()
        {
            // i runs from 0 to 100 inclusive, giving 101 increments with a 430 ms sleep each,
            // about 43 seconds in all.
            for (int i = 0; i <= 100; i++)
            {
                // The loop runs on a pool thread, so each increment is queued onto the UI thread
                // that owns the progress control.
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    progress.Value += 1;
                }));
                Thread.Sleep(430);
            }
            MessageBox.Show("Done");
        }
    }
}
