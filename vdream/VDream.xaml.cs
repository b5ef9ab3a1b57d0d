/*
 * Application class. It opens the startup window, and its AnalizarBios is the check that the
 * settings window and the BIOS import dialog run on a picked BIOS file before copying it.
 */
using System.IO;
using System.Windows;

namespace vdream
{
    public partial class VDream : Application
    {
        /// <summary>
        /// Accepts the file when it exists, can be read and is not empty. A missing or unreadable
        /// file is refused.
        /// </summary>
        public static bool AnalizarBios(string ruta)
        {
            try
            {
                using var archivo = File.OpenRead(ruta);
                return archivo.Length > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
