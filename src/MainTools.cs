/*
 * Sends device commands over a shared ICommunication link and shows the replies in MainWindow
 * controls. Most methods run one request-reply exchange through SendReceive.SendAndReceive, which
 * stores the reply in the shared result field, and then read fixed byte offsets of it.
 * GetConnectionRS is the entry point for a connection: it connects, checks the status byte, then
 * reads the palette, NUC settings, GPS state and coordinates. When it is called with true it also
 * clears init, so that PaletteSelected and ZoomValue start sending. A failure anywhere in that
 * sequence leads to ConnectionLostAlarm, which resets the window's connection state and then
 * either reconnects or disconnects.
 */
using System;
using System.IO.Ports;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BidentifieR100.Protocols;
using Accord.Video.FFMPEG;
using EvdebexSDK.Communication;
using Renci.SshNet;
using System.Timers;
using Newtonsoft.Json;
using System.Text;

namespace BidentifieR100
{
    public class MainTools
    {
        public string BaudRateProp { get; set; }
        public Commands commands;
        public ICommunication communication;
        /// <summary>
        /// Two receivers are kept because replies come in two forms: receive is used for byte-coded
        /// replies, and textReceive for the firmware version text and for zoom commands.
        /// </summary>
        public IReceive receive;
        public IReceive textReceive;
        private NUCSettingsFlir nucSettingsFlir;
        private MainWindow mainWindow;
        
        
        


        public char nucON;

        /// <summary>
        /// init stays true until GetConnectionRS(true) succeeds, and while it is true
        /// PaletteSelected and ZoomValue send nothing. flag is set at the same point but is not
        /// read in this class.
        /// </summary>
        private bool init = true, flag = false;

        public string PortName { get; set; }

        /// <summary>
        /// Shared by the exchanges on the calling thread; the background ones started for palette
        /// and zoom drop their replies, so they don't overwrite it mid-read.
        /// </summary>
        private byte[] result = new byte[0];
        private byte deviceId;
        public System.Timers.Timer BackTimer { get; set; }

        /// <summary>
        /// Only the receivers are created here; the link and the command set come from the caller,
        /// and nothing connects until GetConnectionRS is called.
        /// </summary>
        public MainTools(MainWindow _MainWindow, ICommunication _communication, Commands _commands)
        {
            receive = new Interfaces.ReceiveOX();
            textReceive = new Interfaces.ReceiveText();
            commands = _commands;
            communication = _communication;
            mainWindow = _MainWindow;
        }

        /// <summary>
        /// Chooses the picture from an id byte from 0x30 to 0x35, with 0x34 and 0x35 sharing one
        /// image. Any other id leaves the current image in place.
        /// </summary>
        public void ChangeDeviceImage()
        {
            switch (this.deviceId)
            {
                case 0x30:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/IDR60.png"));
                    break;
                case 0x31:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/IDR100.png"));
                    break;
                case 0x32:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/DianaIR.png"));
                    break;
                case 0x33:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/TIRM35.png"));
                    break;
                case 0x34:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/Bidentifierlow.png"));
                    break;
                case 0x35:
                    this.mainWindow.DeviceImageBox.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/DeviceImage/Bidentifierlow.png"));
                    break;
            }
        }

        /// <summary>
        /// The serial config and the window's flags are cleared, and all three connection buttons
        /// are unchecked, before the answer is acted on. OK calls GetConnectionRS(true) again, and
        /// if that fails this prompt appears again. Cancel disables the NUC and zoom controls,
        /// calls DissmissUsb and sends the disconnect command.
        /// </summary>
        public void ConnectionLostAlarm()
        {
            try
            {
                mainWindow.rs232Config = null;
                var result = MessageBox.Show("Device was disconnected! Please connect again!", "Warrning",
                    MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                mainWindow.flagRs = false;
                mainWindow.flagWifi = false;
                mainWindow.localBtn.IsChecked = false;
                mainWindow.ipBtn.IsChecked = false;
                mainWindow.clientBtn.IsChecked = false;
                switch (result)
                {
                    case MessageBoxResult.OK:
                        GetConnectionRS(true);
                        break;
                    case MessageBoxResult.Cancel:
                        OnOffControl(false);
                        mainWindow.DissmissUsb();
                        DisconnectDevice();
                        break;
                }

                Thread.Sleep(100);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The id is byte 3 of the reply, so a missing reply or one shorter than four bytes throws
        /// to the caller.
        /// </summary>
        public byte DeviceID()
        {
            SendReceive.SendAndReceive(communication, receive, commands.CheckDeviceID(), out result);
            var id = result[3];
            return id;
        }

        /// <summary>
        /// The commands from DoNuc are sent in order, and each waits for its reply before the next
        /// is sent. The first failure stops the remaining commands and is rethrown.
        /// </summary>
        public void DoNuc()
        {
            try
            {
                foreach (var cmd in commands.DoNuc())
                {
                    SendReceive.SendAndReceive(communication,receive,cmd,out result);
                }
                
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The text is every byte from index 3 to the end, decoded as ASCII; a 10-byte reply, for
        /// example, gives a 7-character string. A reply shorter than 3 bytes throws.
        /// </summary>
        public string FirmwareVer()
        {
            SendReceive.SendAndReceive(communication, textReceive, commands.GetFirmwareVer(), out result);
            string responseString;
            var arr = new byte[result.Length - 3];
            Array.Copy(result, 3, arr, 0, arr.Length);
            responseString = Encoding.ASCII.GetString(arr);
            var strin = responseString.ToString();
            return strin;
        }

        /// <summary>
        /// The GPS state is byte 4. 0x01 means on, so _gps becomes true and the button offers "GPS
        /// OFF"; 0x02 is the reverse. Any other value leaves the button and the flag unchanged.
        /// </summary>
        private void GetGpsStatus()
        {
            SendReceive.SendAndReceive(communication, receive, EvdebexCmd.GetGpsState, out result);
            if (result[4] == 0x01)
            {
                mainWindow.gps_btn.Content = "GPS OFF";
                mainWindow._gps = true;
            }

            if (result[4] == 0x02)
            {
                mainWindow.gps_btn.Content = "GPS ON";
                mainWindow._gps = false;
            }
        }

        /// <summary>
        /// Byte 4 sets whether the GPS button is usable: 0 disables it, 0x01 enables it, and other
        /// values change nothing.
        /// </summary>
        private void GetGpsCondition()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.GetGpsStatus, out result);
                if (result[4] == 0)
                {
                    mainWindow.gps_btn.IsEnabled = false;
                }

                if (result[4] == 0x01)
                    mainWindow.gps_btn.IsEnabled = true;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// This command, like the display and standby commands below, ignores the reply's content
        /// and drops any exception.
        /// </summary>
        public void PowerOn()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DeviceTurnOn, out result);
            }

            catch (Exception e)
            {
            }
        }

        public void PowerOff()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DeviceTurnOff, out result);
            }
            catch (Exception e)
            {
            }
        }

        public void DisplayTurnOn()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DISPLAY_TURN_ON, out result);
            }
            catch (Exception e)
            {
            }
            
        }

        public void DisplayTurnOff()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DISPLAY_TURN_OFF, out result);
            }
            catch (Exception e)
            {
            }
            
        }

        /// <summary>
        /// The standby state is read from byte 3, whereas the GPS state is byte 4. 0x01 sets
        /// standBy true with the label "StandBy OFF", and 0x02 sets the opposite.
        /// </summary>
        public void GetStandByStatus()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.GetStandByStatus, out result);
                if (result[3] == 0x01)
                {
                    mainWindow.StandByBtn.Content = "StandBy OFF";
                    mainWindow.standBy = true;
                }

                if (result[3] == 0x02)
                {
                    mainWindow.StandByBtn.Content = "StandBy ON";
                    mainWindow.standBy = false;
                }
            }
            catch (Exception e)
            {
            }
        }

        public void StandByOn()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DeviceStandByOn, out result);
            }
            catch (Exception e)
            {
            }
        }

        public void StandByOff()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.DeviceStandByOff, out result);
            }
            catch (Exception e)
            {
            }
        }

        public void GetConnectionRS(bool flagStatus)
        {
            try
            {
                SendReceive.Connect(communication);
                // Everything below runs only when the status byte equals 1. Any other status
                // leaves the UI untouched and shows no prompt.
                if (StatusRequest() == 1)
                {
                    
                    // A new NUCSettingsFlir is built on every successful connection, and it shares
                    // this instance's link and command set.
                    nucSettingsFlir = new NUCSettingsFlir(mainWindow, communication, commands);
                    GetCurrentPallete();
                    nucSettingsFlir.StartUpCheck();
                    GetGpsStatus();
                    // If either coordinate read fails, LatLng returns null entries, which show as
                    // a bare "Lat:" and "Lon:".
                    var latLng = LatLng();
                    mainWindow.lat_txt.Content = "Lat:" + latLng[0];
                    mainWindow.lng_txt.Content = "Lon:" + latLng[1];
                    LatLng();
                    Thread.Sleep(10);


                    // Only when flagStatus is true is init cleared, which enables palette and zoom
                    // sending, and only then is the message shown and the controls enabled. The
                    // timer start and the Local button check happen in both cases.
                    if (flagStatus)
                    {
                        flag = true;
                        init = false;
                        MessageBox.Show((string)App.Current.FindResource("Phrase1"), (string)App.Current.FindResource("Phrase13"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        OnOffControl(true);
                    }
                    mainWindow.DispacherTimer(true);
                    mainWindow.localBtn.IsChecked = true;
                }
            }
            catch
            {
                // Any exception from the sequence, including a failed status read, ends up at the
                // lost-connection prompt.
                ConnectionLostAlarm();
            }
        }

        public void DisconnectDevice()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.disconnect, out result);
            }
            catch(Exception e)
            {
                
            }
        }

        /// <summary>
        /// A null reply is replaced with five zero bytes, so byte 3 reads 0 and neither button is
        /// checked. A value of 1 checks wh_btn and 2 checks bh_btn. A failure shows the Phrase1
        /// message and is not passed up.
        /// </summary>
        private void GetCurrentPallete()
        {
            try{
                byte[] check = commands.GetCurrnetPallete();
                SendReceive.SendAndReceive(communication, receive, check, out result);
                if(result == null)
                {
                    result = new byte[5];
                }
                if (result[3] == 01)
                { 
                    mainWindow.wh_btn.IsChecked = true;
                }
                if (result[3] == 02)
                {
                    mainWindow.bh_btn.IsChecked = true;
                }
            }
            catch(Exception e)
            {
                MessageBox.Show((string)App.Current.FindResource("Phrase1"));
            }
            
        }

        /// <summary>
        /// Each coordinate is the text from byte 3 up to, but not including, the last byte: a
        /// 12-byte reply, for example, gives bytes 3 to 10, which are 8 bytes of UTF-8. The pair is
        /// assigned only after both reads succeed, so any failure returns two null entries.
        /// </summary>
        public string[] LatLng()
        {
            var arr = new string[2];
            try
            {
                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.GET_LAT, out result);
                var arr1 = new byte[result.Length - 4];
                Array.Copy(result, 3, arr1, 0, result.Length - 4);
                var string_lat = Encoding.UTF8.GetString(arr1);

                SendReceive.SendAndReceive(communication, receive, EvdebexCmd.GET_LNT, out result);
                var arr2 = new byte[result.Length - 4];
                Array.Copy(result, 3, arr2, 0, result.Length - 4);
                var string_lng = Encoding.UTF8.GetString(arr2);

                arr = new[] {string_lat, string_lng};
            }
            catch (Exception e)
            {
            }

            return arr;
        }

        /// <summary>
        /// The NUC button and the slider used by ZoomValue are always switched together.
        /// </summary>
        public void OnOffControl(bool flag)
        {
            mainWindow.nuc.IsEnabled = flag;
            mainWindow.slide.IsEnabled = flag;
        }

        public void PaletteSelected(byte[] numArray)
        {
            // The send runs on a pool task that the caller does not wait for, and exceptions
            // inside that task are not observed here.
            if (!init) Task.Factory.StartNew(() => SendReceive.SendAndReceive(communication, receive, numArray, out _));
        }

        /// <summary>
        /// The cursor is reset and the window timer stopped before the question is asked. Yes drops
        /// this instance's link and opens the connection-type window. No keeps the link, but the
        /// timer stays stopped.
        /// </summary>
        public void RetryConnection()
        {
            Mouse.OverrideCursor = Cursors.Arrow;
            mainWindow.DispacherTimer(false);

            var result = (MessageBox.Show((string)App.Current.FindResource("Phrase2"),(string)App.Current.FindResource("Phrase14"), MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                     MessageBoxResult.Yes);
            if (result)
            {
                communication = null;
                new SelectConnectingType(this.mainWindow).Show();
            }
        }


        /// <summary>
        /// A failed exchange leaves result null, so reading byte 3 throws to the caller.
        /// </summary>
        public byte StatusRequest()
        {
            try
            {
                SendReceive.SendAndReceive(communication, receive, commands.StatusRequest(), out result);
                
            }
            catch (Exception e)
            {
            }

            // GetConnectionRS goes on only when this byte is 1.
            var id = result[3];
            return id;
        }

        public void ZoomValue()
        {
            if (!init)
            {
                // The command is built from the slider value on the calling thread before the task
                // starts, so the value sent is the one at call time.
                var bytes = commands.Zoom(mainWindow.slide.Value);
                Task.Factory.StartNew(() =>
                    SendReceive.SendAndReceive(communication, textReceive, bytes, out _));
            }
        }
    }
}
