/*
 * Checks time zones whose ids are chosen by the caller. They are saved, updated in place when an
 * id is saved again, listed, filtered, sorted, deleted, and serialized through the id constructor.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class TimeZoneTests
{
    [Fact]
    public void Guardar_Listar_Borrar()
    {
        Host.Inicia();
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/Madrid\r\nEND:VTIMEZONE" }.Guardar();
        new TIME_ZONE { ID_TIME_ZONE = 2, DESC_TIME_ZONE = "Londres", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/London\r\nEND:VTIMEZONE" }.Guardar();
        // Saving id 1 again replaces its description instead of adding a row, as the listing
        // shows.
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid (CET)", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/Madrid\r\nEND:VTIMEZONE" }.Guardar();

        // The default order is by description, so id 2 comes before id 1.
        Assert.Equal("2/Londres 1/Madrid (CET)", EdificioTests.Filas(TIME_ZONE.Listar(), "Codigo", "Descripcion"));
        // The second filter matches text inside VTIMEZONE, since the descriptions do not contain
        // it.
        Assert.Equal("2", EdificioTests.Filas(TIME_ZONE.Listar("", "London"), "Codigo"));
        Assert.Equal("Madrid (CET)", TIME_ZONE.ListarSalas("CET", "").Single().DESC_TIME_ZONE);
        Assert.Equal("2 1", EdificioTests.Filas(TIME_ZONE.Listar("", "", "Codigo DESC"), "Codigo"));

        // Deleting needs only the id.
        new TIME_ZONE { ID_TIME_ZONE = 2 }.Borrar();
        Assert.Equal(new[] { "Madrid (CET)" }, TIME_ZONE.Lista().Select(t => t.DESC_TIME_ZONE));
        // The id constructor with an id that has no row gives an empty zone, as the default one does: it serializes.
        new DataContractSerializer(typeof(TIME_ZONE)).WriteObject(Stream.Null, new TIME_ZONE(2));
    }
}
