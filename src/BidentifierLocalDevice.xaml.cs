/*
 * Runs a window for finding devices on the local network and pointing one at a Wi-Fi router. On
 * load, a background task reads the saved configuration and then pings each saved device. A scan
 * pings every host in the local /24 and then reads the ARP table, listing entries with the
 * matching MAC prefix. The list rows and the `devices` list are appended together, so a selected
 * row index also indexes `devices`. Sending router settings goes over the main window's SSH
 * client. The configuration lives in the static `conf`, which `user.json` backs.
 */
using JSON;
using Renci.SshNet;
using SimpleWifi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BidentifieR100
{
    /// <summary>
    /// One row of the host list: a display name, an IP, and "Online" or "Offline". `Mac` is not set
    /// by any code here.
    /// </summary>
    public class MyItem
    {
        public string Host { get; set; }
        public string Mac { get; set; }
        public string Ip { get; set; }
        public string Status { get; set; }
    }
    /// <summary>
    /// Interaction logic for BidentifierLocalDevice.xaml
    /// </summary>
    public partial class BidentifierLocalDevice : Window
    {
        /// <summary>
        /// Scratch pair of IP and MAC, reassigned before each add to `devices`.
        /// </summary>
        private string[] device;
        private MainWindow _mainWindow;
        /// <summary>
        /// Parallel to `list_host.Items`: entry i is the IP and MAC for row i, which the selection
        /// handler relies on.
        /// </summary>
        private List<string[]> scanDevice;
        private List<string[]> devices = new List<string[]>();
        /// <summary>
        /// Checked once per address as the sweep loop starts pings; the stop button clears it, so
        /// only pings not yet started are skipped.
        /// </summary>
        private bool scanning = true;

        /// <summary>
        /// Last octets swept, inclusive: 1 through 255 gives 255 pings.
        /// </summary>
        private int StartIP = 1, StopIP = 255;
        private int timeout = 1000;
        private ArpEntity arpEntity = new ArpEntity();
        private TimeSpan ts;


        public BidentifierLocalDevice(MainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;

        }

        /// <summary>
        /// Setting `flagClient` here means the closing handler leaves the main window's toggle
        /// buttons alone, unless OK clears it first.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _mainWindow.flagClient = true;
            // The catch covers only starting the task; exceptions inside it are handled by the two
            // methods' own catch blocks.
            try
            {
                Task.Run(() =>
                {
                    // Must come first: it loads `conf` and fills the SSID and password boxes,
                    // which the ping step compares against the saved router.
                    ChechForExistingDevices();
                    PingDevicesInJson();
                });
            }
            catch
            {
                this.Dispatcher.Invoke(() =>
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
        }

        /// <summary>
        /// Matches the MAC string exactly against the ARP table's format and returns null when no
        /// entry has it.
        /// </summary>
        public string FindIpAddressByMacAddress(string macAddress)
        {
            var arpHelper = new ArpHelper();
            var arpEntities = arpHelper.GetArpResult();
            var arpEntity = arpEntities.FirstOrDefault(a => a.MacAddress == macAddress);
            string ip = arpEntity?.Ip;
            return ip;
        }

        /// <summary>
        /// Static, so a configuration loaded once is kept for later windows in the same process.
        /// </summary>
        private static JSON.Configurator _configurator = new JSON.Configurator();
        public static JSON.Config conf = null;
        public static string path = "user.json";

        private void ChechForExistingDevices()
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {

                    Mouse.OverrideCursor = Cursors.Wait;
                });

                // The file is read only once per process; later calls reuse the loaded `conf`.
                if (conf == null && System.IO.File.Exists(path))
                {
                    conf = new Config();
                    conf = _configurator.Read(path);

                }

                // The scan button is enabled only when a router is saved; otherwise it stays
                // disabled until Add connects.
                if (conf != null && conf.Router != null)
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        ssid_txt.Text = conf.Router.SSID;
                        psw_txt.Text = conf.Router.Password;
                        scan_btn.IsEnabled = true;
                    });
                }

                this.Dispatcher.Invoke(() =>
                {

                    Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {

                    Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
        }

        /// <summary>
        /// Lists each saved device as Online or Offline, but only when the boxes still hold the
        /// saved router's SSID and password. If `conf` or its router is null, the comparison throws
        /// and the catch restores the cursor.
        /// </summary>
        private void PingDevicesInJson()
        {
            try
            {
                // The whole loop, pings included, runs on the UI thread inside this call, so the
                // inner `Dispatcher.Invoke` runs at once.
                this.Dispatcher.Invoke(() =>
                {

                    Mouse.OverrideCursor = Cursors.Wait;
                    if (ssid_txt.Text == conf.Router.SSID && psw_txt.Text == conf.Router.Password)
                    {
                        foreach (var item in conf.Devices)
                        {
                            var ip = item.IP_Address;
                            PingReply p = PingDevice(ip, 3);
                            if (p != null && p.Status == IPStatus.Success)
                            {
                                this.Dispatcher.Invoke(() =>
                                {
                                    list_host.Items.Add(new MyItem { Host = item.HostName, Status = "Online", Ip = item.IP_Address });
                                    device = new string[] { item.IP_Address, item.MAC_Address };
                                    devices.Add(device);
                                });
                            }
                            else
                            {
                                // Offline devices are added to `devices` as well, which keeps it
                                // aligned row for row with the list.
                                list_host.Items.Add(new MyItem { Host = item.HostName, Status = "Offline", Ip = item.IP_Address });
                                device = new string[] { item.IP_Address, item.MAC_Address };
                                devices.Add(device);
                            }

                            list_host.UpdateLayout();
                            list_host.ScrollIntoView(list_host.SelectedItem);
                            // Selecting the newest row keeps the list on the latest entry and
                            // fires the selection handler, which shows that device.
                            list_host.SelectedIndex = list_host.Items.Count - 1;
                        }
                    }
                    Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {

                    Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
        }

        /// <summary>
        /// Sends one ping with a 100 ms timeout, then retries with 10 ms timeouts while it fails.
        /// With `watchdog` 3 the loop test sees 3, 2 and 1, so there are at most four pings. It
        /// returns null if the first send throws.
        /// </summary>
        private static PingReply PingDevice(string ip, int watchdog)
        {
            PingReply p = null;
            try
            {
                Ping ping = new Ping();
                p = ping.Send(ip, 100);


                if (p.Status != IPStatus.Success)
                    while (watchdog-- != 0 && p.Status != IPStatus.Success)
                        p = ping.Send(ip, 10);
                ping.Dispose();

            }
            catch (Exception)
            {

            }
            return p;
        }

        private void IncrementScanProgress()
        {
            this.Dispatcher.Invoke(() =>
            {
                scan_ip.Value = scan_ip.Value + 1;
            });
        }

        /// <summary>
        /// Rebuilds the device list from scratch. It clears `conf.Devices` and writes the file
        /// before any ping, so earlier entries are gone even if the sweep finds nothing. The ping
        /// replies are ignored: the pings only serve to fill the system's ARP table, which is read
        /// after every ping has finished.
        /// </summary>
        public async void RunPingSweep_Async()
        {
            List<Task> tasks = new List<Task>();
            scanning = true;
            devices.Clear();
            if (conf == null && System.IO.File.Exists(path))
            {
                conf = _configurator.Read(path);
            }
            // Without a config file a new one is started, which the sweep fills.
            if (conf == null) conf = new Config();
            conf.Devices = new List<Devices>();
            _configurator.Write(path, conf);
            this.Dispatcher.Invoke(() =>
            {
                list_host.Items.Clear();
            });
            string localIp = GetLocalIPAddress();
            String[] splittedIp = localIp.Split('.');
            String tempLocalIp = $"{splittedIp[0]}.{splittedIp[1]}.{splittedIp[2]}.";
            this.scanDevice = new List<string[]>();

            for (int i = StartIP; i <= StopIP; i++)
            {
                if (scanning)
                {
                    String ip = tempLocalIp + i.ToString();
                    Ping p = new Ping();
                    var task = PingAndUpdateAsync(p, ip);
                    tasks.Add(task);
                    task = null;
                    p = null;
                }
            }

            await Task.WhenAll(tasks).ContinueWith(t =>
            {
                // Waits 2.5 s after the last ping before reading the ARP table.
                System.Threading.Thread.Sleep(2500);

                var arpHelper = new ArpHelper();
                var arpEntities = arpHelper.GetArpResult();

                this.Dispatcher.Invoke(() => {
                    foreach (var item in arpEntities)
                    {
                        string mac = item.MacAddress;
                        device = new string[] { item.Ip, mac };
                        // Only entries whose MAC starts with this vendor prefix are treated as
                        // devices.
                        if (mac.StartsWith("78-04-73"))
                        {
                            MyItem row = new MyItem { Host = MacParser(item.MacAddress), Status = "Online", Ip = item.Ip };
                            list_host.Items.Add(row);
                            devices.Add(device);
                            list_host.UpdateLayout();
                            list_host.ScrollIntoView(list_host.SelectedItem);
                            conf.Devices.Add(new Devices() { HostName = MacParser(item.MacAddress), IP_Address = item.Ip, MAC_Address = item.MacAddress });
                            // The file is rewritten after each matching device, so a scan cut
                            // short still keeps the devices already found.
                            _configurator.Write(path, conf);
                        }

                    }
                    scan_ip.Value = 0;
                    MessageBox.Show("Scan complete!", "Done", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                });
            });
        }

        private async Task PingAndUpdateAsync(Ping ping, string ip)
        {
            // Each ping waits up to 5 s, and the progress bar rises by one when it ends, whether
            // or not it got a reply.
            await ping.SendPingAsync(ip, 5000);
            ping.Dispose();

            await Task.Run(IncrementScanProgress);
        }

        /// <summary>
        /// Builds a host name from the last three MAC octets. For example, "AA-BB-CC-DD-EE-FF"
        /// gives "BDR-100E-DDEEFF". With fewer than six parts, the index throws and null is
        /// returned.
        /// </summary>
        private string MacParser(string macAdr)
        {
            string mac = null;
            try
            {
                var macParts = macAdr.Split('-');
                mac = $"BDR-100E-{macParts[3] + macParts[4] + macParts[5]}";
            }
            catch (Exception e)
            {

            }

            return mac;
        }

        /// <summary>
        /// Returns the first IPv4 address the DNS lookup of this machine lists. If there is none,
        /// it throws.
        /// </summary>
        public static string GetLocalIPAddress()
        {
            var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            throw new Exception("No network adapters with an IPv4 address in the system!");
        }

        /// <summary>
        /// Returns false for a blank SSID (after a message box) and for any exception; otherwise it
        /// returns the device write's result.
        /// </summary>
        private bool SetNetworkSSID()
        {
            var ssid = ssid_txt.Text;
            var pwd = psw_txt.Text;

            try
            {
                if (string.IsNullOrWhiteSpace(ssid))
                {
                    MessageBox.Show("Please enter correct SSID and Password");
                }
                else
                {
                    return SetClientNetworkSettingsIntoDevice(ssid, pwd);
                }
            }
            catch (Exception)
            {

            }
            return false;
        }

        /// <summary>
        /// Wraps the value in single quotes and writes each embedded quote as '\'' , which closes
        /// the quote, adds an escaped quote and reopens it. For example, it's becomes 'it'\''s'.
        /// Null becomes ''.
        /// </summary>
        private static string ShellQuote(string value)
        {
            return "'" + (value ?? "").Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// True only when the device took both lines: with no SSH session RunCommand throws, and a
        /// write that fails ends with a non-zero exit status.
        /// </summary>
        private bool SetClientNetworkSettingsIntoDevice(string ssid, string pwd)
        {
            try
            {
                string path = "/home/user/bidentifier/rtr_ssid";
                // The first line uses > to truncate the file, and the second uses >> to append, so
                // the file holds exactly these two lines.
                string content1 = $"echo SSID={ShellQuote(ssid)} > {path}";
                string content2 = $"echo PWD={ShellQuote(pwd)} >> {path}";
                bool written = _mainWindow.sshClient.RunCommand(content1).ExitStatus == 0;
                System.Threading.Thread.Sleep(50);
                return written && _mainWindow.sshClient.RunCommand(content2).ExitStatus == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Clearing `flagClient` before `Close` makes the closing handler uncheck the main window's
        /// toggle buttons.
        /// </summary>
        private void Ok_btn_Click(object sender, RoutedEventArgs e)
        {
            _mainWindow.flagClient = true;
            RefreshMAinWindowButtons();
            _mainWindow.flagClient = false;

            this.Close();
        }

        /// <summary>
        /// Re-reads the file and shows button devN for the Nth saved host. If a button name is
        /// missing, the null cast throws, and the silent catch stops the remaining buttons.
        /// </summary>
        private void RefreshMAinWindowButtons()
        {
            try
            {
                conf = _configurator.Read(path);
                List<string> devices = conf.Devices.Select(x => x.HostName).ToList();
                for (int i = 0; i < devices.Count; i++)
                {
                    var s = $"dev{i + 1}";
                    Button dev = (Button)_mainWindow.FindName(s);
                    dev.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
                    dev.Visibility = Visibility.Visible;
                    dev.Content = devices[i];
                }
            }
            catch (Exception)
            {

            }
        }

        private void Scan_btn_Click(object sender, RoutedEventArgs e)
        {
            // Runs the sweep off the UI thread, which is why the sweep reaches every control
            // through the dispatcher.
            Task.Factory.StartNew(() =>
            {
                RunPingSweep_Async();
            });
        }

        private void List_host_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                connect_btn.IsEnabled = true;
                selected_ip.Content = "";
                selected_name.Content = "";
                // SelectedIndex is -1 when the list is cleared, so the index throws and the catch
                // leaves both labels empty.
                int i = list_host.SelectedIndex;
                selected_ip.Content = devices[i][0];
                // The name is rebuilt from the stored MAC rather than taken from the row.
                selected_name.Content = MacParser(devices[i][1]);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unlike OK, this leaves `flagClient` set, so closing keeps the client toggle just
        /// checked.
        /// </summary>
        private void Connect()
        {
            _mainWindow.ConnectWifi(selected_ip.Content.ToString());
            _mainWindow.SetConnectionType("Client");
            _mainWindow.current_dev.Content = selected_name.Content;
            RefreshMAinWindowButtons();
            _mainWindow.clientBtn.IsChecked = true;
            this.Close();
        }

        private void Connect_btn_Click(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        private void Add_btn_Click(object sender, RoutedEventArgs e)
        {
            bool sent = SetNetworkSSID();
            if (MessageBox.Show("Do you want to switch connection to " + ssid_txt.Text + "?", "Question",
                MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
            {
                // Streaming is stopped and client mode is sent before the SSH link is dropped,
                // because the device is expected to leave its own network once it switches.
                // Client mode is sent only when the device holds the new SSID and password.
                SSH.SendToMcuSsh(EvdebexCmd.SSH_STARTSTREAM_OFF, _mainWindow.sshClient);
                string ret = sent ? SSH.SendToMcuSsh(EvdebexCmd.WIFI_CLIENT, _mainWindow.sshClient) : "";
                try
                {
                    _mainWindow.sshClient.Disconnect();
                }
                catch
                {

                }

                try
                {
                    Wifi wifi = new Wifi();
                    List<AccessPoint> AccessPointList = wifi.GetAccessPoints();
                    // Matches the access point by exact name. If none matches, nothing more
                    // happens and the window stays open.
                    AccessPoint ap = AccessPointList.Where(x => x.Name == ssid_txt.Text).FirstOrDefault();

                    if (ap != null)
                    {
                        var authRequest = new AuthRequest(ap);
                        authRequest.Password = psw_txt.Text;
                        bool connected = ap.Connect(authRequest);
                        if (connected)
                        {
                            scan_btn.IsEnabled = true;
                            // Only after a successful connection are the router credentials saved,
                            // so a later load fills the boxes and enables scanning.
                            if (conf == null) conf = new Config();
                            if (conf.Router == null) conf.Router = new Router();
                            conf.Router.SSID = ssid_txt.Text;
                            conf.Router.Password = psw_txt.Text;
                            _configurator.Write(path, conf);
                            System.Threading.Thread.Sleep(1000);
                            // Runs on the UI thread, after a one-second pause, so that saved
                            // devices on the new network can answer.
                            PingDevicesInJson();
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Please turn on you Wireless adapter!", "Alert", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            else
            {
                this.Close();
            }
        }
        /// <summary>
        /// Stops further pings from starting and resets the progress bar; pings already running
        /// still finish and trigger the ARP read.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.scanning = false;

            scan_ip.Value = 0;
        }

        /// <summary>
        /// Resets the main window's three toggle buttons only when the window closes with
        /// `flagClient` false.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_mainWindow.flagClient)
            {
                _mainWindow.flagClient = false;
                _mainWindow.ipBtn.IsChecked = false;
                _mainWindow.clientBtn.IsChecked = false;
                _mainWindow.localBtn.IsChecked = false;
            }
        }
    }
}
