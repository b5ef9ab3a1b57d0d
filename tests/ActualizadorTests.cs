/*
 * Runs the built updater as a process, as a user runs it, from a fresh folder that holds a copy of
 * it and, as vdream.exe, a managed assembly of version 1.0.0.0 (the updater itself). The update
 * server is the stand-in in stubs/, started on this machine and named through VDREAM_UPDATE_HOST.
 * TMPDIR points both processes at the test's own folder, where the installer is downloaded. With
 * stdin redirected, the wait for Escape ends the process once the message is printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class ActualizadorTests
{
    internal static readonly string Raiz = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

    private static Process Iniciar(string archivo, string argumentos, string temporal, string host = null)
    {
        var psi = new ProcessStartInfo(archivo, argumentos)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        psi.Environment["TMPDIR"] = temporal;
        if (host != null)
            psi.Environment["VDREAM_UPDATE_HOST"] = host;
        var proceso = Process.Start(psi);
        proceso.StandardInput.Close();
        return proceso;
    }

    /// <summary>
    /// Runs the updater against the host and returns what it printed.
    /// </summary>
    private static string EjecutarActualizador(string carpeta, string host, bool conVdream = true)
    {
        string programa = Path.Combine(carpeta, "programa");
        Directory.CreateDirectory(programa);
        foreach (var archivo in new[] { "updater.dll", "updater.runtimeconfig.json" })
            File.Copy(Path.Combine(AppContext.BaseDirectory, archivo), Path.Combine(programa, archivo));
        if (conVdream)
            File.Copy(Path.Combine(AppContext.BaseDirectory, "updater.dll"), Path.Combine(programa, "vdream.exe"));

        using var actualizador = Iniciar("dotnet", Path.Combine(programa, "updater.dll"), carpeta, host);
        var errores = actualizador.StandardError.ReadToEndAsync();
        string salida = actualizador.StandardOutput.ReadToEnd();
        Assert.True(actualizador.WaitForExit(60000));
        return salida;
    }

    /// <summary>
    /// Starts the stand-in server with the version and installer size, runs the updater against it
    /// and returns what the updater printed.
    /// </summary>
    private static string EjecutarConServidor(string carpeta, string version, int bytesInstalador)
    {
        using var servidor = Iniciar("python3", $"\"{Path.Combine(Raiz, "stubs", "servidor_actualizaciones.py")}\" {version} {bytesInstalador}", carpeta);
        try
        {
            string host = servidor.StandardOutput.ReadLine();
            return EjecutarActualizador(carpeta, host);
        }
        finally
        {
            servidor.Kill();
        }
    }

    private static string CarpetaNueva() => Directory.CreateTempSubdirectory("vdream-pruebas-").FullName;

    [Theory]
    [InlineData("1.0.0.0", 0, "V.Dream is up to date. Press escape to exit.")]
    [InlineData("uno.dos", 0, "Invalid remote version format. Press escape to exit.")]
    [InlineData("1.1", 1000, "Download error: Downloaded file is too small. Check server URL.. Press escape to exit.")]
    public void TerminaConElMensajeDelCaso(string version, int bytesInstalador, string mensaje)
    {
        string carpeta = CarpetaNueva();
        try
        {
            string salida = EjecutarConServidor(carpeta, version, bytesInstalador);
            Assert.Contains(mensaje, salida);
            Assert.DoesNotContain("Installer downloaded", salida);
        }
        finally { Directory.Delete(carpeta, true); }
    }

    [Fact]
    public void DescargaElInstaladorDeUnaVersionNueva()
    {
        string carpeta = CarpetaNueva();
        try
        {
            string salida = EjecutarConServidor(carpeta, "1.2", 200000);
            Assert.Contains("Local version: 1.0.0.0", salida);
            Assert.Contains("Latest version: 1.2", salida);
            Assert.Contains("/downloads/vdream/releases/v1.2/vdream-v1.2-win-installer.exe", salida);
            Assert.Contains("Installer downloaded. Launching update...", salida);
            var instalador = new FileInfo(Path.Combine(carpeta, "NORVOTIX", "vdream", "updater", "vdream-installer.exe"));
            Assert.Equal(200000, instalador.Length);
        }
        finally { Directory.Delete(carpeta, true); }
    }

    [Fact]
    public void AvisaCuandoElServidorNoResponde()
    {
        // A port that was free a moment ago, so nothing listens on it.
        var escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
        escucha.Stop();
        string carpeta = CarpetaNueva();
        try
        {
            string salida = EjecutarActualizador(carpeta, $"http://127.0.0.1:{puerto}");
            Assert.Contains("Error checking version: ", salida);
        }
        finally { Directory.Delete(carpeta, true); }
    }

    [Fact]
    public void AvisaCuandoFaltaVdreamExe()
    {
        string carpeta = CarpetaNueva();
        try
        {
            string salida = EjecutarActualizador(carpeta, "http://127.0.0.1:1", conVdream: false);
            Assert.Contains("vdream.exe not found. Press escape to exit.", salida);
            Assert.DoesNotContain("Local version", salida);
        }
        finally { Directory.Delete(carpeta, true); }
    }
}
