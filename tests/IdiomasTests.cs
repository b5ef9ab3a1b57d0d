/*
 * IdiomaArranque loads one language file, and the windows read their texts from it by key. Every
 * key that the code in vdream/ reads through Resources["..."] must be in each of the three files,
 * and VelocidadActual must take the percent and the VelocidadPred suffix.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

public class IdiomasTests
{
    [Theory]
    [InlineData("en.xaml")]
    [InlineData("es.xaml")]
    [InlineData("fr.xaml")]
    public void ElArchivoDeIdiomaTieneCadaClaveLeida(string archivo)
    {
        string src = Path.Combine(ActualizadorTests.Raiz, "vdream");
        var leidas = Directory.GetFiles(src, "*.cs")
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"Resources\[""(\w+)""\]"))
            .Select(m => m.Groups[1].Value)
            .ToHashSet();
        XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
        var textos = XDocument.Load(Path.Combine(src, archivo)).Root.Elements()
            .ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);

        Assert.NotEmpty(leidas);
        Assert.Empty(leidas.Except(textos.Keys));
        string velocidad = string.Format(textos["VelocidadActual"], 150, textos["VelocidadPred"]);
        Assert.Contains("150", velocidad);
        Assert.Contains(textos["VelocidadPred"], velocidad);
    }
}
