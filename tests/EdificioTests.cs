using System.Configuration;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using Xunit;

// The host state (DataDirectory, HttpContext.Current, the mail server) is process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EdificioTests
{
    [Fact]
    public void Guardar_y_Listar()
    {
        var usuario = Host.Inicia();
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1, DIRECCION = "Calle Mayor 1" }.Guardar();
        var e = EDIFICIO.Lista().Single();
        e.DESC_EDIFICIO = "Sede Norte";
        e.Guardar();

        var fila = EDIFICIO.Listar().Cast<object>().Single();
        string Campo(string n) => fila.GetType().GetProperty(n).GetValue(fila).ToString();
        Assert.Equal(new[] { "1", "Sede Norte", "False", "34", "Madrid" }, new[] { "Codigo", "Descripcion", "Baja", "IdPais", "DescZonaHoraria" }.Select(Campo));
        var log = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).LOG.Where(l => l.FUNCION == "Guardar" && l.MODULO == typeof(EDIFICIO).FullName).ToList();
        Assert.Equal(2, log.Count);
        Assert.All(log, l => Assert.Equal(usuario.EMAIL, l.USUARIO));
    }
}
