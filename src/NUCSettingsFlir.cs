using System.Windows;
using BidentifieR100.Protocols;
using EvdebexSDK.Communication;

namespace BidentifieR100
{
    /// <summary>
    /// NUC type and interval over the cable; the main window's NUC controls show what the device
    /// reports.
    /// </summary>
    public class NUCSettingsFlir
    {
        private readonly MainWindow mainWindow;
        private readonly ICommunication communication;
        private readonly Commands commands;
        private readonly IReceive receive = new Interfaces.ReceiveOX();
        private byte[] result = new byte[0];

        public NUCSettingsFlir(MainWindow _MainWindow, ICommunication _communication, Commands _commands)
        {
            mainWindow = _MainWindow;
            communication = _communication;
            commands = _commands;
        }

        /// <summary>
        /// Reply byte 3 is the NUC type, with the codes the Wi-Fi reply uses: 1 manual, 2 auto, 3
        /// external. Only auto reads the interval as well.
        /// </summary>
        public void StartUpCheck()
        {
            SendReceive.SendAndReceive(communication, receive, commands.GetFFCType(), out result);
            switch (result[3])
            {
                case 0x01:
                    mainWindow.manualFFC.IsChecked = true;
                    break;
                case 0x02:
                    mainWindow.autoFFC.IsChecked = true;
                    GetTime();
                    break;
                case 0x03:
                    mainWindow.externalNuc.IsChecked = true;
                    break;
            }
        }

        public void GetTime()
        {
            foreach (var cmd in commands.GetAutoNucTime())
            {
                SendReceive.SendAndReceive(communication, receive, cmd, out result);
            }
            mainWindow.TimeIntervalText.Text = result[3].ToString();
        }

        public void SetTime()
        {
            if (!byte.TryParse(mainWindow.TimeIntervalText.Text, out byte value))
            {
                MessageBox.Show("Value should be less than 255!");
                return;
            }
            foreach (var cmd in commands.SetNucTimeInterval(value))
            {
                SendReceive.SendAndReceive(communication, receive, cmd, out result);
            }
        }
    }
}
