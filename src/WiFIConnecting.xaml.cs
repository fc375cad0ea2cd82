using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SimpleWifi;

namespace BidentifieR100
{
    /// <summary>
    /// Joins the camera's hotspot and hands its address to the main window.
    /// </summary>
    public partial class WiFIConnecting : Window
    {
        private MainWindow main;
        private List<AccessPoint> accessPoints;

        public WiFIConnecting(MainWindow _MainWindow)
        {
            InitializeComponent();
            main = _MainWindow;
        }

        /// <summary>
        /// wifiList rows line up with accessPoints, so the selected index names the network.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ipText.Text = Properties.Settings.Default.Ip;
            accessPoints = new Wifi().GetAccessPoints();
            foreach (var ap in accessPoints)
            {
                wifiList.Items.Add(new WifiA { Name = ap.Name, Signal = ap.SignalStrength.ToString() });
            }
        }

        private void ConnectBtn_Click(object sender, RoutedEventArgs e)
        {
            if (wifiList.SelectedIndex < 0)
            {
                MessageBox.Show("Please select a network!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            AccessPoint ap = accessPoints[wifiList.SelectedIndex];
            if (!ap.Connect(new AuthRequest(ap) { Password = passwordBox.Password }))
            {
                MessageBox.Show("Could not connect to " + ap.Name + "!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            Properties.Settings.Default.Ip = ipText.Text;
            Properties.Settings.Default.Save();
            main.hotspotDevName = ap.Name;
            main.ConnectWifi(ipText.Text);
            // Closed before SetConnectionType, in the order UsbConnecting uses.
            Close();
            main.SetConnectionType("Hotspot");
        }

        /// <summary>
        /// Resets the connection toggles in the main window when no Wi-Fi link is flagged.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (main.flagWifi == false)
            {
                main.ipBtn.IsChecked = false;
                main.clientBtn.IsChecked = false;
                main.localBtn.IsChecked = false;
            }
        }
    }
}
