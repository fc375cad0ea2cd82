using System;
using System.Windows;


namespace BidentifieR100
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>

    public partial class AboutBox : Window
    {
        public AboutBox()
        {
            InitializeComponent();

            this.ProductName.Content = "Camera Interface GUI Thermal Sight Control";

            // Set information in the dialog box
            this.Version.Content = string.Format("Version 1.7.0");
            this.Copyright.Content = "© 2019 EVDEBEX ALL RIGHTS RESERVED";
            this.Company_Name.Content = "EVDEBEX ";
            this.Description.Text = "Graphic user interface for controlling the main functions of Evdebex thermal Camera";
        }
        /// <summary>
        /// This is the dialog's only action: it closes the window and sends no result back.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
