/*
 * Backs the settings window. The side buttons show one of four panels: emulation, graphics, sound
 * or paths. Each control writes its setting to one of two KEY=value text files in the program
 * folder as soon as it changes: speed, video filter and intro skipping go to vdream_core.config,
 * while the game folder, BIOS path and sound warning go to vdream.config. The constructor fills in
 * the paths section, and the Loaded handler reads the other settings into the controls, which can
 * fire their change handlers and rewrite those same lines. The chosen BIOS is also copied to
 * bios.bin beside the program, and game-folder changes ask the main window to reload its game
 * list.
 */
using System;
using System.Windows;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace vdream
{
    public partial class Ajustes : Window
    {
        /// <summary>
        /// Static, so its value is shared with the rest of the program and outlives this window. It
        /// stays false until the Loaded handler finds an AVISARSONIDO line or the checkbox is
        /// toggled.
        /// </summary>
        public static bool avisarSonido = false;
        /// <summary>
        /// Holds the speed as a factor where 1.0 means 100%, and 0 means the file has not been read
        /// yet. Because it is static, a later window reuses the stored value instead of reading the
        /// file again.
        /// </summary>
        public static float velocidadEmulacion = 0; // a rellenar en la propiedad VelocidadPorcentaje al hacer get o set

        /// <summary>
        /// Bound two-way to SliderVelocidad through DataContext, so reads supply the slider's
        /// position and each slider move calls the setter.
        /// </summary>
        public int VelocidadPorcentaje
        {
            get
            {
                // Reads the file only on the first get; after that the stored factor is returned
                // directly.
                if (velocidadEmulacion == 0)
                {
                    if (File.Exists(rutaConfigCore))
                    {
                        // Takes the first line that starts with EMUSPEED=, ignoring leading spaces
                        // and letter case.
                        string velLinea = File.ReadAllLines(rutaConfigCore)
                                            .FirstOrDefault(l => l.TrimStart().StartsWith("EMUSPEED=", StringComparison.OrdinalIgnoreCase));
                        if (velLinea != null)
                        {
                            string[] partes = velLinea.Split('=', 2);
                            string valor = partes.Length == 2 ? partes[1].Trim().Trim('"') : null;
                            // Only whole numbers from 50 to 200 are accepted: EMUSPEED=150 gives
                            // 1.5, while "300", "abc", an empty value, a missing line or a missing
                            // file all fall back to 1.0.
                            if (!string.IsNullOrWhiteSpace(valor) && int.TryParse(valor, out int val) && val >= 50 && val <= 200)
                                velocidadEmulacion = val / 100f;
                            else
                                velocidadEmulacion = 1f;
                        }
                        else
                            velocidadEmulacion = 1f;
                    }
                    else
                        velocidadEmulacion = 1f;
                }
                // Turns the factor back into a percentage for the slider, e.g. 1.5 becomes 150.
                return (int)(velocidadEmulacion * 100);
            }
            set
            {
                // The slider snaps to steps of 5 between 50 and 200, so a value of 75 stores 0.75.
                velocidadEmulacion = value / 100f;
                if (TextoExplicacionVelocidad != null)
                {
                    // Only at exactly 100 does the VelocidadPred resource fill the {1} slot. If
                    // the VelocidadActual resource is missing, the built-in format turns 150 into
                    // "Velocidad actual: 150%".
                    string mensaje = value == 100 ? Application.Current.Resources["VelocidadPred"] as string ?? "" : "";
                    string velocidad = Application.Current.Resources["VelocidadActual"] as string ?? "Velocidad actual: {0}%{1}";
                    TextoExplicacionVelocidad.Text = string.Format(velocidad, value, mensaje);
                }

                // Every slider step rewrites the whole core file, replacing the first EMUSPEED
                // line or appending one at the end.
                List<string> lineas = File.Exists(rutaConfigCore)
                        ? File.ReadAllLines(rutaConfigCore).ToList()
                        : new List<string>();
                int index = lineas.FindIndex(l => l.TrimStart().StartsWith("EMUSPEED=", StringComparison.OrdinalIgnoreCase));
                string nuevaLinea = $"EMUSPEED={value}";
                if (index >= 0)
                    lineas[index] = nuevaLinea;
                else
                    lineas.Add(nuevaLinea);
                File.WriteAllLines(rutaConfigCore, lineas);
            }
        }

        /// <summary>
        /// Full path of vdream.config in the program folder. It holds the game folder, the BIOS
        /// path and the sound warning.
        /// </summary>
        private readonly string rutaConfig;
        /// <summary>
        /// Full path of vdream_core.config in the program folder. It holds EMUSPEED, VIDEO and
        /// SKIPINTRO.
        /// </summary>
        private readonly string rutaConfigCore;
        /// <summary>
        /// The main window, asked to reload its game list whenever the game folder is set or
        /// removed.
        /// </summary>
        private readonly Principal principal;

        /// <summary>
        /// Builds the window for the given main window. The config paths must be set before
        /// DataContext, whose binding reads VelocidadPorcentaje, and before CargarConfigRutas runs.
        /// </summary>
        public Ajustes(Principal principalRef)
        {
            InitializeComponent();
            this.Loaded += Ajustes_Loaded;

            // Ajustar la posición del thumb del slider
            Dispatcher.BeginInvoke((Action)(() =>
            {
                // BeginInvoke queues this on the window's dispatcher, so it runs only after the
                // constructor has returned.
                SliderVelocidad.Value = SliderVelocidad.Value;
            }));
            
            principal = principalRef;
            rutaConfig = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "vdream.config");
            rutaConfigCore = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "vdream_core.config");
            this.DataContext = this; // Para enlazar la propiedad VelocidadPorcentaje
            CargarConfigRutas();
            // The emulation panel is the one visible at startup, so its button starts highlighted.
            ResaltarSeccion("Emulacion");
        }

        /// <summary>
        /// Returns the trimmed value after the first '=' of the first line that starts with the
        /// key, or null if there is no such line or it has no '='. The key is matched as a prefix,
        /// ignoring case and leading spaces.
        /// </summary>
        internal static string LeerValorConfig(string clave, string[] lineas)
        {
            string linea = lineas.FirstOrDefault(l => l.TrimStart().StartsWith(clave, StringComparison.OrdinalIgnoreCase));
            if (linea == null)
                return null;
            var partes = linea.Split('=', 2);
            if (partes.Length < 2)
                return null;
            // Surrounding quotes are removed, so the line CarpetaJuego = "Juegos" yields Juegos.
            return partes[1].Trim().Trim('"');
        }

        /// <summary>
        /// Writes key=value into vdream.config, replacing the first line that starts with the key
        /// or appending a new one. The file is created if it does not exist.
        /// </summary>
        private void GuardarConfig(string clave, string valor)
        {
            List<string> lineas = File.Exists(rutaConfig) ? File.ReadAllLines(rutaConfig).ToList() : new List<string>();
            int index = lineas.FindIndex(l => l.TrimStart().StartsWith(clave, StringComparison.OrdinalIgnoreCase));
            string nuevaLinea = clave + "=" + valor;
            if (index >= 0)
                lineas[index] = nuevaLinea;
            else
                lineas.Add(nuevaLinea);
            File.WriteAllLines(rutaConfig, lineas);
        }

        /// <summary>
        /// Removes every line starting with the key from vdream.config. It does nothing if the file
        /// does not exist.
        /// </summary>
        private void EliminarConfig(string clave)
        {
            if (!File.Exists(rutaConfig))
                return;
            var lineas = File.ReadAllLines(rutaConfig).ToList();
            lineas.RemoveAll(l => l.TrimStart().StartsWith(clave, StringComparison.OrdinalIgnoreCase));
            File.WriteAllLines(rutaConfig, lineas);
        }

        /// <summary>
        /// Starts both path rows in the empty state, with red text and only the Seleccionar button
        /// visible. It switches a row to green text with Cambiar and Quitar only when the saved
        /// path still exists on disk.
        /// </summary>
        private void CargarConfigRutas()
        {
            TextoCarpetaRoms.Text = Application.Current.Resources["NoHayCarpeta"] as string;
            TextoCarpetaRoms.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFF9999"));
            BtnSeleccionarCarpeta.Visibility = Visibility.Visible;
            BtnCambiarCarpeta.Visibility = Visibility.Collapsed;
            BtnQuitarCarpeta.Visibility = Visibility.Collapsed;

            TextoBios.Text = Application.Current.Resources["NoHayBios"] as string;
            TextoBios.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFF9999"));
            BtnSeleccionarBios.Visibility = Visibility.Visible;
            BtnCambiarBios.Visibility = Visibility.Collapsed;
            BtnQuitarBios.Visibility = Visibility.Collapsed;

            // With no config file the rows keep the empty state; a saved path that no longer
            // exists likewise leaves its row empty but stays in the file.
            if (!File.Exists(rutaConfig))
                return;
            string[] lineas = File.ReadAllLines(rutaConfig);

            string carpetaJuego = LeerValorConfig("CarpetaJuego", lineas);
            if (!string.IsNullOrWhiteSpace(carpetaJuego) && Directory.Exists(carpetaJuego))
            {
                TextoCarpetaRoms.Text = carpetaJuego;
                TextoCarpetaRoms.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF99FF99"));
                BtnSeleccionarCarpeta.Visibility = Visibility.Collapsed;
                BtnCambiarCarpeta.Visibility = Visibility.Visible;
                BtnQuitarCarpeta.Visibility = Visibility.Visible;
            }

            string biosPath = LeerValorConfig("Bios", lineas);
            if (!string.IsNullOrWhiteSpace(biosPath) && File.Exists(biosPath))
            {
                TextoBios.Text = biosPath;
                TextoBios.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF99FF99"));
                BtnSeleccionarBios.Visibility = Visibility.Collapsed;
                BtnCambiarBios.Visibility = Visibility.Visible;
                BtnQuitarBios.Visibility = Visibility.Visible;
                // bios.bin beside the program is the copy the BIOS selection writes.
                string destinoBios = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bios.bin");
                try
                {
                    // Copies only when bios.bin is absent, so an existing copy is never replaced
                    // here. Copy errors are ignored and the row still shows the path.
                    if (!File.Exists(destinoBios))
                        File.Copy(biosPath, destinoBios, true);
                }
                catch { }
            }
        }

        // Botones laterales
        private void Emulacion_Click(object sender, RoutedEventArgs e)
        {
            // Each side button shows its own panel, collapses the other three and moves the
            // highlight to itself.
            EmulacionPanel.Visibility = Visibility.Visible;
            GraficosPanel.Visibility = Visibility.Collapsed;
            SonidoPanel.Visibility = Visibility.Collapsed;
            RutasPanel.Visibility = Visibility.Collapsed;
            ResaltarSeccion("Emulacion");
        }

        private void Graficos_Click(object sender, RoutedEventArgs e)
        {
            EmulacionPanel.Visibility = Visibility.Collapsed;
            GraficosPanel.Visibility = Visibility.Visible;
            SonidoPanel.Visibility = Visibility.Collapsed;
            RutasPanel.Visibility = Visibility.Collapsed;
            ResaltarSeccion("Graficos");
        }

        private void Sonido_Click(object sender, RoutedEventArgs e)
        {
            EmulacionPanel.Visibility = Visibility.Collapsed;
            GraficosPanel.Visibility = Visibility.Collapsed;
            SonidoPanel.Visibility = Visibility.Visible;
            RutasPanel.Visibility = Visibility.Collapsed;
            ResaltarSeccion("Sonido");
        }

        private void Rutas_Click(object sender, RoutedEventArgs e)
        {
            EmulacionPanel.Visibility = Visibility.Collapsed;
            GraficosPanel.Visibility = Visibility.Collapsed;
            SonidoPanel.Visibility = Visibility.Collapsed;
            RutasPanel.Visibility = Visibility.Visible;
            ResaltarSeccion("Rutas");
        }
        /// <summary>
        /// Gives all four section buttons the normal style, then gives the named one the active
        /// style. An unknown name leaves all of them normal.
        /// </summary>
        private void ResaltarSeccion(string nombre)
        {
            var normalStyle = TryFindResource("SideButtonStyle") as Style;
            // TryFindResource returns null for a missing key, so a missing active style falls back
            // to the normal one.
            var activeStyle = TryFindResource("ActiveSideButtonStyle") as Style ?? normalStyle;
            BtnEmulacion.Style = normalStyle;
            BtnGraficos.Style = normalStyle;
            BtnSonido.Style = normalStyle;
            BtnRutas.Style = normalStyle;

            switch (nombre)
            {
                case "Emulacion": BtnEmulacion.Style = activeStyle; break;
                case "Graficos": BtnGraficos.Style = activeStyle; break;
                case "Sonido": BtnSonido.Style = activeStyle; break;
                case "Rutas": BtnRutas.Style = activeStyle; break;
            }
        }

        private void SeleccionarCarpeta_Click(object sender, RoutedEventArgs e)
        {
            // The file dialog stands in for a folder picker. With existence and name checks turned
            // off and a placeholder file name, the user opens the wanted folder and accepts, and
            // only the folder part of the returned name is used.
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                CheckFileExists = false,
                ValidateNames = false,
                FileName = Application.Current.Resources["MensajeSeleccionarCarpeta"] as string,
                Title = Application.Current.Resources["TituloSeleccionarCarpetaTitulo"] as string
            };
            if (dialog.ShowDialog() == true)
            {
                string carpeta = Path.GetDirectoryName(dialog.FileName);
                if (!string.IsNullOrWhiteSpace(carpeta))
                {
                    // The path is saved in quotes; LeerValorConfig strips them again when reading.
                    GuardarConfig("CarpetaJuego", "\"" + carpeta + "\"");
                    TextoCarpetaRoms.Text = carpeta;
                    TextoCarpetaRoms.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF99FF99"));
                    BtnSeleccionarCarpeta.Visibility = Visibility.Collapsed;
                    BtnCambiarCarpeta.Visibility = Visibility.Visible;
                    BtnQuitarCarpeta.Visibility = Visibility.Visible;
                    // Runs after the config is written, so the main window reloads its list from
                    // the new folder.
                    principal.RefrescarJuegosDesdeConfig();
                }
            }
        }

        /// <summary>
        /// Changing goes through the same dialog and saving path as the first selection.
        /// </summary>
        private void CambiarCarpeta_Click(object sender, RoutedEventArgs e)
        {
            SeleccionarCarpeta_Click(sender, e);
        }

        /// <summary>
        /// Resets the row to the empty state, drops every CarpetaJuego line, and then lets the main
        /// window reload its list without a folder.
        /// </summary>
        private void QuitarCarpeta_Click(object sender, RoutedEventArgs e)
        {
            TextoCarpetaRoms.Text = Application.Current.Resources["NoHayCarpeta"] as string;
            TextoCarpetaRoms.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFF9999"));
            BtnSeleccionarCarpeta.Visibility = Visibility.Visible;
            BtnCambiarCarpeta.Visibility = Visibility.Collapsed;
            BtnQuitarCarpeta.Visibility = Visibility.Collapsed;
            EliminarConfig("CarpetaJuego");
            principal.RefrescarJuegosDesdeConfig();
        }

        /// <summary>
        /// Lets the user pick a .bin file and, if it passes VDream.AnalizarBios, copies it to
        /// bios.bin beside the program and records its original path.
        /// </summary>
        private void SeleccionarBios_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "BIOS V.Smile (*.bin)|*.bin",
                Title = Application.Current.Resources["TituloSeleccionBios"] as string
            };
            if (dialog.ShowDialog() == true)
            {
                string source = dialog.FileName;
                // When the check returns false, nothing is copied or saved and the row stays
                // unchanged.
                if (!VDream.AnalizarBios(source))
                    return;

                string destination = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bios.bin");
                try
                {
                    // Overwrites any earlier bios.bin.
                    File.Copy(source, destination, true);
                    // The path is saved only after the copy succeeds. Since saving is inside the
                    // try, a failure there also leads to the error message.
                    GuardarConfig("Bios", "\"" + source + "\"");
                    TextoBios.Text = source;
                    TextoBios.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF99FF99"));
                    BtnSeleccionarBios.Visibility = Visibility.Collapsed;
                    BtnCambiarBios.Visibility = Visibility.Visible;
                    BtnQuitarBios.Visibility = Visibility.Visible;
                    MessageBox.Show(Application.Current.Resources["MensajeBiosImportada"] as string, Application.Current.Resources["TituloBiosImportada"] as string, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch
                {
                    // Any exception from the copy, the save or the row update shows the failure
                    // message and leaves the config unchanged if the copy itself failed.
                    MessageBox.Show(Application.Current.Resources["MensajeBiosNoImportada"] as string, Application.Current.Resources["TituloBiosNoImportada"] as string, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void CambiarBios_Click(object sender, RoutedEventArgs e)
        {
            SeleccionarBios_Click(sender, e);
        }

        private void Idioma_Click(object sender, RoutedEventArgs e)
        {
            // Opens the language window as a modal child of this one.
            var win = new Idioma { Owner = this };
            win.ShowDialog();
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Resets the BIOS row, removes every Bios line from the config and deletes the bios.bin
        /// copy. Delete errors are ignored.
        /// </summary>
        private void QuitarBios_Click(object sender, RoutedEventArgs e)
        {
            TextoBios.Text = Application.Current.Resources["NoHayBios"] as string;
            TextoBios.Foreground = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFFF9999"));
            BtnSeleccionarBios.Visibility = Visibility.Visible;
            BtnCambiarBios.Visibility = Visibility.Collapsed;
            BtnQuitarBios.Visibility = Visibility.Collapsed;
            EliminarConfig("Bios");
            string destinationBios = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "bios.bin");
            try { if (File.Exists(destinationBios)) File.Delete(destinationBios); } catch { }
        }

        /// <summary>
        /// Reads the video filter and intro setting from the core file and the sound warning from
        /// the main file, then sets the controls and their explanation texts.
        /// </summary>
        private void Ajustes_Loaded(object sender, RoutedEventArgs e)
        {
            // Defaults used when the core file or its lines are missing: nearest filtering, with
            // the intro skipped.
            string modoVideo = "SCREENFILTER_NEAREST";
            bool skipIntro = true;
            if (System.IO.File.Exists(rutaConfigCore))
            {
                var cl = System.IO.File.ReadAllLines(rutaConfigCore);
                var lVideo = cl.FirstOrDefault(l => l.TrimStart().StartsWith("VIDEO=", System.StringComparison.OrdinalIgnoreCase));
                // Skips the 6 characters of "VIDEO=", so VIDEO=SCREENFILTER_LINEAR yields
                // SCREENFILTER_LINEAR.
                if (lVideo != null) modoVideo = lVideo.TrimStart().Substring(6).Trim();
                var lIntro = cl.FirstOrDefault(l => l.TrimStart().StartsWith("SKIPINTRO=", System.StringComparison.OrdinalIgnoreCase));
                // Skips the 10 characters of "SKIPINTRO="; only TRUE in any letter case counts as
                // skipping, and any other value turns it off.
                if (lIntro != null) skipIntro = lIntro.TrimStart().Substring(10).Trim().Equals("TRUE", System.StringComparison.OrdinalIgnoreCase);
            }
            // Combo modo vídeo
            foreach (System.Windows.Controls.ComboBoxItem item in ComboModoVideo.Items)
            {
                string tag = item.Tag?.ToString() ?? "";
                // Setting SelectedItem raises SelectionChanged, which writes the VIDEO line back.
                // A value matching no Tag leaves the combo empty.
                if (tag == modoVideo) { ComboModoVideo.SelectedItem = item; break; }
            }
            // Any mode other than the linear one is described as nearest.
            if (TextoExplicacionVideo != null)
                TextoExplicacionVideo.Text = modoVideo == "SCREENFILTER_LINEAR" ? Application.Current.Resources["DescSuavizadoLinear"] as string : Application.Current.Resources["DescSuavizadoNearest"] as string;
            // SkipIntro
            CheckBoxIntro.IsChecked = skipIntro;
            if (TextoExplicacionIntro != null)
                TextoExplicacionIntro.Text = skipIntro ? Application.Current.Resources["DescOmitirIntro"] as string : Application.Current.Resources["DescNoOmitirIntro"] as string;
            // Avisar sonido
            if (System.IO.File.Exists(rutaConfig))
            {
                // Skips the 13 characters of "AVISARSONIDO=". If the file or line is missing, the
                // static flag keeps its current value.
                string avisarSonidoLinea = System.IO.File.ReadAllLines(rutaConfig)
                                   .FirstOrDefault(l => l.TrimStart().StartsWith("AVISARSONIDO=", StringComparison.OrdinalIgnoreCase));
                if (avisarSonidoLinea != null) avisarSonido = avisarSonidoLinea.TrimStart().Substring(13).Trim().Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            }
            // Setting the box to true raises the Checked handler, which writes the line back into
            // vdream.config.
            CheckBoxAvisarSonido.IsChecked = avisarSonido;
            if (TextoExplicacionSonido != null)
                TextoExplicacionSonido.Text = avisarSonido ? Application.Current.Resources["DescAvisarSonido"] as string : Application.Current.Resources["DescNoAvisarSonido"] as string;
        }
        
        /// <summary>
        /// Saves the chosen item's Tag as the VIDEO line of the core file and updates the
        /// explanation. A null selection changes nothing.
        /// </summary>
        private void ComboModoVideo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = ComboModoVideo.SelectedItem as System.Windows.Controls.ComboBoxItem;
            if (item != null)
            {
                // An item without a Tag is treated as nearest.
                string modo = item.Tag?.ToString() ?? "SCREENFILTER_NEAREST";
                if (TextoExplicacionVideo != null)
                    TextoExplicacionVideo.Text = modo == "SCREENFILTER_LINEAR" ? Application.Current.Resources["DescSuavizadoLinear"] as string : Application.Current.Resources["DescSuavizadoNearest"] as string;
                // Replaces the first VIDEO line or appends one, then rewrites the whole core file.
                var lineas = System.IO.File.Exists(rutaConfigCore) ? System.IO.File.ReadAllLines(rutaConfigCore).ToList() : new System.Collections.Generic.List<string>();
                int idx = lineas.FindIndex(l => l.TrimStart().StartsWith("VIDEO=", System.StringComparison.OrdinalIgnoreCase));
                string lineaNueva = "VIDEO=" + modo;
                if (idx >= 0) lineas[idx] = lineaNueva; else lineas.Add(lineaNueva);
                System.IO.File.WriteAllLines(rutaConfigCore, lineas);
            }
        }

        /// <summary>
        /// Sets SKIPINTRO=TRUE in the core file, replacing the first such line or appending one.
        /// </summary>
        private void CheckBoxIntro_Checked(object sender, RoutedEventArgs e)
        {
            if (TextoExplicacionIntro != null)
                TextoExplicacionIntro.Text = Application.Current.Resources["DescOmitirIntro"] as string;
            var lineas = System.IO.File.Exists(rutaConfigCore) ? System.IO.File.ReadAllLines(rutaConfigCore).ToList() : new System.Collections.Generic.List<string>();
            int idx = lineas.FindIndex(l => l.TrimStart().StartsWith("SKIPINTRO=", System.StringComparison.OrdinalIgnoreCase));
            string lineaNueva = "SKIPINTRO=TRUE";
            if (idx >= 0) lineas[idx] = lineaNueva; else lineas.Add(lineaNueva);
            System.IO.File.WriteAllLines(rutaConfigCore, lineas);
        }
        /// <summary>
        /// Sets SKIPINTRO=FALSE in the core file.
        /// </summary>
        private void CheckBoxIntro_Unchecked(object sender, RoutedEventArgs e)
        {
            if (TextoExplicacionIntro != null)
                TextoExplicacionIntro.Text = Application.Current.Resources["DescNoOmitirIntro"] as string;
            var lineasCore = System.IO.File.Exists(rutaConfigCore) ? System.IO.File.ReadAllLines(rutaConfigCore).ToList() : new System.Collections.Generic.List<string>();
            int idxCore = lineasCore.FindIndex(l => l.TrimStart().StartsWith("SKIPINTRO=", System.StringComparison.OrdinalIgnoreCase));
            string lineaNuevaCore = "SKIPINTRO=FALSE";
            if (idxCore >= 0) lineasCore[idxCore] = lineaNuevaCore; else lineasCore.Add(lineaNuevaCore);
            System.IO.File.WriteAllLines(rutaConfigCore, lineasCore);
        }

        /// <summary>
        /// Sets the shared flag and stores AVISARSONIDO=TRUE in vdream.config, not in the core
        /// file.
        /// </summary>
        private void CheckBoxAvisarSonido_Checked(object sender, RoutedEventArgs e)
        {
            avisarSonido = true;
            TextoExplicacionSonido.Text = Application.Current.Resources["DescAvisarSonido"] as string;
            var lineas = System.IO.File.Exists(rutaConfig) ? System.IO.File.ReadAllLines(rutaConfig).ToList() : new System.Collections.Generic.List<string>();
            int idx = lineas.FindIndex(l => l.TrimStart().StartsWith("AVISARSONIDO=", System.StringComparison.OrdinalIgnoreCase));
            if (idx >= 0) lineas[idx] = "AVISARSONIDO=TRUE"; else lineas.Add("AVISARSONIDO=TRUE");
            System.IO.File.WriteAllLines(rutaConfig, lineas);
        }
        /// <summary>
        /// Clears the shared flag and stores AVISARSONIDO=FALSE in vdream.config, replacing the
        /// first such line or appending one.
        /// </summary>
        private void CheckBoxAvisarSonido_Unchecked(object sender, RoutedEventArgs e)
        {
            avisarSonido = false;
            TextoExplicacionSonido.Text = Application.Current.Resources["DescNoAvisarSonido"] as string;
            var lineas = System.IO.File.Exists(rutaConfig) ? System.IO.File.ReadAllLines(rutaConfig).ToList() : new System.Collections.Generic.List<string>();
            int idx = lineas.FindIndex(l => l.TrimStart().StartsWith("AVISARSONIDO=", System.StringComparison.OrdinalIgnoreCase));
            if (idx >= 0) lineas[idx] = "AVISARSONIDO=FALSE"; else lineas.Add("AVISARSONIDO=FALSE");
            System.IO.File.WriteAllLines(rutaConfig, lineas);
        }
    }
}
