/*
 * Missing-audio warning dialog. OK closes it, and the info button asks the shell to open the
 * documentation address, showing a localized warning if that launch throws.
 */
using System.Diagnostics;
using System.Windows;

namespace vdream
{
    public partial class FaltaAudio : Window
    {
        public FaltaAudio()
        {
            InitializeComponent();
        }

        private void Vale_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MasInfo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With UseShellExecute set, the system's default handler opens the address instead
                // of Process.Start trying to run it as a program.
                var psi = new ProcessStartInfo
                {
                    FileName = "https://resources.example/vdream_docu.pdf",
                    UseShellExecute = true
                };
                Process.Start(psi);
            }
            catch
            {
                MessageBox.Show(
                    Application.Current.Resources["MensajeSinNavegador"] as string,
                    Application.Current.Resources["TituloSinNavegador"] as string,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

            }

        }
    }
}
