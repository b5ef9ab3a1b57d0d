/*
 * Language picker that writes the chosen tag to vdream.config and restarts the interface. It opens
 * a new Arranque, which rereads the file, then closes the settings, main and picker windows.
 * Choosing AUTO removes LANG, so startup detects the system language and writes that tag back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace vdream
{
    public partial class Idioma : Window
    {
        private readonly string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream.config");


        public Idioma()
        {
            InitializeComponent();
        }


        private void Aceptar_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected or an empty tag, nothing happens and the window stays open.
            if (ComboIdioma.SelectedItem is ComboBoxItem item &&
                item.Tag?.ToString() is string langTag &&
                !string.IsNullOrEmpty(langTag))
            {
                ActualizarIdiomaConfig(langTag);
                ReiniciarAplicacion();
            }
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void ActualizarIdiomaConfig(string langTag)
        {
            if (!File.Exists(configPath))
            {
                // For AUTO with no file, nothing is written, and Arranque later creates the file.
                if (langTag != "AUTO")
                    File.WriteAllText(configPath, "LANG=" + langTag);
                return;
            }

            var lines = File.ReadAllLines(configPath).ToList();

            // Eliminar cualquier línea existente de idioma
            lines.RemoveAll(line => line.StartsWith("LANG=", StringComparison.OrdinalIgnoreCase));

            // Solo escribir si el idioma no es AUTO
            if (langTag != "AUTO")
                lines.Add("LANG=" + langTag);

            // Every line starting exactly with LANG= was removed, not just the first. Unlike the
            // startup read, lines with leading spaces are not matched.
            File.WriteAllLines(configPath, lines);
        }

        private void ReiniciarAplicacion()
        {
            // The new startup window is shown before the others close, so an open window remains
            // throughout.
            var nuevaVentana = new Arranque();
            nuevaVentana.Show();

            // The snapshot list is needed because closing windows changes
            // Application.Current.Windows while it is being walked.
            var ventanas = Application.Current.Windows.OfType<Window>().ToList();
            foreach (var ventana in ventanas)
            {
                if ((ventana is Ajustes || ventana is Principal || ventana is Idioma) &&
                    ventana != nuevaVentana)
                {
                    ventana.Close();
                }
            }
        }
    }
}
