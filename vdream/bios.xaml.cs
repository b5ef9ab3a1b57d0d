/*
 * Imports the console system image. The constructor closes an open missing-audio warning. The
 * import handler lets the user pick a .bin file and passes it to VDream.AnalizarBios. Only when
 * that returns true does it copy the file next to the executable as bios.bin and record the picked
 * path under Bios in vdream.config. Message texts come from the language resources.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace vdream
{
    public partial class Bios : Window
    {
        public Bios()
        {
            InitializeComponent();
            // Only the first FaltaAudio window found is closed.
            var avisoSonido = Application.Current.Windows.OfType<FaltaAudio>().FirstOrDefault();
            if (avisoSonido != null)
                avisoSonido.Close();
        }


        private void ImportarBios_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = "BIOS V.Smile (*.bin)|*.bin",
                Title = Application.Current.Resources["TituloSeleccionBios"] as string
            };

            if (openFileDialog.ShowDialog() == true)
            {
                // A false result ends the handler with no message.
                if (VDream.AnalizarBios(openFileDialog.FileName))
                {
                    try
                    {
                        string bios = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bios.bin");
                        // Overwrite is on, so an existing bios.bin is replaced.
                        File.Copy(openFileDialog.FileName, bios, true);

                        // Config
                        string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream.config");
                        List<string> lines = File.Exists(configPath)
                            ? File.ReadAllLines(configPath).ToList()
                            : new List<string>();

                        // The prefix test is on "Bios" without '=', after leading spaces, in any
                        // case, and only the first match is replaced.
                        int index = lines.FindIndex(l => l.TrimStart().StartsWith("Bios", StringComparison.OrdinalIgnoreCase));
                        // The stored path is the picked source file wrapped in double quotes, not
                        // the bios.bin copy.
                        string newLine = $"Bios=\"{openFileDialog.FileName}\"";

                        if (index >= 0)
                            lines[index] = newLine;
                        else
                            lines.Add(newLine);

                        File.WriteAllLines(configPath, lines);

                        MessageBox.Show(
                            Application.Current.Resources["MensajeBiosImportada"] as string,
                            Application.Current.Resources["TituloBiosImportada"] as string,
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        Close();
                    }
                    catch (Exception)
                    {
                        // A failure in the copy or the config write shows this error and leaves
                        // the window open. If the copy already succeeded, bios.bin stays replaced.
                        MessageBox.Show(
                            Application.Current.Resources["MensajeBiosNoImportada"] as string,
                            Application.Current.Resources["TituloBiosNoImportada"] as string,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);

                    }

                }

            }

        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
