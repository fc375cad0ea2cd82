/*
 * Window that lets the user pick a connection mode and opens the matching window, passing on the
 * shared MainWindow. The Wi-Fi and local-client choices first call DissmissUsb on the main window;
 * the USB choice does not. Each branch closes this window after opening the next one.
 */
using System.Windows;
using System;
using System.Windows.Controls;



namespace BidentifieR100
{
    public partial class SelectConnectingType : Window
    {
        private MainWindow _mainWindow;
        public SelectConnectingType(MainWindow mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
        }

        /// <summary>
        /// The three checks are separate ifs, not else-if, so every checked option opens its
        /// window; IsChecked is bool?, so comparing with true treats null as unchecked.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {            
            if (wifi_select.IsChecked == true)
            {
                _mainWindow.DissmissUsb();
                new WiFIConnecting(this._mainWindow).Show();
                this.Close();
            }


            if (usb_select.IsChecked == true)
            {
                new UsbConnecting(this._mainWindow).Show();
                this.Close();
            }

            if (client_select.IsChecked == true)
            {

                _mainWindow.DissmissUsb();

                // Button_Click already runs on the UI thread, so Invoke runs this delegate at
                // once, before Close below.
                App.Current.Dispatcher.Invoke(new Action
                    (
                    () =>
                {
                    new BidentifierLocalDevice(this._mainWindow).Show();//调用客户端窗体
                })
                    );
                this.Close();
            }
        }
    }
}
