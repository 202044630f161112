/*
 * Checks the read side of bookings: loading a stored series and its occurrences, the requester's
 * and the room manager's lists, and a building's rooms with their occupied hours on a day. Each
 * test starts from DatosReserva.Inicia, creates bookings through the BC, and compares rows
 * flattened by Filas against expected strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using Xunit;

// Reading bookings, my bookings, the bookings in the rooms I manage and the free rooms of a building.
public class ReservaConsultasTests
{
    /// <summary>
    /// Turns each row into the named property values, read by reflection and joined by spaces; a
    /// null value becomes an empty string, so Codigo 1 and IdRepeticion 3 give "1 3".
    /// </summary>
    static List<string> Filas(System.Collections.IEnumerable q, params string[] campos) =>
        q.Cast<object>().Select(f => string.Join(" ", campos.Select(c => Convert.ToString(f.GetType().GetProperty(c).GetValue(f))))).ToList();

    [Fact]
    public void Lecturas_de_una_reserva()
    {
        var u = DatosReserva.Inicia();
        // The assertions below show this series as three weekly occurrences starting on the day
        // from DatosReserva.Dia.
        var id = ReservaCambiosTests.Serie(1, u).ID_RESERVA;
        var d = DatosReserva.Dia();
        var r = new RESERVA(id);
        Assert.Equal(new object[] { "Comité", 3, u.EMAIL }, new object[] { r.DESCRIPCION, r.REPETICIONES, r.EMAIL_SOLICITANTE });
        Assert.Equal(d.AddDays(7), RESERVA.ObtenerRepeticion(id, 2).FECHA);
        Assert.Equal(d.AddDays(14), r.ObtenerRepeticion(3).FECHA);
        Assert.Equal(new[] { 1, 2, 3 }, RESERVA.ListaReservaRepeticion(id).Select(x => x.ID_REPETICION));
        // With no arguments every stored occurrence comes back, so the count of 3 also shows this
        // series is the only data.
        Assert.Equal(3, RESERVA.ListaReservaRepeticion().Count);
        Assert.Equal(2, RESERVA.ListaReservaRepeticion(1, d.AddDays(7)).Single().ID_REPETICION);
        // Ordered by "Fecha desc" the occurrences come back last first; with default(DateTime) all
        // three are returned, so no day filter applies.
        Assert.Equal(new[] { "1 3", "1 2", "1 1" }, Filas(RESERVA.ListarReservaRepeticion(1, default(DateTime), "Fecha desc"), "Codigo", "IdRepeticion"));
        // With 0 and the first day, only occurrence 1 matches.
        Assert.Equal(new[] { "1 1" }, Filas(RESERVA.ListarReservaRepeticion(0, d), "Codigo", "IdRepeticion"));
        Assert.Equal(3, Filas(RESERVA.ListarReservaRepeticion(), "IdRepeticion").Count);
        Assert.Single(RESERVA.ListaReservaTipoRecurso(id, 1));
        // Occurrence 2 carries resource type 1 not yet managed; occurrence 4 does not exist, so
        // that lookup gives null.
        Assert.False(r.ObtenerRepeticionTipoRecurso(2, 1).GESTIONADO);
        Assert.Null(r.ObtenerRepeticionTipoRecurso(4, 1));
    }

    // Mine: as requester, from today on, in active bookable rooms. The manager's list holds confirmed occurrences only.
    [Fact]
    public void Mis_reservas_y_las_de_mis_salas()
    {
        var u = DatosReserva.Inicia();
        var d = DatosReserva.Dia();
        DatosReserva.Reserva(1, d, u);
        DatosReserva.Reserva(2, d.AddDays(1), u);
        var jefe = new USUARIO { NOMBRE = "Jefe", EMAIL = DatosReserva.Jefe };
        var r = DatosReserva.Nueva(2, d.AddDays(2), jefe);
        r.CalculaDatos(); r.Guardar();

        // Booking 1, in the room without a manager, reads "A" and booking 2, in the managed room,
        // reads "P"; booking 3 has another requester and is not listed.
        Assert.Equal(new[] { "1 Sala Libre A", "2 Sala Jefa P" }, Filas(RESERVA.Listar_MisReservas(u.EMAIL, null), "idReserva", "DescSala", "Estado"));
        Assert.Equal(new[] { "1 Sala Libre A", "2 Sala Jefa P" }, Filas(RESERVA.Listar_MisReservasV2(u.EMAIL, null), "IdReserva", "DescSala", "Estado"));
        // Only booking 3 appears; booking 2 in the same room is still pending and is left out.
        Assert.Equal(new[] { "3 " + DatosReserva.Jefe }, Filas(RESERVA.Listar_ReservasSalaResponsable(DatosReserva.Jefe, null), "idReserva", "Solicitante"));
        var db = DatosReserva.Db();
        // Marking room 1 as removed takes booking 1 out of the requester's list.
        db.SALA.Single(s => s.ID_SALA == 1).BAJA = true;
        db.SubmitChanges();
        Assert.Equal(new[] { "2" }, Filas(RESERVA.Listar_MisReservas(u.EMAIL, null), "idReserva"));
    }

    // The rooms of the building with their occupation that day; editing an occurrence leaves it out.
    [Fact]
    public void Salas_disponibles()
    {
        var u = DatosReserva.Inicia();
        var d = DatosReserva.Dia();
        var id = DatosReserva.Reserva(1, d, u).ID_RESERVA;
        // Room 2 has no booking that day, so its five occupation columns are empty and leave
        // trailing spaces; room 1 shows the 10:00-11:00 slot as hour and minute numbers.
        Assert.Equal(new[] { "2 Sala Jefa     ", "1 Sala Libre ana@grsalas.test 10 0 11 0" },
            Filas(SALA.ListarSalasDisponibles(1, d), "Codigo", "Descripcion", "Solicitante", "Hora_Ini", "Min_Ini", "Hora_Fin", "Min_Fin"));
        // Skip(1) drops the room 2 row; on the next day room 1 has no occupation.
        Assert.Equal(new[] { "1 Sala Libre" }, Filas(SALA.ListarSalasDisponibles(1, d.AddDays(1)), "Codigo", "Descripcion").Skip(1));

        var cfg = new RALVAVEX.DTO.ConfiguracionGraphDTO { tenantId = "t", clientId = "c", clientSecret = "s", ZonaHoraria = "Europe/Madrid" };
        // This overload returns each room with its hour list; a null list is written as nothing
        // after the code.
        string Horas(int exceptoReserva, int exceptoRepeticion) => string.Join(";", SALA.ListarSalasDisponibles(cfg, 1, d, exceptoReserva, exceptoRepeticion, null, null)
            .Select(s => s.Codigo + " " + string.Join(",", (s.Horas ?? new List<SALA.RETURN_SALAS_RESERVA.HORAS_SALAS_RESERVA>()).Select(h => h.Hora_Ini + "-" + h.Hora_Fin + " " + h.Solicitante))));
        Assert.Equal("2 ;1 10:00-11:00 ana@grsalas.test", Horas(0, 0));
        // Excluding occurrence 1 of the booking under edit leaves room 1 with no hours, so the
        // edit does not clash with itself.
        Assert.Equal("2 ;1 ", Horas(id, 1));
    }
}
