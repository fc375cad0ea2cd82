/*
 * Main WPF window that drives a thermal device over one of three links: a serial cable link
 * through the communication, receive and commands objects and MainTools, or a Wi-Fi link (Hotspot
 * or Client) through an SSH session that sends EvdebexCmd commands. SetConnectionType picks the
 * link. The cable path opens a USB capture device with Accord and can record its frames to AVI.
 * The Wi-Fi paths read the device IP from path.txt, open SSH, play the device's TCP stream in a
 * VLC control, and list device media by running a DLNA browser script and downloading its
 * playlist. A 15-second DispatcherTimer polls status and GPS, and the checked state of localBtn,
 * ipBtn and clientBtn decides which branch each handler takes.
 */
using Accord.Video;
using Accord.Video.DirectShow;
using Accord.Video.FFMPEG;
using AxAXVLC;
using BidentifieR100.Interfaces;
using BidentifieR100.Protocols;
using EvdebexSDK.Communication;
using static EvdebexSDK.Communication.CommunicationRS232;
using Renci.SshNet;
using SDK;
using SimpleWifi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Resources;
using Configurator = JSON.Configurator;
using Config = JSON.Config;
using Devices = JSON.Devices;

namespace BidentifieR100
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static and shared by all windows of this class; the close and exit handlers disconnect
        /// it only when it is non-null.
        /// </summary>
        private static SimpleWifi.Wifi wifi = null; //wifi object from NuGet packet Simple.Wifi - com dev support


        /// <summary>
        /// Cleared to null by DissmissUsb together with the other serial objects.
        /// </summary>
        public RS232Comm rs232Config; //communication setup object
        /// <summary>
        /// Created when cable recording starts and closed and disposed when it stops;
        /// VideoSource_NewFrame writes to it from the capture thread.
        /// </summary>
        private VideoFileWriter _writer;
        /// <summary>
        /// Guards _recording and _writer between the capture thread's frame handler and the stop
        /// step in Record.
        /// </summary>
        private readonly object writerLock = new object();

        /// <summary>
        /// Rebuilt on each cable NUC time get or set, and on each cable auto-FFC selection, from
        /// the current communication and commands.
        /// </summary>
        private NUCSettingsFlir nucSettingsFlir;

        #region----buffers,sockets and other variables-----

        /// <summary>
        /// Built by RSConnection from communication and commands, and set to null by DissmissUsb,
        /// so cable handlers and the timer's cable branch depend on RSConnection having run since
        /// the last dismissal.
        /// </summary>
        private MainTools _MainTools;

        /// <summary>
        /// Capture device chosen by name in PlayUsbVideo; GetVideoDevices later reuses it to change
        /// resolution.
        /// </summary>
        private VideoCaptureDevice videoSource; //video frame writer device object
        /// <summary>
        /// Session opened by OnLoadWifi and OnRefreshWifi, each of which disposes the previous one
        /// first; every SSH.SendToMcuSsh call in this window uses it, while UPnPParser opens its
        /// own separate session.
        /// </summary>
        public SshClient sshClient; //ssh client object

        /// <summary>
        /// Toggled by StandByOnOff; true means the device was last put into standby from this
        /// window.
        /// </summary>
        public bool standBy;
        /// <summary>
        /// Set when the Client flow is active; DeviceTypeCheck skips the Client dialog while it is
        /// true.
        /// </summary>
        public bool flagClient;
        #region static string for wifi connection

        /// <summary>
        /// Average frame rate of the chosen capture mode, passed to the AVI writer when cable
        /// recording starts.
        /// </summary>
        private int framerate;  //video writer setup variable

        /// <summary>
        /// Frame builder for serial commands; its methods return byte arrays or lists of frames
        /// that SendAndReceive sends one at a time.
        /// </summary>
        public Commands commands { get; set; }
        /// <summary>
        /// Serial channel; RSConnection does nothing while this is null, and DissmissUsb closes it
        /// and sets it to null.
        /// </summary>
        public ICommunication communication { get; set; }
        /// <summary>
        /// Reply reader that the constructor sets to ReceiveOX; every SendAndReceive call in this
        /// window passes it.
        /// </summary>
        public IReceive receive { get; set; }
        public IReceive flirReceive { get; set; }

        /// <summary>
        /// Ticks every 15 seconds once started; DispacherTimer starts and stops it, and the tick
        /// handler checks the active link.
        /// </summary>
        private DispatcherTimer statusRequestTimer = new DispatcherTimer();

        //dispatcher timer to validate tcp connection with device
        ResourceDictionary dict = new ResourceDictionary();

        /// <summary>
        /// Starts true, so the first cable power press takes the power-off branch.
        /// </summary>
        private bool devicePowerFlag = true;
        /// <summary>
        /// Starts true, so the first display press sends display-off; the button text always names
        /// the next action.
        /// </summary>
        private bool displayPowerFlag = true;
        /// <summary>
        /// Shared by the Wi-Fi and cable branches of Record to decide between start and stop; the
        /// frame handler writes only while it is true.
        /// </summary>
        private bool _recording = false;
        /// <summary>
        /// Mirrors the device GPS state; GetGpsCoordinatesWifi asks for coordinates only while it
        /// is true.
        /// </summary>
        public bool _gps = false;

        /// <summary>
        /// Set by SetConnectionType for Hotspot; DeviceTypeCheck skips the hotspot dialog while it
        /// is true.
        /// </summary>
        public bool flagWifi = false;
        /// <summary>
        /// Set while the cable link is active; DeviceTypeCheck skips the cable dialog while it is
        /// true.
        /// </summary>
        public bool flagRs = false;

        /// <summary>
        /// Built by OnLoadWifi as tcp, the device IP and port 1234, then reused by PlayVideo to
        /// restart playback.
        /// </summary>
        private string stream;  //stream url
        /// <summary>
        /// Ends with a backslash so file names can be appended by plain string concatenation.
        /// </summary>
        private string fullPathMediaFolder;

        public const string user = "root"; //ssh client username
        /// <summary>
        /// Read once from the application settings when the class is first used; OnLoadWifi,
        /// OnRefreshWifi and UPnPParser all authenticate with it.
        /// </summary>
        public static readonly string psw = Properties.Settings.Default.SshPassword; //ssh client password
        private const string clientHost = ""; //ssh client host ip

        /// <summary>
        /// Shown in current_dev when the Hotspot link is chosen, so it has to be assigned before
        /// SetConnectionType("Hotspot").
        /// </summary>
        public string hotspotDevName;


        /// <summary>
        /// Shared reply buffer; every SendAndReceive call overwrites it, and the timer reads byte 3
        /// of it as the status acknowledgement.
        /// </summary>
        private byte[] result = new byte[0];    //recieve som data from device

        /// <summary>
        /// Index into the capture device's capability list; PlayVideo replaces it with the combo
        /// box selection when one exists.
        /// </summary>
        private int videoResolutionIndex = 2;   //camera output resolution index

        /// <summary>
        /// Hosted in the windowsForms host; PlayUsbVideo replaces it with a new player on each
        /// call.
        /// </summary>
        private Accord.Controls.VideoSourcePlayer videoSourcePlayer;

        /// <summary>
        /// Replaced by Add_AXL_Player each time a new stream player is needed; PlayList_Stop and
        /// DissmissWifi dispose it.
        /// </summary>
        private AxVLCPlugin2 axVLC;   //vlc player for wifi video stream

        bool is64;

        /// <summary>
        /// Stream links kept in step with ContentBrowser items in Wi-Fi mode, so entry i is the
        /// link of list item i; it stays null until UPnPParser first runs.
        /// </summary>
        List<String> url;

        public List<AccessPoint> Routers { get; set; } //List of available Access points - com dev support

        #endregion

        /// <summary>
        /// While true, a Wi-Fi auto-FFC selection through NucTypeCheck only updates the fields and
        /// sends nothing; OnLoadWifi and OnRefreshWifi clear it at the end of setup, and nothing in
        /// this window sets it back.
        /// </summary>
        bool startUpFlag = true;

        #endregion

        /// <summary>
        /// Sets the reply readers, the status timer and the media folder path; no link is opened
        /// here, since SetConnectionType starts one later.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            is64 = Environment.Is64BitOperatingSystem;

            receive = new Interfaces.ReceiveOX();   //reciver interface setup
            flirReceive = new Interfaces.ReceiveFlir();

            // The handler is attached once here, so DispacherTimer can start and stop the timer
            // repeatedly without adding duplicate handlers.
            statusRequestTimer.Tick += new EventHandler(dispatcherTimer_Tick);  //attach event to dispacher timer
            statusRequestTimer.Interval = new TimeSpan(0, 0, 15);

            string documsnts = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            string pth = @"\BidentifierMediaFiles\";

            // Personal maps to the user's Documents folder, so files go to a BidentifierMediaFiles
            // folder under it.
            fullPathMediaFolder = documsnts + pth;
        }

        /// <summary>
        /// Runs from Window_Loaded; Path.Combine builds the same folder that fullPathMediaFolder
        /// names, without the trailing backslash.
        /// </summary>
        private void CreateMEdiaFolder()    //create media folder for 
        {
            if (!Directory.Exists(fullPathMediaFolder))
            {
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BidentifierMediaFiles"));
            }
        }

        #region------------------------------------------------------------check CONNECTION TYPE-------------------------------------------

        /// <summary>
        /// path.txt in the application folder is the hand-off for the device address: OnLoadWifi,
        /// OnRefreshWifi and UPnPParser all read it, so it must be written before any of them run.
        /// </summary>
        public void ConnectWifi(string ip) //connect to device by wifi
        {
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "path.txt", ip);
        }

        /// <summary>
        /// Only the exact strings Hotspot, Client and Cable do anything; any other value changes
        /// nothing.
        /// </summary>
        public void SetConnectionType(string type)
        {
            if (type == "Hotspot")  //set connection type variable to Hotspot
            {
                flagWifi = true;
                current_dev.Content = hotspotDevName;
                SetConnectionTypeWifi("Hotspot");    //update UI status elements
                HideDevBtn();
            }
            else if (type == "Client")     //set connection type variable to Client
            {
                flagClient = true;
                SetConnectionTypeWifi("Client");    //update UI status elements

            }
            else if (type == "Cable")     //set connection type variable to Cable
            {

                SetConnectionTypeUsb(); //update UI status elements
                HideDevBtn();
            }
        }

        /// <summary>
        /// The order matters: a new VLC control must exist before OnLoadWifi plays the stream into
        /// it, and OnLoadWifi opens the SSH session before DLAN_Connection lists the device media.
        /// </summary>
        private void SetConnectionTypeWifi(string type)
        {
            if (type == "Hotspot")
            {
                ipBtn.IsChecked = true;
                flagRs = false;
                flagClient = false;
                HideDevBtn();

            }
            else if (type == "Client")
            {
                // Client mode clears flagWifi and flagRs but keeps the device buttons visible, so
                // other devices from user.json can still be chosen.
                clientBtn.IsChecked = true;
                flagWifi = false;
                flagRs = false;

            }
            Add_AXL_Player();   //add vlc player object

            OnLoadWifi();       //execute wifi procedure

            DLAN_Connection(); //connect to client device
        }

        /// <summary>
        /// RSConnection runs first so that _MainTools exists before the cable controls and the
        /// status timer need it; OnLoadUsb then lays out the cable UI and starts the capture video.
        /// </summary>
        private void SetConnectionTypeUsb()
        {
            flagRs = true;
            localBtn.IsChecked = true;
            RSConnection();     //execute 
            OnLoadUsb();

            HideDevBtn();
        }

        /// <summary>
        /// Hides the five device buttons that Client mode uses to switch between devices.
        /// </summary>
        private void HideDevBtn()
        {
            dev1.Visibility = Visibility.Hidden;
            dev2.Visibility = Visibility.Hidden;
            dev3.Visibility = Visibility.Hidden;
            dev4.Visibility = Visibility.Hidden;
            dev5.Visibility = Visibility.Hidden;
        }
        #endregion

        #region----------------------------------Dipatcher Timer---------------------------------------------------
        /// <summary>
        /// True starts the 15-second status poll and false stops it; callers stop it before long or
        /// disruptive operations so a failing poll does not fire during them.
        /// </summary>
        public void DispacherTimer(bool onOff)  //define connection on/off
        {
            if (onOff)
            {
                statusRequestTimer.Start();
            }
            else
            {
                statusRequestTimer.Stop();
            }
        }

        /// <summary>
        /// The cable and Wi-Fi checks are two separate ifs chosen by which radio button is checked;
        /// either one that fails raises an alarm or asks to reconnect. An exception from either
        /// branch that is not caught inside it falls to the outer catch.
        /// </summary>
        public void dispatcherTimer_Tick(object sender, EventArgs e)    //validates devices state every 15 sec by dispatcher timer
        {
            #region---------------------------------------OX connection----------------------------

            try
            {
                if (localBtn.IsChecked  == true)
                {
                    //get device gps coordinates
                    string[] latLng = _MainTools.LatLng();

                    this.Dispatcher.Invoke(() =>
                    {
                        lat_txt.Content = latLng[0];
                        lng_txt.Content = latLng[1];
                    });

                    // Sends the status request frame and waits for the reply, which lands in the
                    // shared result field.
                    SendReceive.SendAndReceive(communication, receive, commands.StatusRequest(), out result); //status request

                    // Byte index 3 of the reply must be 0x01 for the link to count as alive.
                    if (result[3] != 0x01 || result.Length == 0)
                    {
                        _MainTools.ConnectionLostAlarm();   //connection failed procedure
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            // Enables the control buttons again through MainTools after a good
                            // reply, so a link that comes back restores the UI.
                            _MainTools.OnOffControl(true);  //enable UI buttons
                        });
                    }                  
                }

                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true) //OX wifi connection
                {
                    try
                    {
                        // Sends a keep-alive first, so a dropped session throws here and falls
                        // into the catch below.
                        sshClient.SendKeepAlive();
                        string result =SSH.SendToMcuSsh(EvdebexCmd.SSH_Status, sshClient); //validate device status 
                        // CommandParser splits the reply into hex tokens, and token index 3 is the
                        // acknowledgement; for a reply "aa 01 02 01", status[3] is "01".
                        string[] status = CommandParser(result);   //server status request

                        if (!status[3].Equals("01"))           //no ACK received - connection lost
                        {

                            DisableEnableUIElements(false);         //disable UI buttons if failed
                            // The timer is stopped before ConnectionLost shows its modal box, so
                            // further ticks do not run while the dialog's message loop is open.
                            DispacherTimer(false);
                            ConnectionLost();
                            return;
                        }
                        Thread.Sleep(100);

                        // Refreshes the coordinate labels after a good status reply; it sends a
                        // request only while _gps is true.
                        GetGpsCoordinatesWifi() ;

                        #endregion
                    }
                    catch (Exception)
                    {
                        // A short or missing reply, or a dropped session, is a lost link too.
                        DisableEnableUIElements(false);
                        DispacherTimer(false);
                        ConnectionLost();
                    }
                }


            }
            catch
            {
                // Also catches a short cable reply or a null _MainTools from the branch above.
                _MainTools.ConnectionLostAlarm();   //connection lost

            }


        }

        /// <summary>
        /// OK re-enables the controls and runs the full Wi-Fi load again with a new SSH session and
        /// stream; Cancel, or closing the box, runs DissmissUsb.
        /// </summary>
        private void ConnectionLost()
        {
            MessageBoxResult result = MessageBox.Show("Connection lost!Press OK to reconnect!", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

            switch (result)
            {
                case MessageBoxResult.OK:
                    DisableEnableUIElements(true);
                    OnLoadWifi();
                    break;
                case MessageBoxResult.Cancel:
                    DissmissUsb();

                    break;

            }

        }
        #endregion 

        #region ------------------------------------------------------------Window onload procedures----------------------------------------
        private void Window_Loaded(object sender, RoutedEventArgs e) //onload procedure for main windows
        {
            
            CreateMEdiaFolder();    //create media folder
        }

        /// <summary>
        /// Switches the window into cable layout: Wi-Fi-only controls are hidden, local media files
        /// are listed, the USB capture video starts and the controls are enabled. Any exception
        /// dismisses the cable link and asks the user to restart.
        /// </summary>
        public void OnLoadUsb()
        {
            try
            {
                flagWifi = false;
                flagClient = false;
                lbl.Visibility = Visibility.Visible;
                v_resolution.Visibility = Visibility.Visible;
                progressBar.Visibility = Visibility.Collapsed;
                downloadBtn.Visibility = Visibility.Collapsed;
                delete_videos.IsEnabled = false;
                deletre_images.IsEnabled = false;

                delete_videos.IsEnabled = false;
                deletre_images.IsEnabled = false;

                current_dev.Content = "";

                // The media list is cleared before GetLocalMediaFiles refills it, so entries from
                // a previous Wi-Fi session do not remain.
                if (ContentBrowser.Items != null)
                {
                    ContentBrowser.Items.Clear();
                }
                GetLocalMediaFiles();   //fill contend browser with file names

                // Starts the capture video; if no capture device matches the expected name,
                // nothing plays and no error is raised here.
                PlayUsbVideo();         //play usb source video

                flagRs = true;

                // DisableEnableUIElements leaves the power button alone in cable mode, so it is
                // enabled separately below together with standby.
                DisableEnableUIElements(true);//device control procedure
                powerBtn.IsEnabled = true;
                StandByBtn.IsEnabled = true;



            }
            catch (Exception)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                DissmissUsb();       //dissmiss usb device

                MessageBox.Show("Communication failed!Close program and open again to connect!");
            }
        }

        /// <summary>
        /// Same cable layout as OnLoadUsb, but it runs RSConnection again first and does not
        /// restart the capture video or refill the media list.
        /// </summary>
        public void OnRefresh()
        {
            try
            {
                flagRs = true;
                localBtn.IsChecked = true;
                RSConnection();     //execute  

                flagWifi = false;
                flagClient = false;
                lbl.Visibility = Visibility.Visible;
                v_resolution.Visibility = Visibility.Visible;
                progressBar.Visibility = Visibility.Collapsed;
                downloadBtn.Visibility = Visibility.Collapsed;
                delete_videos.IsEnabled = false;
                deletre_images.IsEnabled = false;

                current_dev.Content = "";

                flagRs = true;


                DisableEnableUIElements(true);//device control procedure
                powerBtn.IsEnabled = true;
                StandByBtn.IsEnabled = true;
            }
            catch (Exception)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
                DissmissUsb();       //dissmiss usb device

                MessageBox.Show("Communication failed!Close program and open again to connect!");
            }
        }

        /// <summary>
        /// Builds a new MainTools on each call and runs its connection procedure; when
        /// communication is null, nothing happens and _MainTools keeps its previous value.
        /// </summary>
        private void RSConnection()
        {
            if (communication != null)
            {
                _MainTools = new MainTools(this, communication, commands);



                // The wait cursor is reset only when GetConnectionRS returns; when it throws, the
                // callers' catch blocks reset it.
                Mouse.OverrideCursor = Cursors.Wait;

                _MainTools.GetConnectionRS(true);    //init procedure for evdebex devices

                Mouse.OverrideCursor = Cursors.Arrow;
            }


        }

        /// <summary>
        /// Opens a new SSH session to the address in path.txt and polls the status until a
        /// non-empty reply arrives. A background task then reads the palette, NUC mode and GPS
        /// state, starts the stream, plays it and enables the controls. Failure of the synchronous
        /// part asks whether to retry.
        /// </summary>
        private void OnLoadWifi()   //executed on app start up
        {

            try
            {
                // With i starting at 3 and the loop running while i >= 0, there are at most four
                // status attempts: i goes 3, 2, 1, 0, and the loop ends at -1 if every reply was
                // empty. An empty reply after four attempts still continues to the steps below.
                int i = 3;

                progressBar.Visibility = Visibility.Visible;
                downloadBtn.Visibility = Visibility.Visible;

                lbl.Visibility = Visibility.Hidden;
                v_resolution.Visibility = Visibility.Hidden;

                delete_videos.IsEnabled = true;
                deletre_images.IsEnabled = true;

                Mouse.OverrideCursor = Cursors.Wait;

                string ip = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "path.txt");

                ConnectionInfo conn = new ConnectionInfo(ip, user, new PasswordAuthenticationMethod(user, psw));
                // The previous session is disposed before a new one is created, so repeated loads
                // do not pile up open connections.
                sshClient?.Dispose();
                sshClient = new SshClient(conn);
                sshClient.Connect();

                string state = "";

                while (i >= 0)
                {
                    if (state.Equals(""))
                    {
                        state = SSH.SendToMcuSsh(EvdebexCmd.SSH_Status, sshClient);
                        i--;
                    }
                    else
                    {
                        break;
                    }

                }

                // The device queries run off the UI thread, and each UI change goes back through
                // Dispatcher.Invoke. Exceptions thrown inside this task are not seen by the catch
                // below, which only covers the connection and the status polling.
                Task.Run(() =>
               {
                   string result = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_PALETTE, sshClient);
                   SetPalleteWifi(result);

                   string timeInteval = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_NUC,sshClient);
                   // Token index 3 of the NUC reply is the mode code "01", "02" or "03", which
                   // SeNucTypeWifi maps to the radio buttons.
                   string[] status = CommandParser(timeInteval);
                   SeNucTypeWifi(status[3]);


                   string gps = SSH.SendToMcuSsh(EvdebexCmd.SSH_GPS_GET, sshClient);
                   GetGpsStateWifi(gps);

                   // The stream must be switched on before VLC connects to port 1234 on the
                   // device.
                   SSH.SendToMcuSsh(EvdebexCmd.SSH_STARTSTREAM_ON, sshClient);

                   stream = "tcp://" + ip + ":1234";
                   this.Dispatcher.Invoke(() => PlayVlc(stream));

                   this.Dispatcher.Invoke(GetGpsCoordinatesWifi);

                   this.Dispatcher.Invoke(() =>
                   {
                       WifiClient.Visibility = Visibility.Visible;
                       DisableEnableUIElements(true);
                       powerBtn.IsEnabled = true;
                       StandByBtn.IsEnabled = true;

                       // The timer starts and startUpFlag clears only after the device settings
                       // have been copied into the UI.
                       DispacherTimer(true);
                       startUpFlag = false;
                   });

                });

                // The cursor is reset as soon as the task is queued, not when the device queries
                // finish.
                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {
                    Mouse.OverrideCursor = Cursors.Arrow;

                });

                // Yes calls OnLoadWifi again recursively, so each retry opens another new session;
                // No clears flagWifi, which lets the hotspot radio start the flow again.
                bool result = MessageBox.Show("Connection problem.Try to reconnect?", "Info", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes ? true : false;

                if (result) OnLoadWifi();
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;

                    });

                    flagWifi = false;
                }
            }

        }

        /// <summary>
        /// Same connection and status polling as OnLoadWifi, but it enables the controls and starts
        /// the timer at once on the UI thread, and its background task reads settings without
        /// restarting the stream. Yes on failure runs the full OnLoadWifi instead of retrying this
        /// method.
        /// </summary>
        private void OnRefreshWifi()   //executed on app start up
        {

            try
            {
                int i = 3;

                progressBar.Visibility = Visibility.Visible;
                downloadBtn.Visibility = Visibility.Visible;

                lbl.Visibility = Visibility.Collapsed;
                v_resolution.Visibility = Visibility.Collapsed;
                Mouse.OverrideCursor = Cursors.Wait;

                string ip = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "path.txt");

                ConnectionInfo conn = new ConnectionInfo(ip, user, new PasswordAuthenticationMethod(user, psw));
                sshClient?.Dispose();
                sshClient = new SshClient(conn);
                sshClient.Connect();

                string state = "";

                while (i >= 0)
                {
                    if (state.Equals(""))
                    {
                        state = SSH.SendToMcuSsh(EvdebexCmd.SSH_Status, sshClient);
                        i--;
                    }
                    else
                    {
                        break;
                    }

                }
                // Invoke runs inline here because this method is called on the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    WifiClient.Visibility = Visibility.Visible;
                    DisableEnableUIElements(true);
                    powerBtn.IsEnabled = true;
                    StandByBtn.IsEnabled = true;

                    DispacherTimer(true);
                    startUpFlag = false;
                });

                Task.Run(() =>
                {

                    string result = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_PALETTE, sshClient);
                    SetPalleteWifi(result);

                    string timeInteval = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_NUC, sshClient);
                    string[] status = CommandParser(timeInteval);
                    SeNucTypeWifi(status[3]);


                    string gps = SSH.SendToMcuSsh(EvdebexCmd.SSH_GPS_GET, sshClient);
                    GetGpsStateWifi(gps);

                    this.Dispatcher.Invoke(GetGpsCoordinatesWifi);

                });

                Mouse.OverrideCursor = Cursors.Arrow;
            }
            catch (Exception)
            {
                this.Dispatcher.Invoke(() =>
                {
                    Mouse.OverrideCursor = Cursors.Arrow;

                });

                MessageBoxResult result = MessageBox.Show("Connection problem.Try to reconnect?", "Info", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

                switch (result)
                {
                    case MessageBoxResult.Yes:
                        OnLoadWifi();
                        break;
                    case MessageBoxResult.No:

                        this.Dispatcher.Invoke(() =>
                        {
                            Mouse.OverrideCursor = Cursors.Arrow;

                        });
                        flagWifi = false;
                        break;
                }

            }

        }

        /// <summary>
        /// Marks the serial link as inactive, then lists the device media through UPnPParser; an
        /// error while clearing the list is ignored.
        /// </summary>
        private void DLAN_Connection()  //execute client connection procedure
        {
            flagRs = false;
            try
            {
                ContentBrowser.Items.Clear();
            }
            catch (Exception)
            {
            }

            UPnPParser();       //execute dlan cient procedure
        }



        #endregion

        #region ------------------------------------------------------------Window closing procedures--------------------------------------

        /// <summary>
        /// Environment.Exit ends the process at once, including background tasks and capture
        /// threads that are still running.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)      //terminate wifi connection and close app
        {
            if (ipBtn.IsChecked == true || clientBtn.IsChecked == true)
            {
                if (wifi != null)
                {
                    wifi.Disconnect();
                }
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Disconnects the Wi-Fi object while the window is closing; Window_Closed then repeats the
        /// check before ending the process.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) //terminate wifi connection and close app
        {

            if (ipBtn.IsChecked == true || clientBtn.IsChecked == true)
            {
                if (wifi != null)
                {
                    wifi.Disconnect();
                }
            }
        }


        #endregion

        #region ------------------------------------------------------------UI controll procedures------------------------------------------

        /// <summary>
        /// In cable mode MainTools handles the zoom. In Wi-Fi mode the slider value is cast to int,
        /// so 1.7 becomes 1 and sends the x2 command; only 0, 1 and 2 send anything.
        /// </summary>
        private void slide_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)    //ui zoom slider event
        {
            if (localBtn.IsChecked == true)
            {
                _MainTools.ZoomValue();     //zoom event for device
            }

            if (ipBtn.IsChecked == true ||clientBtn.IsChecked == true)
            {
                int x = (int)slide.Value;

                switch (x)
                {
                    case 0: SSH.SendToMcuSsh(EvdebexCmd.SSH_ZOOM_OFF, sshClient); break;
                    case 1: SSH.SendToMcuSsh(EvdebexCmd.SSH_ZOOMx2, sshClient); break;
                    case 2: SSH.SendToMcuSsh(EvdebexCmd.SSH_ZOOMx4, sshClient); break;

                }

            }
        }

        /// <summary>
        /// One flag switches the shared controls on or off. The delete buttons change only when the
        /// cable radio is not checked, and the power button only in Wi-Fi modes, so the cable flows
        /// set those themselves.
        /// </summary>
        private void DisableEnableUIElements(bool powerFlag)    //deactivate UI elements procedure
        {
            ipBtn.IsEnabled = powerFlag;
            localBtn.IsEnabled = powerFlag;
            play_video.IsEnabled = powerFlag;
            record.IsEnabled = powerFlag;
            snapshots.IsEnabled = powerFlag;


            if (localBtn.IsChecked == false)
            {
                delete_videos.IsEnabled = powerFlag;
                deletre_images.IsEnabled = powerFlag;
            }

            clientBtn.IsEnabled = powerFlag;
            if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                powerBtn.IsEnabled = powerFlag;
            }

            displayBtn.IsEnabled = powerFlag;
            gps_btn.IsEnabled = powerFlag;

            v_resolution.IsEnabled = powerFlag;
            ContentBrowser.IsEnabled = powerFlag;
            nuc.IsEnabled = powerFlag;
            slide.IsEnabled = powerFlag;
            TimeIntervalText.IsEnabled = powerFlag;
            timeIntervalSet.IsEnabled = powerFlag;
            timeIntervalGet.IsEnabled = powerFlag; 
            autoFFC.IsEnabled = powerFlag;
            manualFFC.IsEnabled = powerFlag;
            externalNuc.IsEnabled = powerFlag;
            wh_btn.IsEnabled = powerFlag;
            bh_btn.IsEnabled = powerFlag;
            downloadBtn.IsEnabled = powerFlag;
            refreshBtn.IsEnabled = powerFlag;
            play_media.IsEnabled = powerFlag;

        }

        /// <summary>
        /// Invoke marshals to the UI thread because DisplayBtn_Click calls this from a task; the
        /// flag flips only after the device command has been sent.
        /// </summary>
        private void DisplayOnOff()     //turn on/off device display
        {
            this.Dispatcher.Invoke(() =>
            {
                if (localBtn.IsChecked == true)
                {
                    if (displayPowerFlag)
                    {
                        _MainTools.DisplayTurnOff();
                        displayBtn.Content = "Display On";
                        displayPowerFlag = false;
                    }
                    else
                    {
                        _MainTools.DisplayTurnOn();
                        displayBtn.Content = "Display Off";

                        displayPowerFlag = true;
                    }
                }

                else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    if (displayPowerFlag)
                    {
                        SSH.SendToMcuSsh(EvdebexCmd.SSH_DISPLAY_OFF, sshClient);
                        displayBtn.Content = "Display On";

                        displayPowerFlag = false;
                    }
                    else
                    {
                        SSH.SendToMcuSsh(EvdebexCmd.SSH_DISPLAY_ON, sshClient);
                        displayBtn.Content = "Display Off";

                        displayPowerFlag = true;
                    }


                }
            });

        }

        /// <summary>
        /// Runs on the UI thread through Invoke. Cable power-off stops the timer, disables the
        /// controls, disconnects and powers off the device, then waits 30 seconds before enabling
        /// the power button again. Cable power-on restores the controls and the status timer.
        /// </summary>
        private void PowerOnOff()       //turn on/off device main power 
        {
            this.Dispatcher.Invoke(() =>
            {

                if (localBtn.IsChecked == true)
                {
                    if (devicePowerFlag)   //if flag is true turn off procedure
                    {

                        DispacherTimer(false);

                        // Already on the UI thread, so this nested Invoke runs inline before the
                        // disconnect below.
                        this.Dispatcher.Invoke(() =>
                        {
                            powerBtn.Content = "Power On";
                            powerBtn.IsEnabled = false;
                            DisableEnableUIElements(false);
                            StandByBtn.IsEnabled = false;
                            Mouse.OverrideCursor = Cursors.Wait;

                        });

                        // DisconnectDevice is called before PowerOff, so the serial session is
                        // closed before the device loses power.
                        _MainTools.DisconnectDevice();
                        _MainTools.PowerOff();
                        devicePowerFlag = false;
                        Thread.Sleep(30000);
                        powerBtn.IsEnabled = true;
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                    else        //turn on device and execute start up procedures
                    {

                        _MainTools.PowerOn();
                        powerBtn.Content = "Power Off";
                        devicePowerFlag = true;

                        StandByBtn.IsEnabled = true;
                        DisableEnableUIElements(true);
                        DispacherTimer(true);

                    }
                }

                else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    // In Wi-Fi mode power-off is one-way; the timer is stopped first so the next
                    // status poll does not treat the powered-off device as a lost connection.
                    MessageBoxResult result = MessageBox.Show("This operation will power off device!To be turned on, use power switch on device!", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                    switch (result)
                    {
                        case MessageBoxResult.OK:
                            DispacherTimer(false);
                            Thread.Sleep(2500);

                            // The stream player is stopped before the device stops sending.
                            axVLC.playlist.stop();
                            SSH.SendToMcuSsh(EvdebexCmd.SSH_DEVICE_OFF,sshClient);
                            DisableEnableUIElements(false);

                            break;
                        case MessageBoxResult.Cancel:

                            break;
                    }

                }
            });

        }

        /// <summary>
        /// Cable standby keeps the status timer running but disables the controls, and waking
        /// re-enables them and then waits 15 seconds. Wi-Fi standby stops the stream player, and
        /// waking sends the wake command, waits 15 seconds and reruns OnLoadWifi to open a new
        /// session and stream.
        /// </summary>
        private void StandByOnOff()     //turn on/off device stand by
        {
            this.Dispatcher.Invoke(() =>
            {
                if (localBtn.IsChecked == true)
                {
                    // The timer is stopped for the cable switch itself and restarted in both
                    // branches below.
                    DispacherTimer(false);
                    if (!standBy)   //if stand by flag is false then stand by on
                    {

                        _MainTools.StandByOn();
                        StandByBtn.Content = "Wake Up";
                        DispacherTimer(true);
                        standBy = true;

                        DisableEnableUIElements(false);
                       
                    }
                    else   // stand by off
                    {

                        Mouse.OverrideCursor = Cursors.Wait;
                        DispacherTimer(false);
                        _MainTools.StandByOff();
                        StandByBtn.Content = "Stand By";
                        standBy = false;
                        DisableEnableUIElements(true);
                        DispacherTimer(true);

                        Thread.Sleep(15000);
                        Mouse.OverrideCursor = Cursors.Arrow;
                    }

                }

                else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    if (standBy)   //if stand by flag is true then stand by off and reconnect
                    {

                        Mouse.OverrideCursor = Cursors.Wait;

                        DispacherTimer(false);

                        SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_STANDBY_OFF, sshClient);
                        StandByBtn.Content = "Stand By";
                        standBy = false;
                        DisableEnableUIElements(true);

                        // The 15-second wait gives the device time to come back before OnLoadWifi
                        // connects again.
                        Thread.Sleep(15000);

                        OnLoadWifi();

                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.Wait;


                        // Stopping may throw when the player has already been disposed; that case
                        // is ignored so that standby is still sent.
                        try
                        {
                            axVLC.playlist.stop();

                        }
                        catch (Exception)
                        {
                        }
                        SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_STANDBY_ON, sshClient);

                        StandByBtn.Content = "Wake Up";
                        standBy = true;
                        DisableEnableUIElements(false);

                        Mouse.OverrideCursor = Cursors.Arrow;
                    }
                }
            });

        }

        /// <summary>
        /// After confirmation, runs a shell command on the device through the SSH session to delete
        /// every .mpg file in /media, then lists the media again.
        /// </summary>
        private void RemoveVideosSsh()  //Send command to remove video files
        {
            this.Dispatcher.Invoke(() =>
            {
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    MessageBoxResult result = MessageBox.Show("This will remove all video records from device!Proceed?", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                    switch (result)
                    {
                        case MessageBoxResult.OK:
                            string res = "rm -f /media/*mpg";
                            SSH.SendToMcuSsh(res, sshClient);
                            UPnPParser();   //refresh local media file list
                            break;
                        case MessageBoxResult.Cancel:

                            break;

                    }

                }
            });
        }

        /// <summary>
        /// Called from a task by RemoveSnapshotSsh_Click, so Invoke moves the dialog and the list
        /// refresh onto the UI thread; the shell command deletes every .jpg file in /media.
        /// </summary>
        private void RemoveSnapshotSsh()   //Send command to remove snapshot files
        {
            this.Dispatcher.Invoke(() =>
            {
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    MessageBoxResult result = MessageBox.Show("This will remove all snapshots from device!Proceed?", "Warning", MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                    switch (result)
                    {
                        case MessageBoxResult.OK:
                            string res = "rm -f /media/*jpg";
                            SSH.SendToMcuSsh(res, sshClient);
                            UPnPParser();   //refresh local media files list
                            break;
                        case MessageBoxResult.Cancel:

                            break;

                    }

                }
            });
        }

        #endregion

        #region --------------------------- nuc control procedures -------------------------------------------
        /// <summary>
        /// Queued on the dispatcher; sender must be a RadioButton, and its Name picks the case,
        /// with only autoFFC sending anything. Afterwards the interval fields are enabled only
        /// while autoFFC is checked, and the text box is cleared otherwise.
        /// </summary>
        private void NucTypeCheck(object sender)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    RadioButton btn = (RadioButton)sender;

                    switch (btn.Name)
                    {
                        case "autoFFC":


                            if (startUpFlag == false && localBtn.IsChecked == true) //RS232 communication
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {


                                    nucSettingsFlir = new NUCSettingsFlir(this, communication, commands);
                                    // SetAutoNuc returns several frames, sent in order; each
                                    // SendAndReceive overwrites the shared result buffer.
                                    List<byte[]> k = commands.SetAutoNuc();

                                    nucSettingsFlir.GetTime();

                                    foreach (var i in k)
                                    {
                                        SendReceive.SendAndReceive(communication, receive, i, out result);
                                    }
                                }));
                            }



                            if (startUpFlag == false && (ipBtn.IsChecked == true||clientBtn.IsChecked == true)) //Eternet communication
                            {

                                SSH.SendToMcuSsh(EvdebexCmd.SSH_NUC_AUTO,sshClient);
                                // Passing "02" makes SeNucTypeWifi read the interval back from the
                                // device and fill the text box.
                                SeNucTypeWifi("02");

                            }

                            break;

                        case "manualFFC":




                            break;

                        case "externalNuc":


                            break;
                    }




                    if (this.autoFFC.IsChecked != true)
                    {
                        this.timeIntervalGet.IsEnabled = false;
                        this.timeIntervalSet.IsEnabled = false;
                        this.TimeIntervalText.IsEnabled = false;

                        this.TimeIntervalText.Clear();
                    }

                    else
                    {

                        this.timeIntervalGet.IsEnabled = true;
                        this.timeIntervalSet.IsEnabled = true;
                        this.TimeIntervalText.IsEnabled = true;
                    }

                }
                catch (Exception)
                {

                    throw;
                }



            }));

        }

        /// <summary>
        /// Asks for coordinates only in Wi-Fi mode with _gps true. The reply is split on spaces and
        /// its first two parts are shown, so "12.5 44.1" gives "Lat: 12.5" and "Lon: 44.1". With
        /// fewer than two parts, the inner catch leaves the labels cleared or partly filled, and
        /// SSH errors are ignored.
        /// </summary>
        private void GetGpsCoordinatesWifi()
        {
            try
            {
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    if (_gps)
                    {
                        string latlng = SSH.SendToMcuSsh(EvdebexCmd.GETGPSLOCATION_WIFI, sshClient);
                        string[] latLng = latlng.Split(' ');

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lat_txt.Content = "";
                            lng_txt.Content = "";

                            try
                            {
                                lat_txt.Content = "Lat: " + latLng[0];
                                lng_txt.Content = "Lon: " + latLng[1];
                            }
                            catch
                            {
                            }
                        }));
                    }
                }
            }
            catch (Exception)
            { }
        }

        #endregion

        #region --------------------------- video control procedures -------------------------------------------

        /// <summary>
        /// Creates a new player in the windowsForms host and uses the first capture device named
        /// "AV TO USB2.0". It lists every frame size in the resolution combo and chooses the first
        /// mode 640 pixels wide. With no such mode, FirstOrDefault gives null and reading its frame
        /// rate throws, which OnLoadUsb catches.
        /// </summary>
        private void PlayUsbVideo() //driect video from device connected by array cable
        {
            videoSourcePlayer = new Accord.Controls.VideoSourcePlayer();
            windowsForms.Child = videoSourcePlayer;

            // enumerate video devices
            FilterInfoCollection videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);



            foreach (FilterInfo finfo in videoDevices)
            {
                if (finfo.Name.Equals("AV TO USB2.0"))
                {
                    // create video source
                    videoSource = new VideoCaptureDevice(finfo.MonikerString);


                    VideoCapabilities[] vcarr = videoSource.VideoCapabilities;


                    this.Dispatcher.Invoke(() =>
                    {
                        // The combo items are added in the same order as VideoCapabilities, so a
                        // selected index in the combo is also a capability index for
                        // GetVideoDevices.
                        v_resolution.Items.Clear();
                        foreach (var i in vcarr)

                        {
                            v_resolution.Items.Add(i.FrameSize);
                        }


                    });


                    videoSource.VideoResolution = vcarr.Where(x => x.FrameSize.Width == 640).FirstOrDefault();
                    framerate = vcarr.Where(x => x.FrameSize.Width == 640).FirstOrDefault().AverageFrameRate;
                    videoSource.NewFrame += VideoSource_NewFrame;
                    OpenVideoSource(videoSource);

                    break;
                }


            }


        }

        /// <summary>
        /// In cable mode it keeps the last resolution index when nothing is selected (SelectedIndex
        /// is -1) and reopens the capture device at that mode. In Wi-Fi mode it switches the stream
        /// on again and plays it in a new VLC control.
        /// </summary>
        private void PlayVideo()    //play videos from camera and ethernet source
        {
            this.Dispatcher.Invoke(() =>
            {
                if (localBtn.IsChecked == true)
                {
                    int id = v_resolution.SelectedIndex;

                    if (id >= 0)
                    {
                        videoResolutionIndex = id;
                    }
                    Thread.Sleep(50);
                    GetVideoDevices(videoResolutionIndex);

                }

                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {

                    SSH.SendToMcuSsh(EvdebexCmd.SSH_STARTSTREAM_ON, sshClient);

                    Thread.Sleep(50);
                    // A new control is added because PlayList_Stop and DissmissWifi may already
                    // have disposed the old one.
                    Add_AXL_Player();
                    PlayVlc(stream);    //play video stream from device

                }

            });

        }

        /// <summary>
        /// Resolution comes from the videoResolutionIndex field and the frame rate from the index
        /// argument; PlayVideo passes the same value, so the two match. An index outside the
        /// capability list throws and shows the error box.
        /// </summary>
        private void GetVideoDevices(int index)     //setup local usb video device
        {
            try
            {
                VideoCapabilities[] vcarr = videoSource.VideoCapabilities;
                videoSource.VideoResolution = vcarr[videoResolutionIndex];
                framerate = videoSource.VideoCapabilities[index].AverageFrameRate;

                // The handler that PlayUsbVideo attached is taken off first, so each frame is
                // handled once.
                videoSource.NewFrame -= VideoSource_NewFrame;
                videoSource.NewFrame += VideoSource_NewFrame;
                OpenVideoSource(videoSource);
            }
            catch (Exception)
            {

                MessageBox.Show("No video device found!", "Error");
            }
        }

        /// <summary>
        /// In cable mode the current frame is taken from the player, saved under the media folder
        /// with a SNAP name, and the list is refilled. In Wi-Fi mode the device takes the snapshot
        /// and the device list is reloaded.
        /// </summary>
        private void TakeStapshot()     //snapshot procedures
        {
            this.Dispatcher.Invoke(() =>
            {
                if (localBtn.IsChecked == true)
                {
                    // HH is the 24-hour clock, so snapshots taken 12 hours apart get different names.
                    string res = fullPathMediaFolder + "SNAP" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".jpeg";

                    if (res != string.Empty)
                    {
                        // The using block disposes the frame bitmap once it has been saved.
                        using (System.Drawing.Bitmap bitmap = this.videoSourcePlayer.GetCurrentVideoFrame())
                        {
                            bitmap.Save(res);
                        }
                    }
                    GetLocalMediaFiles();
                }
                else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    SSH.SendToMcuSsh(EvdebexCmd.SSH_SNAPSHOT,sshClient);

                    try
                    {
                        UPnPParser();   //refresh file list for ethernet connection
                    }
                    catch
                    {

                    }
                }

            });

        }

        /// <summary>
        /// In Wi-Fi mode the device records and the list is reloaded when recording stops. In cable
        /// mode a local AVI writer is opened, and VideoSource_NewFrame feeds it until the second
        /// press closes it and refreshes the list.
        /// </summary>
        private void Record()   //record videos
        {
            this.Dispatcher.Invoke(() =>
            {
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    if (!_recording)
                    {
                        record.Content = "Stop Record";
                        SSH.SendToMcuSsh(EvdebexCmd.SSH_RECORD_ON,sshClient);

                        _recording = true;
                    }
                    else
                    {
                        record.Content = "Start Record";

                        SSH.SendToMcuSsh(EvdebexCmd.SSH_RECORD_OFF,sshClient);
                        _recording = false;
                        // A short pause after stop-record, before the device media list is
                        // reloaded.
                        Thread.Sleep(50);

                        UPnPParser();
                    }
                }

                else if (localBtn.IsChecked == true)
                {

                    try
                    {
                        if (!_recording)    //start recording
                        {
                            record.Content = "Stop Record";
                            this.Dispatcher.Invoke(() =>
                            {
                                rec_indication.Visibility = Visibility.Visible;
                            });
                            // Uses the same 24-hour timestamp pattern as snapshots.
                            string destination = fullPathMediaFolder + "VID" + DateTime.Now.ToString("ddMMyyyy_HHmmss") + ".avi";

                            FileInfo fileInfo = new FileInfo(destination);

                            _writer = new VideoFileWriter();

                            // The writer is fixed at 640x480 with the stored frame rate and a bit
                            // rate of 10,000,000, whatever resolution was chosen in the combo.
                            _writer.Open(destination, 640, 480, framerate, VideoCodec.Default, 10000000);

                            // _recording becomes true only after Open returns, so the frame
                            // handler never sees an unopened writer.
                            _recording = true;
                        }


                        else  //stop recording
                        {
                            record.Content = "Start Record";
                            // _recording is cleared under the frame handler's lock before Close, so
                            // a frame being written finishes before the writer is closed and disposed.
                            lock (writerLock) _recording = false;
                            _writer.Close();
                            Thread.Sleep(50);
                            _writer.Dispose();

                            this.Dispatcher.Invoke(() =>
                            {
                                rec_indication.Visibility = Visibility.Hidden;
                            });

                            GetLocalMediaFiles();           //refresh media files in content browser
                        }

                    }
                    catch (Exception ex)
                    {
                        // On failure the exception text is shown and the button and indicator are
                        // reset.
                        MessageBox.Show(ex.ToString(), "Exeption");
                        record.Content = "Start Record";
                        rec_indication.Visibility = Visibility.Hidden;
                    }
                }

            });

        }

        /// <summary>
        /// Lists files in the media folder whose full path contains SNAP or VID and shows them
        /// without their extension; Play_media_Click adds .avi or .jpeg back. A missing folder or
        /// any other error leaves the list empty.
        /// </summary>
        private void GetLocalMediaFiles()   //fill in media file names in contetnt browser
        {
            try
            {
                ContentBrowser.Items.Clear();
                Thread.Sleep(50);
                string[] fileNames = Directory.GetFiles(fullPathMediaFolder);

                foreach (var i in fileNames)
                {
                    if (i.Contains("SNAP") || (i.Contains("VID")))
                    {
                        string file = Path.GetFileNameWithoutExtension(i);
                        ContentBrowser.Items.Add(file);
                    }
                }
            }
            catch (Exception)
            {
            }

        }
        #endregion

        #region-----------------------------------------vlc player procedures-----------------------

        /// <summary>
        /// Clears the playlist when playback ends, so the next PlayVlc call starts from an empty
        /// list.
        /// </summary>
        private void AxVLC_MediaPlayerEndReached(object sender, EventArgs e)
        {
            axVLC.playlist.items.clear();

        }

        /// <summary>
        /// Stops and clears any current playback, then adds the stream with 20 ms network caching
        /// and audio turned off. Uri.AbsoluteUri normalizes the text, for example adding a trailing
        /// slash when the path is empty, and errors in either step are ignored.
        /// </summary>
        private void PlayVlc(String videoUri)       //vlc player configuration for ethernet connection
        {
            try
            {
                this.PlayList_Stop();
                // PlayList_Stop disposes a playing control, so a new one takes its place.
                if (axVLC.IsDisposed) Add_AXL_Player();
                axVLC.playlist.items.clear();

            }
            catch (Exception)
            {
            }
            try
            {
                Uri uri = new Uri(videoUri);
                string tempVideoUri = uri.AbsoluteUri;

                string[] mediaOptions = new string[] { ":network-caching=20", "--no-audio" };
                axVLC.playlist.add(tempVideoUri, mediaOptions);
                axVLC.playlist.play();
            }
            catch (Exception)
            {
            }
        }

        //Stop Playlist

        public void PlayList_Stop()
        {
            // The control is disposed only when it was playing; a control that is not playing is
            // left as it is.
            try
            {
                if (axVLC.playlist.isPlaying)
                {
                    axVLC.playlist.stop();
                    axVLC.Dispose();
                }

            }
            catch
            {

            }


        }
        #endregion


        #region------------------------------ UPNP files parser procedures for ethernet connection-----------------
        /// <summary>
        /// The selected list index picks the matching link from url, so the list and url must come
        /// from the same UPnPParser run. The local name gets .jpg or .mp4 from the link, with mp4
        /// taking priority when both appear; when neither appears, the target is the media folder
        /// path with no file name.
        /// </summary>
        private void Download()     //download files from device to local folder
        {
            // Nothing to fetch with no item selected or before the first listing.
            if (ContentBrowser.SelectedItem == null || url == null)
            {
                return;
            }
            using (WebClient wc = new WebClient())
            {

                string file = ContentBrowser.SelectedItem.ToString();
                string filejpg = ".jpg";
                string filemp4 = ".mp4";


                string uri = url[ContentBrowser.SelectedIndex];
                string ext = "";

                if (uri.Contains("jpg"))
                {
                    ext = file + filejpg;
                }

                if (uri.Contains("mp4"))
                {
                    ext = file + filemp4;
                }


                wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
                // The download runs asynchronously; the progress and completion handlers move the
                // progress bar and report the result.
                wc.DownloadFileAsync(new Uri(uri), fullPathMediaFolder + ext); //download file from device
                wc.DownloadDataCompleted += new DownloadDataCompletedEventHandler(Wc_DownloadDataCompleted);
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Wc_DownloadFileCompleted);

            }
        }

        /// <summary>
        /// Reports success or failure from e.Error and resets the progress bar.
        /// </summary>
        private void Wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            MessageBox.Show(e.Error == null ? "Download complete!" : "Download failed!");
            progressBar.Value = 0;
        }

        private void Wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {

            MessageBox.Show("Download complete!");
            progressBar.Value = 0;
        }

        /// <summary>
        /// ProgressPercentage runs from 0 to 100, the same range the progress bar uses here.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {

            progressBar.Value = e.ProgressPercentage;

        }

        /// <summary>
        /// Runs on the UI thread. It opens its own SSH session, has a script on the device write
        /// /bdr/playlist.txt, downloads the file over SFTP, and keeps only lines that contain
        /// "http". Each kept line is split on '-': part 0, with spaces and quotes removed, becomes
        /// the link, and part 1 becomes the list text.
        /// </summary>
        private void UPnPParser()   //parsing procedures
        {

            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    string address = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "path.txt");


                    string data;

                    bool dd;

                    try
                    {
                        // The old local playlist is deleted first, so a failed download cannot
                        // leave the previous list to be read.
                        dd = File.Exists(AppDomain.CurrentDomain.BaseDirectory + "playlist.txt");
                        if (dd)
                        {
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "playlist.txt");
                        }
                        ContentBrowser.Items.Clear();
                    }
                    catch
                    {
                    }



                    // Every single quote in the address becomes '\'' so the address stays one
                    // single-quoted shell argument.
                    string cmdString = "/bdr/simple-dlna-browser.sh -s '" + address.Replace("'", "'\\''") + "' -v > /bdr/playlist.txt";

                    // This local session shadows the field, so the main SSH session stays open
                    // while this one is connected and then disposed.
                    SshClient sshClient = new SshClient(address, user, psw);
                    try
                    {
                        sshClient.Connect();
                        var cmd = sshClient.CreateCommand(cmdString); //write media playlist on device
                        // Execute waits for the script to finish writing the playlist before the
                        // client is disconnected in the finally block.
                        cmd.Execute();
                    }
                    finally
                    {
                        sshClient.Disconnect();
                        sshClient.Dispose();
                    }

                    Thread.Sleep(100);

                    // The file read next is the playlist.txt in the application folder, which is
                    // deleted above.
                    SSH.SftpDownload();

                    List<string[]> parseFull = new List<string[]>();
                    List<string> oXtractUri = new List<string>();

                    int cnt = 0;

                    StreamReader streamReader = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "playlist.txt");

                    while ((data = streamReader.ReadLine()) != null)    //get only content uri's
                    {

                        if (data.Contains("http"))
                        {
                            oXtractUri.Add(data);
                        }

                        cnt++;
                    }
                    streamReader.Close();


                    ContentBrowser.Items.Clear();

                    // url is rebuilt in step with the list items, so index i of one matches index
                    // i of the other.
                    url = new List<string>();

                    foreach (string j in oXtractUri)    //fill uri and file names to UI fields
                    {
                        string[] split = j.Split('-');

                        parseFull.Add(split);  //hold uri and file names. 

                        // For a line "A" - B, the split gives "A" plus a space and a space plus B;
                        // the list shows " B" with its leading space, and the link becomes A.
                        ContentBrowser.Items.Add(split[1]);//fille content browser

                        string uri = split[0].Replace(" ", "").Replace("\"", "");
                        url.Add(uri);
                    }

                    Mouse.OverrideCursor = Cursors.Arrow;
                }
                catch (Exception)
                {
                    Mouse.OverrideCursor = Cursors.Arrow;
                    MessageBox.Show("Media list could not be loaded!");
                }
            });
        }

        /// <summary>
        /// Collects lowercase hex runs of one or two characters from left to right: "ab 1 c3d"
        /// gives "ab", "1", "c3", "d". Uppercase letters and other characters are skipped, but a-f
        /// letters inside words also match. Callers index fixed positions, so a short reply throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string[] CommandParser(string result)
        {
            List<string> list = new List<string>();

            Regex regex = new Regex(@"[a-f0-9]{1,2}");

            MatchCollection matches = regex.Matches(result);

            foreach (Match i in matches)
            {
                list.Add(i.Value);
            }
            return list.ToArray();

        }
        #endregion

        #region------------------------------------------ mcu 5 - communicate settings from device. sync buttons on 5-parce strings and set corresponding UI field-----------------------
        /// <summary>
        /// Token index 3 selects the palette: "01" checks white hot and "02" black hot, and any
        /// other value changes nothing. Checking a radio from code raises its Checked handler,
        /// which sends the matching palette command back to the device.
        /// </summary>
        private void SetPalleteWifi(string result)      //method for determine palete type
        {

            string[] status = CommandParser(result); //status array parser

            this.Dispatcher.Invoke(() =>
            {
                if (status[3].Equals("01"))
                {
                    wh_btn.IsChecked = true;
                }
                else if (status[3].Equals("02"))
                {
                    bh_btn.IsChecked = true;
                }

            });
        }

        /// <summary>
        /// Maps the device's NUC mode code to the radio buttons and interval fields; any code other
        /// than "01", "02" or "03" changes nothing. Checking manualFFC or externalNuc here raises
        /// their Checked handlers, which send the mode command back to the device without any
        /// startUpFlag check.
        /// </summary>
        public void SeNucTypeWifi(string result)
        {

            this.Dispatcher.Invoke(() =>
            {
                if (result == "02")      //automatic ffc updated every second
                {
                    // This sleep and the interval query run on the UI thread inside Invoke.
                    Thread.Sleep(500);
                    string timeInteval = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_NUC_INTERVAL, sshClient);
                    GetTimeIntetrval(timeInteval);
                    autoFFC.IsChecked = true;
                    timeIntervalGet.IsEnabled = true;
                    timeIntervalSet.IsEnabled = true;
                    TimeIntervalText.IsEnabled = true;

                }
                else if (result == "03") //external nuc used
                {
                    externalNuc.IsChecked = true;
                    timeIntervalGet.IsEnabled = false;
                    timeIntervalSet.IsEnabled = false;
                    TimeIntervalText.IsEnabled = false;
                }
                else if (result == "01") //manual ffc used
                {
                    manualFFC.IsChecked = true;
                    timeIntervalGet.IsEnabled = false;
                    timeIntervalSet.IsEnabled = false;
                    TimeIntervalText.IsEnabled = false;
                }


            });

        }

        /// <summary>
        /// The GPS state is token index 4, not index 3: "02" means off, so the button offers GPS
        /// ON, and "01" means on.
        /// </summary>
        public void GetGpsStateWifi(string result)
        {
            string[] status = CommandParser(result); //status array parser

            this.Dispatcher.Invoke(() =>
            {
                if (status[4].Equals("02"))
                {
                    gps_btn.Content = "GPS ON";
                    _gps = false;
                }
                else if (status[4].Equals("01"))
                {
                    gps_btn.Content = "GPS OFF";
                    _gps = true;
                }

            });
        }

        /// <summary>
        /// Token index 3 is parsed as hex, so "1e" shows as 30 in the text box; a missing token or
        /// non-hex text throws to the caller.
        /// </summary>
        public void GetTimeIntetrval(string result)
        {
            string[] status = CommandParser(result); //status array parser

            string time = status[3];
            int intTime = int.Parse(time, System.Globalization.NumberStyles.HexNumber);

            string x = intTime.ToString();

            this.Dispatcher.Invoke(() =>
            {
                this.TimeIntervalText.Text = x;

            });

        }
        #endregion

        #region --------------------------------------------------------UI button click procedures---------------------------------------
        
        /// <summary>
        /// In cable mode MainTools performs the NUC and in Wi-Fi mode the SSH command does;
        /// exceptions are ignored.
        /// </summary>
        private void DoNuc()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    if (localBtn.IsChecked == true)
                    {
                        _MainTools.DoNuc();
                    }
                    if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                    {
                        SSH.SendToMcuSsh(EvdebexCmd.SSH_NUC, sshClient);
                    }
                }
                catch (Exception)
                {

                }


            }));
        }
        
        /// <summary>
        /// The text box value must fit in a byte (0 to 255) and is inserted into the fixed command
        /// as two uppercase hex digits, so 30 becomes "1E". Non-numeric or out-of-range text, or an
        /// SSH error, shows the message below.
        /// </summary>
        public void SetNucTimeInterval()
        {
            try
            {
                byte mynumber = Convert.ToByte(this.TimeIntervalText.Text);
                string command = String.Format("/home/user/bidentifier/websimulator.py e60530{0:X2}00", mynumber);

                SSH.SendToMcuSsh(command, sshClient);
            }
            catch
            {
                MessageBox.Show("Value should be less than 255!");
            }
        }
        
        private void snapshots_Click(object sender, RoutedEventArgs e)
        {
            TakeStapshot();
        }

        private void play_video_Click(object sender, RoutedEventArgs e)
        {
            PlayVideo();

        }

        /// <summary>
        /// The bar is reset as soon as the async download has started; later progress events move
        /// it again.
        /// </summary>
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            Download();


            this.Dispatcher.BeginInvoke(new Action(() =>
             {
                 progressBar.Value = 0;


             }));

        }




        /// <summary>
        /// Toggles the GPS through SSH or the serial link, depending on the connection. _gps and
        /// the button text flip even when sending fails, because the exception is ignored.
        /// </summary>
        private void Gps_btn_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (!_gps)  //Turn on
                {
                    try
                    {

                        if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                        {
                            SSH.SendToMcuSsh(EvdebexCmd.SSH_GPS_ON, sshClient);

                        }
                        else if (localBtn.IsChecked == true)
                        {
                            SendReceive.SendAndReceive(this.communication, this.receive, EvdebexCmd.Gps_On_RS, out result);

                        }
                    }
                    catch (Exception)
                    {
                    }
                    gps_btn.Content = "GPS OFF";
                    _gps = true;
                }
                else    //Turn off
                {
                    if (_gps)
                    {
                        try
                        {

                            if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                            {
                                SSH.SendToMcuSsh(EvdebexCmd.SSH_GPS_OFF, sshClient);


                            }
                            else if (localBtn.IsChecked == true)
                            {
                                SendReceive.SendAndReceive(this.communication, this.receive, EvdebexCmd.Gps_Off_RS, out result);

                            }
                        }
                        catch (Exception)
                        {
                        }
                        gps_btn.Content = "GPS ON";
                        _gps = false;
                    }
                }
            });
        }

        private void RemoveVideosSsh_Click(object sender, RoutedEventArgs e)
        {
            RemoveVideosSsh();
        }

        private void RemoveSnapshotSsh_Click(object sender, RoutedEventArgs e)
        {
            // Runs on a task; RemoveSnapshotSsh moves its dialog back to the UI thread through
            // Invoke.
            Task.Factory.StartNew(() =>

           {
               RemoveSnapshotSsh();

           });
        }

        private void PowerBtn_Click(object sender, RoutedEventArgs e)
        {
            // PowerOnOff uses Invoke, so its work runs on the UI thread even though it starts from
            // this task.
            Task.Factory.StartNew(() =>

            {
                PowerOnOff();

            });

        }

        private void DisplayBtn_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>

            {
                DisplayOnOff();

            });

        }

        private void StandByBtn_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                StandByOnOff();
            });
        }

        /// <summary>
        /// Clears all three connection radios before the connection chooser opens, so the chooser
        /// starts with no link selected.
        /// </summary>
        private void ConectingImg_Click(object sender, RoutedEventArgs e)
        {
            ipBtn.IsChecked = false;
            clientBtn.IsChecked = false;
            localBtn.IsChecked = false;

            SelectConnectingType type = new SelectConnectingType(this);
            type.Show();
        }

        /// <summary>
        /// Disconnects whichever link is active, overwrites playlist.txt with a single space and
        /// disconnects the Wi-Fi object. Any error closes the window and exits at once; otherwise
        /// it kills the processes with the name below before closing and exiting.
        /// </summary>
        private void ExitImg_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (localBtn.IsChecked == true)
                {
                    _MainTools.DisconnectDevice();
                }
                else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    SSH.SendToMcuSsh(EvdebexCmd.SSH_Disconnect, sshClient);
                    File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + "playlist.txt", " ");

                    if (wifi != null)
                    {
                        wifi.Disconnect();
                    }

                }
            }
            catch (Exception)
            {
                this.Close();
                Environment.Exit(0);
            }

            try
            {
                // Process.GetProcessesByName takes the name without the .exe extension.
                Process[] someService = Process.GetProcessesByName("BidentifieR E100");

                foreach (var proc in someService)
                {
                    proc.Kill();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            this.Close();
            Environment.Exit(0);
        }

        private void InfoImg_Click(object sender, RoutedEventArgs e)
        {

            AboutBox aboutBox = new AboutBox();

            aboutBox.Show();
        }
        private void nuc_Click(object sender, RoutedEventArgs e)
        {
            DoNuc();

        }



        /// <summary>
        /// Queued from a task back to the UI thread, where sender is read as a RadioButton. Any
        /// selection stops the timer, and this method does not restart it. Each case opens its
        /// connection dialog only when its own flag shows that link is not already active.
        /// </summary>
        private void DeviceTypeCheck(object sender, RoutedEventArgs e)
        {

            Task.Factory.StartNew(new System.Action(() =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    this.DispacherTimer(false);

                    RadioButton btn = (RadioButton)sender;

                    switch (btn.Name)
                    {
                        case "localBtn":

                            if (flagRs == false)// if RS - not execute
                            {

                                if (ipBtn.IsChecked == true)
                                {
                                    // Leaving hotspot mode first shuts down the stream player and
                                    // clears the Wi-Fi state before the cable dialog opens.
                                    DissmissWifi();
                                    Thread.Sleep(50);

                                }


                                if (flagRs == false) //check connection procedure is not running;
                                {
                                    flagWifi = false;
                                    flagClient = false;
                                    UsbConnecting uSbConnecting = new UsbConnecting(this);
                                    uSbConnecting.Show();
                                }

                            }

                            break;
                        case "ipBtn":


                            if (flagWifi == false)//wifi 
                            {
                                if (MessageBox.Show("Please, switch device to Wifi - Hotspot!", "Information", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    flagClient = false;
                                    flagRs = false;
                                    // Both existing links are dismissed before the new dialog
                                    // opens, so only one link is active at a time.
                                    DissmissWifi();
                                    Thread.Sleep(50);

                                    DissmissUsb();


                                    Thread.Sleep(50);
                                    WiFIConnecting wifiCon = new WiFIConnecting(this);
                                    wifiCon.Show();
                                }
                                else
                                {
                                    // Answering No unchecks the radio, which leaves the current
                                    // mode unchanged.
                                    ipBtn.IsChecked = false;
                                    flagWifi = false;

                                }


                            }
                            break;
                        case "clientBtn":


                            if (flagClient == false)//wifi 
                            {
                                if (MessageBox.Show("Please, switch device to Wifi - Client!", "Information", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                                {
                                    flagWifi = false;
                                    flagRs = false;
                                    DissmissWifi();
                                    Thread.Sleep(50);

                                    DissmissUsb();


                                    Thread.Sleep(50);
                                    BidentifierLocalDevice bidentifierConfig = new BidentifierLocalDevice(this);
                                    bidentifierConfig.Show();
                                }
                                else
                                {
                                    clientBtn.IsChecked = false;
                                    flagClient = false;

                                }


                            }
                            break;




                    }



                }));

            }));

        }

        /// <summary>
        /// Each call creates a new VLC control and puts it in the shared host, replacing whatever
        /// the host showed before, including the USB video player.
        /// </summary>
        private void Add_AXL_Player()
        {
            axVLC = new AxVLCPlugin2();
            windowsForms.Child = axVLC;
        }

        #endregion

        #region ----------------------------------video main procedures----------------------------------

        /// <summary>
        /// Runs on the capture thread for every frame and writes only while _recording is true
        /// under writerLock.
        /// </summary>
        private void VideoSource_NewFrame(object sender, NewFrameEventArgs eventArgs)   //frame source for eo devices
        {
            lock (writerLock)
                if (_recording)
                    _writer.WriteVideoFrame(eventArgs.Frame);

        }

        /// <summary>
        /// Stops the old source before the player gets the new one, so two sources never feed the
        /// same player.
        /// </summary>
        private void OpenVideoSource(Accord.Video.IVideoSource source) //cloase all previous video writer object and open new
        {
            // close previous video source, if any

            CloseCurrentVideoSource();

            videoSourcePlayer.VideoSource = source;
            videoSourcePlayer.Start();
        }

        /// <summary>
        /// Asks the player to stop and polls IsRunning up to 30 times at 100 ms, then calls Stop
        /// only if it is still running after those 3 seconds.
        /// </summary>
        private void CloseCurrentVideoSource()
        {
            if (videoSourcePlayer != null)
            {

                if (videoSourcePlayer.VideoSource != null)
                {
                    videoSourcePlayer.SignalToStop();

                    //  wait ~ 3 seconds
                    for (int i = 0; i < 30; i++)
                    {
                        if (!videoSourcePlayer.IsRunning)
                        {
                            break;
                        }

                        Thread.Sleep(100);
                    }

                    if (videoSourcePlayer.IsRunning)
                    {
                        videoSourcePlayer.Stop();
                    }

                    videoSourcePlayer.VideoSource = null;
                }
            }
        }
        #endregion

        #region --------------------------Infra RED settings procedures----------------------

        /// <summary>
        /// In cable mode a new NUCSettingsFlir reads the interval. In Wi-Fi mode the reply is
        /// decoded as hex by GetTimeIntetrval, so "1e" is shown as 30.
        /// </summary>
        private void TimeIntervalGet_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {

                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (localBtn.IsChecked == true)
                    {
                        nucSettingsFlir = new NUCSettingsFlir(this, communication, commands);
                        nucSettingsFlir.GetTime();
                    }

                    if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                    {
                        string timeInteval = SSH.SendToMcuSsh(EvdebexCmd.SSH_GET_NUC_INTERVAL, sshClient);
                        GetTimeIntetrval(timeInteval);

                    }
                }));
            }
            );

        }

        /// <summary>
        /// In Wi-Fi mode it sends the text box value through SetNucTimeInterval; in cable mode a
        /// new NUCSettingsFlir writes it.
        /// </summary>
        private void TimeIntervalSet_Click(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {

                this.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                    {
                        SetNucTimeInterval();
                    }

                    if (localBtn.IsChecked == true)
                    {
                        nucSettingsFlir = new NUCSettingsFlir(this, communication, commands);
                        nucSettingsFlir.SetTime();
                    }

                }));
            });
        }


        #endregion

        private void record_Click(object sender, RoutedEventArgs e)
        {
            Record();
        }

        /// <summary>
        /// Closes and clears the serial objects and _MainTools, stops the timer and capture video,
        /// disposes the player and resets the controls. The steps run in order inside one try, so
        /// an exception at any step, including a null communication, skips the rest without notice.
        /// </summary>
        public void DissmissUsb()
        {
            try
            {
                communication.Close();
                communication = null;
                rs232Config = null;
                commands = null;
                this._MainTools = null;


                statusRequestTimer.Stop();  //stop device search
                CloseCurrentVideoSource();
                videoSourcePlayer.Dispose();


                DisableEnableUIElements(false);
                powerBtn.IsEnabled = false;
                StandByBtn.IsEnabled = false;

                autoFFC.IsChecked = false;
                manualFFC.IsChecked = false;
                externalNuc.IsChecked = false;
                wh_btn.IsChecked = false;
                bh_btn.IsChecked = false;



                ipBtn.IsChecked = false;
                clientBtn.IsChecked = false;
                lbl.Visibility = Visibility.Hidden;
                v_resolution.Visibility = Visibility.Hidden;
                flagRs = false;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stops the timer and the stream player and clears the Wi-Fi mode state; the SSH session
        /// is left as it is. An exception at any step skips the remaining steps.
        /// </summary>
        public void DissmissWifi()
        {
            try
            {
                DispacherTimer(false);
                axVLC.playlist.stop();
                axVLC.Dispose();
                autoFFC.IsChecked = false;
                manualFFC.IsChecked = false;
                externalNuc.IsChecked = false;
                wh_btn.IsChecked = false;
                bh_btn.IsChecked = false;



                ipBtn.IsChecked = false;
                clientBtn.IsChecked = false;
                flagWifi = false;
                flagClient = false;
                delete_videos.IsEnabled = false;
                deletre_images.IsEnabled = false;




            }
            catch
            {

            }



        }

        /// <summary>
        /// Cable refresh reruns the serial setup; Wi-Fi refresh opens a new SSH session through
        /// OnRefreshWifi.
        /// </summary>
        private void Refresh_connection_Click(object sender, RoutedEventArgs e)
        {
            if (localBtn.IsChecked == true)
            {
                this.OnRefresh();
            }

            if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                this.OnRefreshWifi();
                Mouse.OverrideCursor = Cursors.Arrow;
            }

        }

        /// <summary>
        /// Sends "minidlnad -r" to rebuild the media index on the device, waits 50 ms, then reloads
        /// the list; errors from the first command are ignored so the list is still reloaded.
        /// </summary>
        private void RefreshBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;

            }));


            //get file list from medai folder
            try
            {
                SSH.SendToMcuSsh("minidlnad -r",sshClient); //update media file list
                Thread.Sleep(50);
            }
            catch
            {

            }

            UPnPParser();//parse it


            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Mouse.OverrideCursor = Cursors.Arrow;

            }));
        }

        /// <summary>
        /// Sends the disconnect command on the active link and disables the controls and the timer,
        /// while the local session and serial objects stay open.
        /// </summary>
        private void User_control_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    SSH.SendToMcuSsh(EvdebexCmd.SSH_Disconnect, sshClient);
                    DispacherTimer(false);
                    DisableEnableUIElements(false);
                    powerBtn.IsEnabled = false;
                    StandByBtn.IsEnabled = false;
                }
                if(localBtn.IsChecked == true)
                {
                    SendReceive.SendAndReceive(communication,receive, EvdebexCmd.disconnect, out result);

                    DisableEnableUIElements(false);
                    DispacherTimer(false);
                    powerBtn.IsEnabled = false;
                    StandByBtn.IsEnabled = false;
                }
            }
            catch
            {
            }
            
        }

        /// <summary>
        /// In cable mode the selected name is rebuilt into a local path: names containing VID get
        /// .avi and all others .jpeg. In Wi-Fi mode the device link at the same index is opened, so
        /// Windows Media Player streams it. With no selection, reading SelectedItems[0] throws and
        /// is ignored.
        /// </summary>
        private void Play_media_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (localBtn.IsChecked == true)
                {
                    int index = ContentBrowser.SelectedIndex;
                    String file = ContentBrowser.SelectedItems[0].ToString();

                    if (file.Contains("VID"))
                    {
                        String s = fullPathMediaFolder + file + ".avi";
                        Process.Start("wmplayer.exe", s);
                    }
                    else
                    {
                        String s = fullPathMediaFolder + file + ".jpeg";
                        Process.Start("wmplayer.exe", s);
                    }
                }
                if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
                {
                    int index = ContentBrowser.SelectedIndex;

                    if (index != -1)
                    {

                    String URI = (String)url[index];

                    Process.Start("wmplayer.exe", URI);
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        private void Bh_btn_Checked(object sender, RoutedEventArgs e)
        {
            if (localBtn.IsChecked == true)
            {
                // The white-hot and black-hot frames get their checksum added before MainTools
                // sends them.
                _MainTools.PaletteSelected(SDK.CheckSumEvdebex.CheckSum(EvdebexCmd.setBlackHot));
            }

            else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                // Also runs when SetPalleteWifi checks this radio from code, so the device
                // receives the palette it just reported.
                SSH.SendToMcuSsh(EvdebexCmd.SSH_BH, sshClient);
            }
        }

        private void Wh_btn_Checked(object sender, RoutedEventArgs e)
        {
            if (localBtn.IsChecked == true)
            {
                _MainTools.PaletteSelected(SDK.CheckSumEvdebex.CheckSum(EvdebexCmd.setWhiteHot));
            }

            else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                SSH.SendToMcuSsh(EvdebexCmd.SSH_WH, sshClient);
            }
        }



        /// <summary>
        /// Disables and clears the interval fields, then sends the external NUC mode. In cable mode
        /// each frame from SetExternalNuc is sent in order; the Invoke runs inline because Checked
        /// handlers run on the UI thread.
        /// </summary>
        private void ExternalNuc_Checked(object sender, RoutedEventArgs e)
        {
            this.timeIntervalSet.IsEnabled = false;
            this.timeIntervalGet.IsEnabled = false;

            this.TimeIntervalText.IsEnabled = false;
            TimeIntervalText.Text = "";

            if (localBtn.IsChecked == true)
            {
                this.Dispatcher.Invoke(() =>
                {
                    List<byte[]> command = commands.SetExternalNuc();

                    foreach (var i in command)
                    {

                        SendReceive.SendAndReceive(communication, receive, i, out result);

                    }
                });
            }

            else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                SSH.SendToMcuSsh(EvdebexCmd.SSH_NUC_EXT, sshClient);
            }
        }

        /// <summary>
        /// Same steps as the external NUC handler but with the manual frames or the manual SSH
        /// command.
        /// </summary>
        private void ManualFFC_Checked(object sender, RoutedEventArgs e)
        {
            this.timeIntervalSet.IsEnabled = false;
            this.timeIntervalGet.IsEnabled = false;

            this.TimeIntervalText.IsEnabled = false;
            TimeIntervalText.Text = "";
            if (localBtn.IsChecked == true)
            {
                this.Dispatcher.Invoke(() =>
                {
                    List<byte[]> command = commands.SetManualNuc();

                    foreach (var i in command)
                    {
                        SendReceive.SendAndReceive(communication, receive, i, out result);
                    }
                });
            }

            else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                SSH.SendToMcuSsh(EvdebexCmd.SSH_NUC_MANUAL, sshClient);
            }
        }

        /// <summary>
        /// In cable mode the auto-NUC frames are sent directly, with no startUpFlag check. In Wi-Fi
        /// mode the call goes through NucTypeCheck, which does check startUpFlag.
        /// </summary>
        private void AutoFFC_Checked(object sender, RoutedEventArgs e)
        {
            if (localBtn.IsChecked == true) //RS232 communication
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {


                    nucSettingsFlir = new NUCSettingsFlir(this, communication, commands);
                    List<byte[]> k = commands.SetAutoNuc();

                    nucSettingsFlir.GetTime();

                    foreach (var i in k)
                    {
                        SendReceive.SendAndReceive(communication, receive, i, out result);
                    }
                }));
            }

            else if (ipBtn.IsChecked == true||clientBtn.IsChecked==true) //Eternet communication
            {
                NucTypeCheck(sender);
            }

        }

        private void HotSpotBtn_Click(object sender, RoutedEventArgs e)
        {
            SSH.SendToMcuSsh(EvdebexCmd.WIFI_HOTSPOT, sshClient);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SSH.SendToMcuSsh(EvdebexCmd.WIFI_HOTSPOT, sshClient);
        }

        private void FlashBtn_Click(object sender, RoutedEventArgs e)
        {
            Update update = new Update(this);
            update.Show();
        }

        /// <summary>
        /// Shift+O shows the flash button; Modifiers must equal Shift alone, so Ctrl+Shift+O does
        /// nothing.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (e.Key == Key.O)
                {
                    FlashBtn.Visibility = Visibility.Visible;
                }

            }

        }

        #region ----------------------------------------device buttons--------------------------------
        /// <summary>
        /// Static, so every instance shares one reader, and conf holds the configuration read last.
        /// </summary>
        private static JSON.Configurator _configurator = new Configurator();
        public static JSON.Config conf = null;

        /// <summary>
        /// Reads user.json on each click and takes the first device whose HostName equals the
        /// button text; with no match, indexing [0] throws. The device IP is written to path.txt,
        /// the Client flow runs, and this button is highlighted while the others are grayed.
        /// </summary>
        private void Dev1_Click(object sender, RoutedEventArgs e)
        {
            string filename = "user.json";

            conf = _configurator.Read(filename);

            Devices host = conf.Devices.Where(x => x.HostName == dev1.Content.ToString()).ToArray()[0];
            ConnectWifi(host.IP_Address);
            SetConnectionType("Client");

            current_dev.Content = dev1.Content.ToString();

            dev1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            dev2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

        }

        /// <summary>
        /// Same steps as Dev1_Click, using the second button's text.
        /// </summary>
        private void Dev2_Click(object sender, RoutedEventArgs e)
        {
            string filename = "user.json";

            conf = _configurator.Read(filename);

            Devices host = conf.Devices.Where(x => x.HostName == dev2.Content.ToString()).ToArray()[0];
            ConnectWifi(host.IP_Address);
            SetConnectionType("Client");
            current_dev.Content = dev2.Content.ToString();

            dev2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            dev1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        /// <summary>
        /// Same steps as Dev1_Click, using the third button's text.
        /// </summary>
        private void Dev3_Click(object sender, RoutedEventArgs e)
        {

            string filename = "user.json";

            conf = _configurator.Read(filename);

            Devices host = conf.Devices.Where(x => x.HostName == dev3.Content.ToString()).ToArray()[0];
            ConnectWifi(host.IP_Address);
            SetConnectionType("Client");
            current_dev.Content = dev3.Content.ToString();

            dev3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            dev1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        /// <summary>
        /// Same steps as Dev1_Click, using the fourth button's text.
        /// </summary>
        private void Dev4_Click(object sender, RoutedEventArgs e)
        {
            string filename = "user.json";

            conf = _configurator.Read(filename);

            Devices host = conf.Devices.Where(x => x.HostName == dev4.Content.ToString()).ToArray()[0];
            ConnectWifi(host.IP_Address);
            SetConnectionType("Client");
            current_dev.Content = dev4.Content.ToString();
            dev4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            dev1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }

        /// <summary>
        /// Same steps as Dev1_Click, using the fifth button's text.
        /// </summary>
        private void Dev5_Click(object sender, RoutedEventArgs e)
        {

            string filename = "user.json";

            conf = _configurator.Read(filename);

            Devices host = conf.Devices.Where(x => x.HostName == dev5.Content.ToString()).ToArray()[0];
            ConnectWifi(host.IP_Address);
            SetConnectionType("Client");
            current_dev.Content = dev5.Content.ToString();

            dev5.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            dev1.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev2.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
            dev4.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);

            dev3.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightGray);
        }
        #endregion

        /// <summary>
        /// Clears the media list and disables the controls first, then ends whichever link is
        /// checked.
        /// </summary>
        private void Dissconnect_Click(object sender, RoutedEventArgs e)
        {

            ContentBrowser.Items.Clear();
            DisableEnableUIElements(false);
            StandByBtn.IsEnabled = false;

            if (ipBtn.IsChecked == true||clientBtn.IsChecked==true)
            {
                // The disconnect command goes out before the SSH session closes; DissmissWifi then
                // stops the player and clears the Wi-Fi state.
                SSH.SendToMcuSsh(EvdebexCmd.SSH_Disconnect, sshClient);
                sshClient.Disconnect();
               
                DissmissWifi();
            }

            if (localBtn.IsChecked == true)
            {
               
                DissmissUsb();
            }

        }
    }
}
