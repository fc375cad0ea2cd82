/*
 * Sends commands to the device over an open SSH client and fetches its playlist over SFTP.
 * Commands containing "websimulator" run first, then after a pause `READ_SSH` runs, and its output
 * is returned. Other commands return their own output.
 */
using Renci.SshNet;
using System;
using System.Threading;

namespace BidentifieR100
{
    public static class SSH
    {
        private static int watchdog = 1000;
        public const string user = "root";
        public static readonly string psw = Properties.Settings.Default.SshPassword;

        /// <summary>
        /// Returns an empty string when the client is not connected or any step throws.
        /// </summary>
        public static string SendToMcuSsh(string command, SshClient sshClient)
        {
            string ret = "";
            try
            {
                if (sshClient.IsConnected)
                {
                    if (command.Contains("websimulator"))
                    {
                        var cmd1 = sshClient.RunCommand(command);
                        // Status requests wait an extra 3 s before the read-back, 3.65 s in all.
                        if (command == EvdebexCmd.SSH_Status)
                            Thread.Sleep(3000);
                        Thread.Sleep(650);
                        var cmd = sshClient.RunCommand(EvdebexCmd.READ_SSH);
                        ret = cmd.Result;
                    }
                    else
                    {
                        var cmd = sshClient.RunCommand(command);
                        Thread.Sleep(100);
                        ret = cmd.Result;
                    }

                }
            }
            catch (Exception)
            {

            }
            return ret;
        }

        public static void SftpDownload()
        {
            // The host is whatever text `path.txt` in the application folder holds, read as is.
            string ip = System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "path.txt");

            using (var sftp = new SftpClient(ip, user, psw))
            {
                try
                {
                    sftp.Connect();
                    // Create truncates, so playlist.txt holds only the downloaded list.
                    using (var fileStream = System.IO.File.Create(AppDomain.CurrentDomain.BaseDirectory + "playlist.txt"))
                    {
                        sftp.DownloadFile("/bdr/playlist.txt", fileStream);
                    }
                    sftp.Disconnect();
                }
                catch (Exception)
                {

                }
            }

        }
    }
}
