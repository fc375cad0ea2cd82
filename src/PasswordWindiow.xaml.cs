/*
 * Password dialog whose code only builds its XAML-defined controls.
 */
using System.Windows;

namespace BidentifieR100
{
    public partial class PasswordWindiow : Window
    {
        public PasswordWindiow()
        {
            InitializeComponent();
        }
    }
}
