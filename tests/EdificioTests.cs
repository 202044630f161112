/*
 * Exercises the building, time-zone, resource-type and room business classes against the "conex"
 * database. The tests cover saving, reloading by id, filtered and sorted listing, deactivation and
 * deletion, along with the validation and SQL-error messages, which arrive as BusinessException.
 * They also check the audit rows that each save writes. Each test begins with Host.Inicia, whose
 * returned user is the one expected in the log. Edificio and Filas are also called from other test
 * classes.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC;
using Xunit;

// The host state (DataDirectory, HttpContext.Current, the mail server) is process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EdificioTests
{
    /// <summary>
    /// A new data context on every call, so each check reads the stored rows rather than objects
    /// already tracked by another context.
    /// </summary>
    static DataLinqDataContext Bd() => new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

    // A building saved through Guardar in time zone 1 (Madrid, saved first if missing); returns its id.
    internal static int Edificio(string desc, int pais)
    {
        // Time zone 1 is created only if the table holds no time zone at all, so repeated calls
        // within a test reuse it.
        if (!TIME_ZONE.Lista().Any()) new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/Madrid\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = desc, ID_PAIS = pais, ID_TIME_ZONE = 1, DIRECCION = "Calle Mayor 1" }.Guardar();
        // The new id is found by description, so descriptions must be unique within a test or
        // Single throws.
        return EDIFICIO.Lista().Single(e => e.DESC_EDIFICIO == desc).ID_EDIFICIO;
    }

    // The rows of a BC Listar (anonymous type) as "a/b c/d", the given columns of each row.
    internal static string Filas(IQueryable q, params string[] campos) =>
        string.Join(" ", q.Cast<object>().ToList().Select(f => string.Join("/", campos.Select(c => f.GetType().GetProperty(c).GetValue(f)))));

    /// <summary>
    /// Assert.Throws matches BusinessException exactly, not derived types, and hands back its
    /// message text.
    /// </summary>
    static string Error(Action a) => Assert.Throws<BusinessException>(a).Message;

    [Fact]
    public void Guardar_Obtener_Listar_Baja_Borrar()
    {
        var usuario = Host.Inicia();
        // The expected ids 1 and 2 below assume the building table starts empty with its identity
        // at 1.
        int id = Edificio("Sede Central", 34);
        new TIME_ZONE { ID_TIME_ZONE = 2, DESC_TIME_ZONE = "Londres", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/London\r\nEND:VTIMEZONE" }.Guardar();
        var londres = new EDIFICIO { DESC_EDIFICIO = "Torre Londres", ID_PAIS = 44, ID_TIME_ZONE = 2 };
        londres.Guardar();
        // Saved again, the new building is updated, not inserted twice.
        londres.Guardar();
        var e = new EDIFICIO(id);
        e.DESC_EDIFICIO = "Sede Norte";
        // Reloaded by id, renamed and saved again: this is the second update in the log.
        e.Guardar();

        // By default, rows come back ordered by code, showing Baja as False, the country id and
        // the joined time-zone description.
        Assert.Equal("1/Sede Norte/False/34/Madrid 2/Torre Londres/False/44/Londres", Filas(EDIFICIO.Listar(), "Codigo", "Descripcion", "Baja", "IdPais", "DescZonaHoraria"));
        // Null country and null zone mean no filter on those columns; false lists only active
        // buildings.
        Assert.Equal("Sede Norte", Filas(EDIFICIO.Listar("Norte", false, null, null), "Descripcion"));
        Assert.Equal("Torre Londres", Filas(EDIFICIO.Listar("", false, 44, 2), "Descripcion"));
        // The last argument is a sort expression; "Codigo DESC" reverses the default order.
        Assert.Equal("2 1", Filas(EDIFICIO.Listar("", false, null, null, "Codigo DESC"), "Codigo"));
        // ListarEdificios returns the entities themselves, so DIRECCION can be read from them;
        // here the filter is zone 1.
        Assert.Equal("Calle Mayor 1", EDIFICIO.ListarEdificios("", null, null, 1).Single().DIRECCION);
        // No rooms refer to the building, so Borrar would delete it outright.
        Assert.False(e.ExisteRelaciones());
        // The id constructor with an id that has no row gives an empty building, as the default one does: it serializes.
        new DataContractSerializer(typeof(EDIFICIO)).WriteObject(Stream.Null, new EDIFICIO(9));

        e.Baja();
        Assert.True(new EDIFICIO(id).BAJA);
        // With true, Listar returns the deactivated buildings.
        Assert.Equal("Sede Norte", Filas(EDIFICIO.Listar("", true, null, null), "Descripcion"));
        // Building 2 has no related rows, so Borrar removes it for good instead of deactivating
        // it.
        new EDIFICIO(2).Borrar();
        Assert.Equal(new[] { "Sede Norte" }, EDIFICIO.Lista().Select(x => x.DESC_EDIFICIO));
        // Deactivating a building that is gone changes nothing and leaves no transaction open on the thread.
        new EDIFICIO(2).Baja();
        Assert.Null(System.Transactions.Transaction.Current);

        // Each Guardar leaves its audit row, with the session user and the SQL it sent.
        var log = Bd().LOG.Where(l => l.FUNCION == "Guardar" && l.MODULO == typeof(EDIFICIO).FullName).ToList();
        // Four saves: the first insert, the London insert, the London re-save and the rename. The
        // time-zone saves are logged under their own module and fall outside the filter.
        Assert.Equal(4, log.Count);
        Assert.All(log, l => Assert.Equal(usuario.EMAIL, l.USUARIO));
        // The last row is expected to be the rename, and it carries the UPDATE statement that was
        // sent.
        Assert.Contains("UPDATE [dbo].[EDIFICIO]", log.Select(l => l.DESCRIPCION).Last());
    }

    [Fact]
    public void Validar_da_los_textos_del_recurso()
    {
        Host.Inicia();
        // All failed checks are collected into one message, as an HTML list in this order.
        Assert.Equal("<UL><LI>Debe indicar el nombre.</LI><LI>Debe seleccionar un país.</LI><LI>Debe seleccionar una zona horaria.</LI></UL>",
            Error(() => new EDIFICIO { DESC_EDIFICIO = "" }.Guardar()));
        Assert.Equal("<UL><LI>Debe indicar la descripción.</LI><LI>Debe seleccionar una zona horaria.</LI></UL>",
            Error(() => new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "", VTIMEZONE = "" }.Guardar()));
        var t = new TIPO_RECURSO { DESC_TIPO_RECURSO = "Proyector" };
        t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 1, DESC_TIPO_RECURSO = "" });
        // A language row with an empty description fails even though the main description is set.
        Assert.Equal("<UL><LI>Debe indicar la descripción en todos los idiomas.</LI></UL>", Error(t.Guardar));
        var s = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = 1, TIPO_SALA = 'R', CAPACIDAD = 8 };
        s.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = 1 });
        s.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = 1 });
        // The same resource type twice on one room is refused before anything is written.
        Assert.Equal("<UL><LI>Hay tipos de recurso repetidos.</LI></UL>", Error(s.Guardar));
        // Failed validation writes no audit row.
        Assert.Empty(Bd().LOG);
    }

    [Fact]
    public void Errores_SQL_dan_BusinessException()
    {
        Host.Inicia();
        TipoRecursoTests.Idiomas();
        Assert.Equal("No se puede grabar el registro porque hace referencia a datos que no existen.",
            Error(() => new EDIFICIO { DESC_EDIFICIO = "Sede", ID_PAIS = 34, ID_TIME_ZONE = 9 }.Guardar()));
        Edificio("Sede", 34);
        // Unlike a building, a time zone in use is not deactivated: Borrar fails.
        Assert.Equal("No se puede borrar el registro porque tiene datos relacionados.", Error(new TIME_ZONE(1).Borrar));
        var t = new TIPO_RECURSO { DESC_TIPO_RECURSO = "Proyector" };
        t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 1, DESC_TIPO_RECURSO = "Proyector" });
        t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = 1, DESC_TIPO_RECURSO = "Cañón" });
        // Two language rows with the same ID_IDIOMA break the key.
        Assert.Equal("Ya existe un registro con esa clave.", Error(t.Guardar));
        // The failed save leaves no resource type behind.
        Assert.Empty(TIPO_RECURSO.Lista());
    }

    [Fact]
    public void Borrar_con_datos_relacionados_da_de_baja()
    {
        Host.Inicia();
        int ed = Edificio("Sede", 34), tipo = TipoRecursoTests.Tipo("Proyector");
        var s = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = ed, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true };
        s.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = tipo });
        s.Guardar();
        var db = Bd();
        // A room-operation log row ties the room to history, which is the related data that blocks
        // a real delete.
        db.LOG_OPERACIONES_SALAS.InsertOnSubmit(new LOG_OPERACIONES_SALAS { ID_SALA = s.ID_SALA, USUARIO_OPERACION = "ana@grsalas.test", FECHA = DateTime.Today,
            DESCRIPCION = "Reunión", EMAIL_SOLICITANTE = "ana@grsalas.test", EMAIL_PETICIONARIO = "ana@grsalas.test" });
        db.SubmitChanges();

        new TIPO_RECURSO(tipo).Borrar();
        new SALA(s.ID_SALA).Borrar();
        var e = new EDIFICIO(ed);
        Assert.True(e.ExisteRelaciones());
        // Each of the three deletes finds related rows and deactivates instead, as the BAJA checks
        // below show.
        e.Borrar();
        Assert.True(new TIPO_RECURSO(tipo).BAJA);
        Assert.True(new SALA(s.ID_SALA).BAJA);
        Assert.True(new EDIFICIO(ed).BAJA);
        // The room's resource-type link stays after the deactivations.
        Assert.Single(Bd().SALA_TIPO_RECURSO);
    }
}
