/*
 * Checks whether the vdream.exe beside this updater is older than the version reported by a remote
 * host and, if so, downloads and runs the installer. Main reads the local file version through
 * ObtenerVersionLocal, fetches the remote version string, compares the two, downloads the
 * installer to a temp folder, then starts it elevated and exits. Each failure prints a message and
 * waits for Escape before returning.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Diagnostics;

class Program
{
    static async Task Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        Console.ForegroundColor = ConsoleColor.Cyan;
        Console.WriteLine("<== V.Dream Updater - NORVOTIX™ ==>");
        Console.ResetColor();

        // The environment variable overrides the default host, and both the version and download
        // URLs are built from it.
        string host = Environment.GetEnvironmentVariable("VDREAM_UPDATE_HOST") ?? "https://resources.norvotix.example";
        string urlVersion = host + "/check-version/vdream-latest";
        // The update is checked and installed in the updater's own directory, so vdream.exe must
        // sit next to it.
        string dirVdream = AppContext.BaseDirectory;
        string vdreamExe = Path.Combine(dirVdream, "vdream.exe");

        if (!File.Exists(vdreamExe))
        {
            Console.WriteLine("vdream.exe not found. Press escape to exit.");
            ConsoleKeyInfo key;
            // ReadKey(true) hides keypresses, and the loop ignores every key except Escape.
            do { key = Console.ReadKey(true); }
            while (key.Key != ConsoleKey.Escape);
            return;
        }

        Version versionLocal = ObtenerVersionLocal(vdreamExe);
        if (versionLocal == null)
        {
            Console.WriteLine("Could not read local version. Press escape to exit.");
            ConsoleKeyInfo key;
            do { key = Console.ReadKey(true); }
            while (key.Key != ConsoleKey.Escape);
            return;
        }
        Console.WriteLine($"Local version: {versionLocal}");

        using (var cliente = new HttpClient())
        {
            cliente.Timeout = TimeSpan.FromSeconds(15);
            cliente.DefaultRequestHeaders.Add("User-Agent", "V-Dream-Updater");

            string versionRemota;
            try
            {
                versionRemota = await cliente.GetStringAsync(urlVersion);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error checking version: " + ex.Message + ". Press escape to exit.");
                ConsoleKeyInfo key;
                do { key = Console.ReadKey(true); }
                while (key.Key != ConsoleKey.Escape);
                return;
            }

            // Surrounding whitespace such as a trailing newline is trimmed first, and a body that
            // is not a version string stops the update.
            if (!Version.TryParse(versionRemota.Trim(), out Version versionDisponible))
            {
                Console.WriteLine("Invalid remote version format. Press escape to exit.");
                ConsoleKeyInfo key;
                do { key = Console.ReadKey(true); }
                while (key.Key != ConsoleKey.Escape);
                return;
            }
            Console.WriteLine($"Latest version: {versionDisponible}");

            if (versionLocal >= versionDisponible)
            {
                Console.WriteLine("V.Dream is up to date. Press escape to exit.");
                ConsoleKeyInfo key;
                do { key = Console.ReadKey(true); }
                while (key.Key != ConsoleKey.Escape);
                return;
            }

            // Only Major and Minor name the release, so 2.3.1 maps to "v2.3" and the file
            // vdream-v2.3-win-installer.exe.
            string versionPath = $"v{versionDisponible.Major}.{versionDisponible.Minor}";
            string urlDownload = $"{host}/downloads/vdream/releases/{versionPath}/vdream-{versionPath}-win-installer.exe";
            Console.WriteLine("New version available. Downloading from: " + urlDownload);

            string tempDir = Path.Combine(Path.GetTempPath(), "NORVOTIX", "vdream", "updater");
            Directory.CreateDirectory(tempDir);
            string rutaInstalador = Path.Combine(tempDir, "vdream-installer.exe");

            try
            {
                // Any installer left from an earlier run is removed before the new download.
                if (File.Exists(rutaInstalador)) File.Delete(rutaInstalador);
                using var response = await cliente.GetAsync(urlDownload);
                response.EnsureSuccessStatusCode();
                using var fs = File.Create(rutaInstalador);
                await response.Content.CopyToAsync(fs);
                long fileSize = new FileInfo(rutaInstalador).Length;
                // Anything under 102400 bytes is treated as a failed download, for example an
                // error page, and goes to the catch below.
                if (fileSize < 102400)
                {
                    throw new Exception("Downloaded file is too small. Check server URL.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Download error: " + ex.Message + ". Press escape to exit.");
                ConsoleKeyInfo key;
                do { key = Console.ReadKey(true); }
                while (key.Key != ConsoleKey.Escape);
                return;
            }

            Console.WriteLine("Installer downloaded. Launching update...");

            try
            {
                // Quoting the directory keeps a path containing spaces as one argument.
                string installDir = "/DIR=\"" + dirVdream + "\"";
                // The switches run the installer without prompts or a restart, and the "runas"
                // verb requests elevation, which needs UseShellExecute.
                ProcessStartInfo psi = new ProcessStartInfo
                {
                    FileName = rutaInstalador,
                    Arguments = "/VERYSILENT /SUPPRESSMSGBOXES /NORESTART /SP- " + installDir,
                    UseShellExecute = true,
                    Verb = "runas"
                };
                Process.Start(psi);
                Console.WriteLine("Closing updater to proceed with installation.");
                // Exiting right after the launch lets the installer work on the folder while this
                // process is gone.
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error running installer: " + ex.Message);
                // If the launch fails or elevation is refused, the message stays until Enter is
                // pressed.
                Console.ReadLine();
            }
        }
    }

    /// <summary>
    /// Builds a four-part Version from the file's version resource, and returns null on any
    /// exception so Main can report an unreadable version.
    /// </summary>
    static Version ObtenerVersionLocal(string exePath)
    {
        try
        {
            var info = FileVersionInfo.GetVersionInfo(exePath);
            return new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
        }
        catch
        {
            return null;
        }
    }
}
