/*
 * Lets the user pick a serial port and opens a 57600-baud RS-232 link to the device. The OK
 * handler queues its work on the dispatcher. That work builds the link and checks that it
 * connects, then hands the link, the FlirComm command set and the port config to MainWindow,
 * closes, and sets the connection type to "Cable". The port list is filled when the window loads
 * and when refresh is pressed. Closing the window while MainWindow's flagRs is false unchecks its
 * three connection buttons.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BidentifieR100.Protocols;
using EvdebexSDK.Communication;
using RS232Comm = EvdebexSDK.Communication.CommunicationRS232.RS232Comm;
using SimpleWifi;
using SDK;
namespace BidentifieR100
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class UsbConnecting : Window
    {
        public int BaudRate;
        private Commands Commands;
        private MainWindow main;
        private RS232Comm rs232Config;
        private BaudRate selectedBaudrate;
        private static Wifi wifi;

        public ICommunication communication { get; set; }
        public IReceive receive { get; set; }

        public UsbConnecting(MainWindow _MainWindow)
        {
            InitializeComponent();
            receive = new Interfaces.ReceiveOX();
            main = _MainWindow;
        }

        /// <summary>
        /// The work is queued with BeginInvoke and runs after this handler returns. The catch below
        /// therefore sees only errors raised while queuing, not errors from inside the queued body.
        /// </summary>
        private void BtnOKClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The previous config, command set and link are dropped before a new link is
                    // built.
                    main.rs232Config = null;
                    Commands = null;
                    communication = null;

                    if (portComboBox.SelectedItem != null)
                    {
                        if (main.rs232Config == null)
                        {
                            // The rate is fixed at 57600 and converted to the SDK's baud rate
                            // value; the public BaudRate field is not used.
                            selectedBaudrate = CommunicationRS232.ConvertBaudRateFromIntToInt(57600);
                            rs232Config = new RS232Comm(portComboBox.SelectedItem.ToString(), selectedBaudrate);
                            Thread.Sleep(150);
                            communication = new CommunicationRS232(rs232Config);
                            // A port that does not open is not handed on; the dialog stays open
                            // for another choice.
                            if (!SendReceive.Connect(communication))
                            {
                                MessageBox.Show("Check port!");
                                return;
                            }
                            Thread.Sleep(150);
                            // The link, the command set and the config are assigned to MainWindow
                            // together, only after Connect has succeeded, and SetConnectionType
                            // runs after the dialog closes.
                            Commands = new FlirComm();
                            main.commands = Commands;
                            main.communication = communication;
                            main.rs232Config = rs232Config;
                            Close();
                            main.SetConnectionType("Cable");
                        }
                        else
                        {
                            rs232Config = main.rs232Config;
                            selectedBaudrate = CommunicationRS232.ConvertBaudRateFromIntToInt(57600);
                            rs232Config.BaudRate = selectedBaudrate;
                            communication = main.communication;
                        }
                    }
                    else
                    {
                        // With no port selected, a COM1 link at 57600 is built but not connected
                        // or passed to MainWindow, and the dialog then closes.
                        rs232Config = new RS232Comm("COM1", EvdebexSDK.Communication.BaudRate.BAUDRATE_57600);
                        communication = new CommunicationRS232(rs232Config);
                        Close();
                    }
                }
                ));
            }
            catch (Exception exc)
            {
                // On such an error the Local button and flagRs are reset and the cursor returns to
                // the arrow.
                MessageBox.Show("Check port!"+exc.ToString());
                main.localBtn.IsChecked = false;
                main.flagRs = false;
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// After connecting, this sends the checksummed status request and sets FlirComm whatever
        /// the reply holds. A failure shows a warning and leaves Commands unchanged.
        /// </summary>
        private void CheckProtocolType(ICommunication communication)
        {
            try
            {
                SendReceive.Connect(communication);
                Thread.Sleep(150);
                SendReceive.SendAndReceive(communication, receive, CheckSumEvdebex.CheckSum(EvdebexCmd.statusRequest), out var result);
                Thread.Sleep(150);
                Commands = new FlirComm();
            }
            catch (Exception e)
            {
                MessageBox.Show("Device is not connected!","Warning",MessageBoxButton.OK,MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// The combo box is cleared and then refilled from the system's port names, so a refresh
        /// also drops ports that have gone.
        /// </summary>
        private void GetPorts()
        {
            portComboBox.Items.Clear();
            var ports = SerialPort.GetPortNames();
            for (var i = 0; i < ports.Length; i++)
                portComboBox.Items.Add(ports[i]);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetPorts();
        }

        private void PortComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var index = portComboBox.SelectedIndex;
            if (index != null)
                btnOK.IsEnabled = true;
        }

        private void RefreshPorts(object sender, RoutedEventArgs e)
        {
            GetPorts();
        }

        /// <summary>
        /// The connection buttons are unchecked only if no serial connection was flagged when the
        /// window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (main.flagRs == false)
            {
                main.flagRs = false;
                main.ipBtn.IsChecked = false;
                main.clientBtn.IsChecked = false;
                main.localBtn.IsChecked = false;
            }
        }
    }
}
