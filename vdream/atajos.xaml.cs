/*
 * Shortcut help dialog whose only code closes the window when OK is clicked.
 */
using System.Windows;

namespace vdream
{
    public partial class Atajos : Window
    {
        public Atajos()
        {
            InitializeComponent();
        }

        private void Vale_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
