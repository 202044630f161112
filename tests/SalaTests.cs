/*
 * Exercises the room business class against the database that Host.Inicia prepares. It saves rooms
 * with their resource types, reloads and edits them, runs every listing query, deletes a room, and
 * checks that room and building saves are logged under the session user. Buildings and resource
 * types come from the helpers in EdificioTests and TipoRecursoTests, so they exist before a room
 * refers to them. EdificioTests.Filas turns a listing into one string, so the rows and their order
 * can be compared at once.
 */
using System.Linq;
using RALVAVEX.GRSalas.BC;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using Xunit;

public class SalaTests
{
    [Fact]
    public void Guardar_Obtener_Listar_Borrar()
    {
        Host.Inicia();
        // 34 is the country id that ListarPaisesConSalas is later expected to return.
        int edificio = EdificioTests.Edificio("Sede Central", 34);
        int proyector = TipoRecursoTests.Tipo("Proyector"), pizarra = TipoRecursoTests.Tipo("Pizarra");
        var s = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = edificio, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true, VIDEOCONFERENCIA = true,
            EMAIL_RESPONSABLE = "jefe@grsalas.test", CUENTA_OFFICE = "azul@grsalas.test", LOGIN_CUENTA = "azul@grsalas.test" };
        s.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = proyector, EMAIL_RESPONSABLE = "av@grsalas.test" });
        s.Guardar();
        // A second room marked BAJA gives the listings a deactivated row to include or leave out.
        new SALA { DESC_SALA = "Sala Roja", ID_EDIFICIO = edificio, TIPO_SALA = 'R', CAPACIDAD = 4, RESERVABLE = true, BAJA = true,
            CUENTA_OFFICE = "roja@grsalas.test", LOGIN_CUENTA = "roja@grsalas.test" }.Guardar();

        // Reloading by id checks that the resource type added before the first Guardar was stored
        // with the room.
        var a = new SALA(s.ID_SALA);
        Assert.Equal(new[] { proyector }, a.SALA_TIPO_RECURSO.Select(t => t.ID_TIPO_RECURSO));
        a.CAPACIDAD = 10;
        // Adding a type to a loaded room checks that Guardar inserts new child rows next to the
        // existing ones.
        a.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = pizarra });
        a.Guardar();
        var b = new SALA(); b.Obtener("Sala Azul");
        Assert.Equal((s.ID_SALA, 10), (b.ID_SALA, b.CAPACIDAD));
        // OrderBy on a bool puts false first, so proyector comes before pizarra whatever order the
        // rows are read in.
        Assert.Equal(new[] { proyector, pizarra }, b.SALA_TIPO_RECURSO.Select(t => t.ID_TIPO_RECURSO).OrderBy(i => i == pizarra));

        // Without arguments, both rooms are listed, including the deactivated one.
        Assert.Equal("Sala Azul/False Sala Roja/True", EdificioTests.Filas(SALA.Listar(), "Descripcion", "Baja"));
        Assert.Equal("Sala Azul", EdificioTests.Filas(SALA.Listar("Azul", false), "Descripcion"));
        // With an empty filter and true, only the deactivated room's account is returned.
        Assert.Equal(new[] { "roja@grsalas.test" }, SALA.ListarSalas("", true));
        Assert.Equal("Sala Azul", SALA.ListarSalasEdificio(edificio, true, null).Single().DESC_SALA);
        Assert.Empty(SALA.ListarSalasEdificio(edificio, false, null));
        Assert.Equal("Sala Azul", SALA.ListarSalaUsuarioResponsable("jefe@grsalas.test").Single().DESC_SALA);
        // Of countries 33 and 34, only 34 has a building with rooms, so only 34 is kept.
        Assert.Equal(new[] { 34 }, SALA.ListarPaisesConSalas(new[] { new WsPais { ID_PAIS = 33 }, new WsPais { ID_PAIS = 34 } }).Select(p => p.ID_PAIS));
        // Office 365: only the rooms still in service.
        Assert.Equal(new[] { "azul@grsalas.test" }, SALA.ListarEmailSalas365());
        // The names are the accounts' text before the at sign, and the descriptions are
        // upper-cased.
        Assert.Equal(new[] { "azul" }, SALA.ListarSalas365());
        Assert.Equal(new[] { "SALA AZUL" }, SALA.ListarSalas365DESC());

        // b was loaded by description, so deleting through it removes the same row as s.
        b.Borrar();
        Assert.Equal(new[] { "Sala Roja" }, SALA.Lista().Select(x => x.DESC_SALA));

        // The id constructor with an id that has no row (0: not saved yet) gives a new room, as the default one does.
        var c = new SALA(0) { DESC_SALA = "Sala Verde", ID_EDIFICIO = edificio, TIPO_SALA = 'R', CAPACIDAD = 6, RESERVABLE = true };
        c.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = pizarra });
        c.Guardar();
        Assert.Equal(new[] { pizarra }, new SALA(c.ID_SALA).SALA_TIPO_RECURSO.Select(t => t.ID_TIPO_RECURSO));
    }

    // The edit form deactivates with Guardar and BAJA true: Baja completes the scope before Guardar does.
    [Fact]
    public void Guardar_con_BAJA_da_de_baja_la_sala_y_el_edificio()
    {
        // Host.Inicia returns the session user, whose email every log row must carry.
        var usuario = Host.Inicia();
        var e = new EDIFICIO(EdificioTests.Edificio("Sede Central", 34));
        var s = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = e.ID_EDIFICIO, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true };
        s.Guardar();
        // Reloading first makes the next Guardar an update of an existing row.
        s = new SALA(s.ID_SALA);
        s.BAJA = true;
        s.Guardar();
        Assert.True(new SALA(s.ID_SALA).BAJA);
        e.BAJA = true;
        e.Guardar();
        Assert.True(new EDIFICIO(e.ID_EDIFICIO).BAJA);
        var log = DatosReserva.Db().LOG.Where(l => l.FUNCION == "Guardar").ToList();
        // Each class logs two Guardar entries under the session user: the creation and the
        // deactivation.
        Assert.Equal(new[] { 2, 2 }, new[] { typeof(SALA), typeof(EDIFICIO) }.Select(t => log.Count(l => l.MODULO == t.FullName && l.USUARIO == usuario.EMAIL)));
    }
}
