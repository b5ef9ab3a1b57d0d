/*
 * Controls help dialog, and its code only closes the window from the OK button.
 */
using System.Windows;

namespace vdream
{
    public partial class Controles : Window
    {
        public Controles()
        {
            InitializeComponent();
        }

        private void ValeControles_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
