/*
 * Saves, reloads, updates and deletes a user's preferences through PREFERENCIAS, checking the
 * audit rows these calls leave. Maestros first inserts the language, time zone, building and room
 * that a preference refers to. The second test checks the combined validation message and the
 * foreign-key error.
 */
using System.Configuration;
using System.Linq;
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class PreferenciasTests
{
    // The rows a preference points at: language 1 and 2, time zone 1, building 1, room 1.
    static DataLinqDataContext Maestros()
    {
        // Two submits: the room refers to building 1, which needs its identity value from the
        // first submit.
        var db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
        db.IDIOMA.InsertAllOnSubmit(new[] { new IDIOMA { ID_IDIOMA = 1, DESC_IDIOMA = "Español", CULTURA = "es-ES" }, new IDIOMA { ID_IDIOMA = 2, DESC_IDIOMA = "English", CULTURA = "en-GB" } });
        db.TIME_ZONE.InsertOnSubmit(new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nEND:VTIMEZONE" });
        db.EDIFICIO.InsertOnSubmit(new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1 });
        db.SubmitChanges();
        db.SALA.InsertOnSubmit(new SALA { DESC_SALA = "Sala 1", ID_EDIFICIO = 1, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true });
        db.SubmitChanges();
        // The same context is reused by the test for Obtener and for reading the log.
        return db;
    }

    [Fact]
    public void Guardar_Obtener_Borrar()
    {
        var sesion = Host.Inicia();
        var db = Maestros();
        // The first save inserts; the reload by email and second save update the language.
        new PREFERENCIAS { EMAIL_USUARIO = sesion.EMAIL, ID_EDIFICIO = 1, ID_SALA = 1, ID_TIME_ZONE = 1, ID_IDIOMA = 1 }.Guardar();
        var p = new PREFERENCIAS(sesion.EMAIL);
        p.ID_IDIOMA = 2;
        p.Guardar();
        var q = new PREFERENCIAS();
        // Obtener reads through the context that is passed in.
        q.Obtener(sesion.EMAIL, db);
        Assert.Equal(new[] { 1, 1, 1, 2 }, new[] { q.ID_EDIFICIO, q.ID_SALA, q.ID_TIME_ZONE, q.ID_IDIOMA });

        q.Borrar();
        // After Borrar, a lookup by email finds no row and leaves EMAIL_USUARIO null.
        Assert.Null(new PREFERENCIAS(sesion.EMAIL).EMAIL_USUARIO);
        var log = db.LOG.Where(l => l.MODULO == typeof(PREFERENCIAS).FullName).ToList();
        // Sorted function names: one Borrar and the two Guardar calls, all under the session user.
        Assert.Equal(new[] { "Borrar", "Guardar", "Guardar" }, log.Select(l => l.FUNCION).OrderBy(f => f));
        Assert.All(log, l => Assert.Equal(sesion.EMAIL, l.USUARIO));
    }

    [Fact]
    public void Guardar_rechaza_datos_que_faltan_y_sala_inexistente()
    {
        var sesion = Host.Inicia();
        Maestros();
        // An empty preference fails all five checks at once, in field order.
        var e = Assert.Throws<BusinessException>(() => new PREFERENCIAS().Guardar());
        Assert.Equal("<UL><LI>Debe indicar el correo electrónico.</LI><LI>Debe seleccionar un edificio.</LI><LI>Debe seleccionar una sala.</LI>"
            + "<LI>Debe seleccionar una zona horaria.</LI><LI>Debe seleccionar un idioma.</LI></UL>", e.Message);
        // Room 9 does not exist; the foreign-key failure becomes this message.
        e = Assert.Throws<BusinessException>(() => new PREFERENCIAS { EMAIL_USUARIO = sesion.EMAIL, ID_EDIFICIO = 1, ID_SALA = 9, ID_TIME_ZONE = 1, ID_IDIOMA = 1 }.Guardar());
        Assert.Equal("No se puede grabar el registro porque hace referencia a datos que no existen.", e.Message);
        // Neither failed save stored a row.
        Assert.Null(new PREFERENCIAS(sesion.EMAIL).EMAIL_USUARIO);
    }
}
