/*
 * Prepares the startup window. The constructor picks and loads the interface language, rewrites
 * both settings files into a known shape and makes sure the saves and covers folders exist.
 * IdiomaArranque reads LANG from vdream.config, falls back to the system language, and swaps the
 * application's merged resource dictionaries, so later lookups of text resources use the chosen
 * language file. InicializarConfigCore and InicializarConfig parse key=value lines, keep the first
 * occurrence of each key, patch values from a default table and rewrite the file in that table's
 * keys. AbrirPrincipal shows the main window and closes this one.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace vdream
{
    public partial class Arranque : Window
    {
        /// <summary>
        /// The path is built from the application base directory, like Bios, so it does not
        /// depend on the process's current directory.
        /// </summary>
        private void IdiomaArranque()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream.config");
            // Stays EN until a valid tag or the detected system language replaces it.
            string langTag = "EN";

            // --- Leer configuración actual ---
            if (File.Exists(configPath))
            {
                try
                {
                    var lines = File.ReadAllLines(configPath).ToList();
                    // Only the first line whose trimmed text starts with LANG= (any case) counts,
                    // and later duplicates are ignored.
                    var langLine = lines.FirstOrDefault(l => l.Trim().StartsWith("LANG=", StringComparison.OrdinalIgnoreCase));

                    if (!string.IsNullOrWhiteSpace(langLine))
                    {
                        // "LANG=es" becomes "ES". "LANG=" gives an empty tag, which is invalid, so
                        // the system language is used and the file is left unchanged.
                        var tag = langLine.Split('=')[1].Trim().ToUpperInvariant();
                        if (tag == "EN" || tag == "ES" || tag == "FR")
                            langTag = tag;
                        else
                            langTag = DetectarIdiomaSistema(); // si está vacío o inválido
                    }
                    else
                    {
                        // No existe la clave LANG → añadirla con valor automático
                        langTag = DetectarIdiomaSistema();
                        // Appending keeps every other setting line as it was.
                        lines.Add("LANG=" + langTag);
                        File.WriteAllLines(configPath, lines);
                    }
                }
                catch
                {
                    // Any read or write error falls back to the system language without touching
                    // the file.
                    langTag = DetectarIdiomaSistema();
                }
            }
            else
            {
                // No existe el archivo → crearlo con idioma detectado
                langTag = DetectarIdiomaSistema();
                // The new file holds only LANG. The constructor later calls InicializarConfig,
                // which adds the remaining keys.
                File.WriteAllLines(configPath, new[] { "LANG=" + langTag });
            }

            // --- Aplicar idioma definitivo ---
            Application.Current.Resources.MergedDictionaries.Clear();
            // The Clear above drops every merged dictionary, not only an earlier language file.
            // Any tag other than ES or FR maps to en.xaml.
            string langPath = langTag switch
            {
                "ES" => "es.xaml",
                "FR" => "fr.xaml",
                _ => "en.xaml" // por defecto
            };
            // Resource lookups such as Application.Current.Resources["TituloSeleccionBios"] in the
            // other windows are answered from this dictionary.
            Application.Current.Resources.MergedDictionaries.Add(
                new ResourceDictionary
                {
                    Source = new Uri(langPath, UriKind.Relative)
                });
        }

        // --- Idioma del sistema (solo ES, EN, FR) ---
        private string DetectarIdiomaSistema()
        {
            // es-MX gives "ES", while de-DE gives "DE", which falls through to EN.
            string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();

            return lang switch
            {
                "ES" => "ES",
                "EN" => "EN",
                "FR" => "FR",
                _ => "EN" // idioma por defecto
            };
        }
        /// <summary>
        /// The c0 key bindings are always forced back to their defaults. VIDEO, SKIPINTRO and
        /// EMUSPEED keep a file value only when it is valid. Keys not in the default table are
        /// dropped on rewrite.
        /// </summary>
        public static void InicializarConfigCore()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream_core.config");

            // Keys match in any case, so "video=" is read as VIDEO, but values are compared
            // case-sensitively, so "SKIPINTRO=true" is reset to FALSE.
            var valoresDefecto = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "c0up", "K0B0577FFF;K0B1097FFF" },
                { "c0down", "K0B0537FFF;K0B1087FFF" },
                { "c0left", "K0B0417FFF;K0B1077FFF" },
                { "c0right", "K0B0447FFF;K0B1067FFF" },
                { "c0red", "K0B05A7FFF" },
                { "c0yellow", "K0B0587FFF" },
                { "c0blue", "K0B0437FFF" },
                { "c0green", "K0B0567FFF" },
                { "c0enter", "K0B0207FFF" },
                { "c0help", "K0B0517FFF" },
                { "c0exit", "K0B0457FFF" },
                { "c0abc", "K0B1017FFF" },
                { "VIDEO", "SCREENFILTER_NEAREST" },
                { "SKIPINTRO", "FALSE" },
                { "EMUSPEED", "100" }
            };

            var configActual = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (!File.Exists(configPath))
                {
                    // A missing file is written with every default, and no validation runs.
                    File.WriteAllLines(configPath, valoresDefecto.Select(kv => $"{kv.Key}={kv.Value}"));
                    return;
                }

                foreach (var line in File.ReadAllLines(configPath))
                {
                    // Blank lines and lines without '=' are skipped.
                    if (string.IsNullOrWhiteSpace(line) || !line.Contains('='))
                        continue;

                    // Splitting into at most two parts keeps later '=' in the value: "a=b=c" gives
                    // key "a" and value "b=c".
                    var partes = line.Split('=', 2);
                    var clave = partes[0].Trim();
                    var valor = partes[1].Trim();

                    // The first occurrence of a key wins, and later duplicates are ignored.
                    if (!configActual.ContainsKey(clave))
                    {
                        configActual[clave] = valor;
                    }
                }

                foreach (var kv in valoresDefecto.Where(k => k.Key.StartsWith("c0")))
                {
                    if (!configActual.ContainsKey(kv.Key) || configActual[kv.Key] != kv.Value)
                    {
                        configActual[kv.Key] = kv.Value;
                    }
                }

                // Only the two exact filter names are accepted, so "screenfilter_linear" is reset
                // to nearest.
                if (!configActual.TryGetValue("VIDEO", out var video) || (video != "SCREENFILTER_NEAREST" && video != "SCREENFILTER_LINEAR"))
                {
                    configActual["VIDEO"] = "SCREENFILTER_NEAREST";
                }

                if (!configActual.TryGetValue("SKIPINTRO", out var skip) || (skip != "TRUE" && skip != "FALSE"))
                {
                    configActual["SKIPINTRO"] = "FALSE";
                }

                // Speed must parse as an integer from 50 to 200 inclusive: "50" is kept, while
                // "250" or "abc" becomes 100.
                if (!configActual.TryGetValue("EMUSPEED", out var velStr) || !int.TryParse(velStr, out int velocidad) || velocidad < 50 || velocidad > 200)
                {
                    configActual["EMUSPEED"] = "100";
                }

                // Every default key has a value by this point, so the indexer cannot miss. Keys
                // are written in the defaults' casing and unknown keys are dropped.
                var finalConfig = valoresDefecto.Keys.Select(k => $"{k}={configActual[k]}").ToList();
                File.WriteAllLines(configPath, finalConfig);
            }
            catch
            {
                // Any exception replaces the whole file with defaults. If this write also fails,
                // the exception leaves the catch and reaches the caller.
                File.WriteAllLines(configPath, valoresDefecto.Select(kv => $"{kv.Key}={kv.Value}"));
            }
        }
        /// <summary>
        /// Only missing or blank values are filled from the defaults. Any non-empty value is kept
        /// unchecked, and keys not in the table are dropped.
        /// </summary>
        public static void InicializarConfig()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "vdream.config");

            var valoresDefecto = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "LANG", "EN" },
                { "AVISARSONIDO", "TRUE" },
                { "ModoPortada", "Vertical" },
                { "Vista", "Caratulas" },
                { "CarpetaJuego", "" },
                { "Bios", "" }
            };

            var configActual = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            try
            {
                if (!File.Exists(configPath))
                {
                    File.WriteAllLines(configPath, valoresDefecto.Select(kv => $"{kv.Key}={kv.Value}"));
                    return;
                }

                foreach (var line in File.ReadAllLines(configPath))
                {
                    if (string.IsNullOrWhiteSpace(line) || !line.Contains('='))
                        continue;

                    var partes = line.Split('=', 2);
                    var clave = partes[0].Trim();
                    var valor = partes[1].Trim();

                    if (!configActual.ContainsKey(clave))
                    {
                        configActual[clave] = valor;
                    }
                }

                // "Vista=" becomes "Caratulas", while "LANG=DE" is kept as it is, and
                // IdiomaArranque then treats it as invalid. CarpetaJuego and Bios default to
                // empty, so they stay blank.
                foreach (var kv in valoresDefecto)
                {
                    if (!configActual.TryGetValue(kv.Key, out var actual) || string.IsNullOrWhiteSpace(actual))
                    {
                        configActual[kv.Key] = kv.Value;
                    }
                }

                // A file key "modoportada" is written back as "ModoPortada".
                var finalConfig = valoresDefecto.Keys.Select(k => $"{k}={configActual[k]}").ToList();
                File.WriteAllLines(configPath, finalConfig);
            }
            catch
            {
                File.WriteAllLines(configPath, valoresDefecto.Select(kv => $"{kv.Key}={kv.Value}"));
            }
        }
        /// <summary>
        /// Language loads first. IdiomaArranque may create vdream.config with only LANG, which
        /// InicializarConfig then completes while keeping that non-blank LANG.
        /// </summary>
        public Arranque()
        {
            InitializeComponent();
            IdiomaArranque();
            Loaded += AnimacionArranque;
            InicializarConfigCore();
            InicializarConfig();
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory("saves");
            Directory.CreateDirectory("covers");
        }
        /// <summary>
        /// Runs on Loaded. The wait cursor stays until AbrirPrincipal clears it when the bar is full.
        /// </summary>
        private void AnimacionArranque(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            var animacion = new DoubleAnimation(0, 100, TimeSpan.FromSeconds(2));
            animacion.Completed += AbrirPrincipal;
            BarraProgreso.BeginAnimation(ProgressBar.ValueProperty, animacion);
        }
        private void AbrirPrincipal(object s, EventArgs args)
        {
            var principal = new Principal();
            // Clearing the override restores the normal cursor across the application.
            Mouse.OverrideCursor = null;
            principal.Show();
            // Setting Topmost on and straight off brings the new window to the front without
            // leaving it pinned above others.
            principal.Topmost = true;
            principal.Topmost = false;
            // Closing runs only after the main window has been shown.
            Close();
        }
    }
}
