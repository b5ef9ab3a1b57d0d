/*
 * Main window. It lists the files of the game folder saved as CarpetaJuego in vdream.config and
 * reloads that list when the settings window asks for it. Its buttons open the settings, shortcut
 * and control windows. Once loaded, it shows the missing-audio warning when AVISARSONIDO is TRUE
 * and Windows reports no wave output device, and the BIOS import dialog when bios.bin is missing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;

namespace vdream
{
    public partial class Principal : Window
    {
        // Número de dispositivos de salida de audio (winmm)
        [DllImport("winmm.dll")]
        private static extern uint waveOutGetNumDevs();

        private readonly string rutaConfig = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream.config");

        public Principal()
        {
            InitializeComponent();
            RefrescarJuegosDesdeConfig();
            Loaded += Principal_Loaded;
        }

        /// <summary>
        /// Empties the list, then fills it with the file names of the CarpetaJuego folder, read as
        /// Ajustes reads it. No file, no line or a missing folder leaves the list empty.
        /// </summary>
        public void RefrescarJuegosDesdeConfig()
        {
            ListaJuegos.Items.Clear();
            string carpeta = File.Exists(rutaConfig) ? Ajustes.LeerValorConfig("CarpetaJuego", File.ReadAllLines(rutaConfig)) : null;
            if (string.IsNullOrWhiteSpace(carpeta) || !Directory.Exists(carpeta))
                return;
            foreach (string juego in Directory.GetFiles(carpeta))
                ListaJuegos.Items.Add(Path.GetFileName(juego));
        }

        /// <summary>
        /// The audio warning opens first, so a following Bios dialog closes it.
        /// </summary>
        private void Principal_Loaded(object sender, RoutedEventArgs e)
        {
            string avisar = File.Exists(rutaConfig) ? Ajustes.LeerValorConfig("AVISARSONIDO=", File.ReadAllLines(rutaConfig)) : null;
            if (avisar != null)
                Ajustes.avisarSonido = avisar.Equals("TRUE", StringComparison.OrdinalIgnoreCase);

            if (Ajustes.avisarSonido && waveOutGetNumDevs() == 0)
                new FaltaAudio { Owner = this }.Show();

            if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bios.bin")))
                new Bios { Owner = this }.Show();
        }

        // Show, no ShowDialog: Idioma cierra Ajustes junto con esta ventana
        private void Ajustes_Click(object sender, RoutedEventArgs e)
        {
            new Ajustes(this) { Owner = this }.Show();
        }

        private void Atajos_Click(object sender, RoutedEventArgs e)
        {
            new Atajos { Owner = this }.ShowDialog();
        }

        private void Controles_Click(object sender, RoutedEventArgs e)
        {
            new Controles { Owner = this }.ShowDialog();
        }
    }
}
