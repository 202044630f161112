/*
 * Drives ClienteGraph's calendar jobs against the in-process tenant kept by Inquilino. Each test
 * first registers a mailbox for the requester and one for the room with Alta, then books through
 * Reservar. It then reads the results back either through ClienteGraph or straight from
 * Inquilino.Eventos. All addresses come from Correo, so each test sees only its own events. Every
 * call builds a new ClienteGraph with the Madrid time zone, so requested wall-clock times show up
 * converted to UTC in the stored events.
 */
using Microsoft.Graph;
using RALVAVEX.DTO;
using RALVAVEX.GraphService;
using RALVAVEX.GraphService.dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// ClienteGraph's jobs against the in-process Office 365 tenant; every test registers its own users and rooms.
public class ClienteGraphTests
{
    /// <summary>
    /// Used by Local and by the recovered-start check to read Madrid wall-clock times; in May and
    /// June Madrid is UTC+2.
    /// </summary>
    static readonly TimeZoneInfo Madrid = TimeZoneInfo.FindSystemTimeZoneById("Europe/Madrid");
    /// <summary>
    /// A new client on every call, with random tenant and client ids. The fixed ZonaHoraria makes a
    /// 09:00 request land as 07:00 UTC in summer, for example 2030-05-06 09:00 becomes
    /// 2030-05-06T07:00:00.
    /// </summary>
    static ClienteGraph Cliente() => new ClienteGraph(new ConfiguracionGraphDTO { tenantId = Guid.NewGuid().ToString(), clientId = Guid.NewGuid().ToString(), clientSecret = "secreto", ZonaHoraria = "Europe/Madrid" });
    /// <summary>
    /// The name is followed by the first eight hex digits of a new Guid, so no two tests share a
    /// mailbox and tenant-wide lookups never see another test's events.
    /// </summary>
    internal static string Correo(string nombre) => nombre + Guid.NewGuid().ToString("N").Substring(0, 8) + "@grsalas.test";
    /// <summary>
    /// Madrid time goes to UTC, then to the test machine's local time, then to a string in the
    /// current culture. This is the form in which ReservasCalendario is expected to give Hora_Ini
    /// and Hora_Fin. For example, 2030-06-03 09:00 Madrid is 07:00 UTC before localising.
    /// </summary>
    static string Local(DateTime madrid) => TimeZoneInfo.ConvertTimeToUtc(madrid, Madrid).ToLocalTime().ToString();

    /// <summary>
    /// The room is registered with capacity 8 and the "Pantalla" resource; InfoSala later reports
    /// these as "8", AudioVisual true and VideoConferencia false.
    /// </summary>
    static (string usuario, string sala) Alta(string nombreSala = "Sala Sur")
    {
        string usuario = Correo("ana"), sala = Correo("sala");
        Inquilino.AltaUsuario(usuario, "Ana");
        Inquilino.AltaSala(sala, nombreSala, 8, "Pantalla", "", "standard");
        return (usuario, sala);
    }

    /// <summary>
    /// Every booking has one required attendee and runs from 09:00 to 10:30. The start is the date
    /// plus a time, while Hora_Fin is a bare time. An empty idEvent creates the event and a
    /// non-empty one updates it. The returned int is not used by these tests.
    /// </summary>
    static Task<int> Reservar(string usuario, string sala, DateTime dia, string idEvent = "", string descripcion = "Comité", PatronRecurrenciaDTO patron = null, string nombreSala = "Sala Sur") =>
        Cliente().SolicitarReservaSala(nombreSala, sala, new List<AsistenteDTO> { new AsistenteDTO { EMAIL_ASISTENTE = "bea@grsalas.test", NOMBRE_ASISTENTE = "Bea", TIPO = "REQUIRED" } },
            new ReservasDTO { Email_Solicitante = usuario, Descripcion = descripcion, Observaciones = "Presupuesto", Solicitante = "Ana", Min_Ini = dia.ToString("yyyy-MM-dd") + "T09:00:00", Hora_Fin = "10:30:00", patronRecurrencia = patron }, idEvent);

    /// <summary>
    /// Tipo "S" is read back as a weekly pattern: four occurrences on Mondays and Wednesdays, every
    /// week. 2030-05-06 is a Monday.
    /// </summary>
    static PatronRecurrenciaDTO Semanal() => new PatronRecurrenciaDTO { tipo = "S", interval = 1, numeroRepeticiones = 4, daysOfWeek = new List<string> { "Monday", "Wednesday" } };

    [Fact]
    public async Task InfoSala_LeeLaSalaDelInquilino()
    {
        var (_, sala) = Alta("Sala Norte");
        var info = await Cliente().InfoSala(sala);
        // Capacidad comes back as the string "8". MensajeError is null when the room is found.
        Assert.Equal(("8", "Sala Norte", true, false, true, null), (info.Capacidad, info.NombreSala, info.AudioVisual, info.VideoConferencia, info.Reservable, info.MensajeError));
        // A mailbox that was never registered gives a message in MensajeError rather than an
        // exception.
        Assert.Equal("Sala no encontrada", (await Cliente().InfoSala(Correo("nada"))).MensajeError);
    }

    [Fact]
    public async Task SolicitarReservaSala_CreaElEventoYConIdEventLoActualiza()
    {
        var (usuario, sala) = Alta();
        // One weekly series creates one event on the requester's calendar, so Single does not
        // throw.
        await Reservar(usuario, sala, new DateTime(2030, 5, 6), patron: Semanal());
        var ev = Inquilino.Eventos(usuario).Single();
        Assert.Equal(("Comité", "2030-05-06T07:00:00.0000000", "2030-05-06T08:30:00.0000000", "Sala Sur"), (ev.Subject, ev.Start.DateTime, ev.End.DateTime, ev.Location.DisplayName));
        Assert.Contains("Reserva de sala: Sala Sur", ev.Body.Content);
        // The room is the first attendee, ahead of the attendee passed to Reservar.
        Assert.Equal(new[] { sala, "bea@grsalas.test" }, ev.Attendees.Select(a => a.EmailAddress.Address));
        Assert.Equal((RecurrencePatternType.Weekly, 4, "Monday,Wednesday"), (ev.Recurrence.Pattern.Type.Value, ev.Recurrence.Range.NumberOfOccurrences.Value, string.Join(",", ev.Recurrence.Pattern.DaysOfWeek)));

        // Passing ev.Id updates the event in place. No pattern is given here, and the checks that
        // follow cover only id, subject, start and body.
        await Reservar(usuario, sala, new DateTime(2030, 5, 7), ev.Id, "Comité aplazado");
        var cambiado = Inquilino.Eventos(usuario).Single();
        // Same Id, new subject and start (the 7th at 07:00 UTC). The body text is kept from the
        // first save.
        Assert.Equal((ev.Id, "Comité aplazado", "2030-05-07T07:00:00.0000000", ev.Body.Content), (cambiado.Id, cambiado.Subject, cambiado.Start.DateTime, cambiado.Body.Content));

        // an unknown requester, or an event that is not there to update, is an error, not a booking
        await Assert.ThrowsAnyAsync<Exception>(() => Reservar(Correo("nadie"), sala, new DateTime(2030, 5, 8)));
        await Assert.ThrowsAnyAsync<Exception>(() => Reservar(usuario, sala, new DateTime(2030, 5, 8), "inexistente"));
    }

    [Fact]
    public async Task ReservasDeSalas_PorDiaEntreFechasYParaElInforme()
    {
        var (usuario, salaA) = Alta();
        var salaB = Correo("salab");
        Inquilino.AltaSala(salaB, "Sala Este", 4, "", "", "standard");
        await Reservar(usuario, salaA, new DateTime(2030, 6, 3));
        await Reservar(usuario, salaB, new DateTime(2030, 6, 4), nombreSala: "Sala Este");
        // Same day and room as the previous booking, but with an empty room name, so the event has
        // an empty location.
        await Reservar(usuario, salaB, new DateTime(2030, 6, 4), nombreSala: "");

        // Only the 2030-06-03 booking belongs to the first room on that day.
        var dia = (await Cliente().ReservasCalendario(new DateTime(2030, 6, 3), salaA)).Single();
        Assert.Equal((usuario, Local(new DateTime(2030, 6, 3, 9, 0, 0)), Local(new DateTime(2030, 6, 3, 10, 30, 0))), (dia.Email_Solicitante, dia.Hora_Ini, dia.Hora_Fin));
        Assert.Empty(await Cliente().ReservasCalendario(new DateTime(2030, 6, 4), salaA));
        // the booking with no room name (empty location) is left out
        Assert.Single(await Cliente().ReservasCalendarioEntreDosFechas(new DateTime(2030, 6, 1), new DateTime(2030, 6, 30), salaB));
        // There are three bookings across the two rooms on June 3 and 4. A count of 2 means the
        // report, too, leaves out the one with an empty location.
        var informe = await Cliente().ListarReservasParaInformeExcel(new DateTime(2030, 6, 3), new DateTime(2030, 6, 4), new List<string> { salaA, salaB });
        Assert.Equal(2, informe.Count);

        // a day with more bookings than one result page holds
        for (int i = 0; i < 11; i++) await Reservar(usuario, salaA, new DateTime(2030, 6, 10));
        Assert.Equal(11, (await Cliente().ReservasCalendario(new DateTime(2030, 6, 10), salaA)).Count);
        // With the same date at both ends, the range must still cover the whole day and all 11
        // events across pages.
        Assert.Equal(11, (await Cliente().ReservasCalendarioEntreDosFechas(new DateTime(2030, 6, 10), new DateTime(2030, 6, 10), salaA)).Count);
    }

    [Fact]
    public async Task Listar_MisReservas365_DevuelveLasProximasDeVariasPaginas()
    {
        var (usuario, sala) = Alta();
        // Eleven bookings on the next eleven days, plus one three days in the past.
        for (int i = 1; i <= 11; i++) await Reservar(usuario, sala, DateTime.Today.AddDays(i));
        await Reservar(usuario, sala, DateTime.Today.AddDays(-3));
        var mias = (await Cliente().Listar_MisReservas365(usuario)).ReservasDTO;
        // Exactly eleven distinct ids: the past booking is not returned and no event repeats
        // across result pages.
        Assert.Equal(11, mias.Select(r => r.IdEvento).Distinct().Count());
        Assert.All(mias, r => Assert.Equal(("Sala Sur", usuario), (r.NombreSala, r.Email_Solicitante)));
    }

    [Fact]
    public async Task RecuperarReserva365_TraeAsistentesSinLaSalaYLaRepeticion()
    {
        var (usuario, sala) = Alta();
        await Reservar(usuario, sala, new DateTime(2030, 5, 6), patron: Semanal());
        var id = Inquilino.Eventos(usuario).Single().Id;
        // Reads the weekly series back by event id and requester mailbox.
        var r = await Cliente().RecuperarReserva365(id, usuario);
        // Fecha plus HoraInicio parses with an unspecified kind, so ConvertTime reads it as
        // machine-local time. Converted to Madrid it must be 09:00, the time requested.
        Assert.Equal(("Comité", "Sala Sur", new TimeSpan(9, 0, 0)), (r.Descripcion, r.NombreSala, TimeZoneInfo.ConvertTime(DateTime.Parse(r.Fecha) + r.HoraInicio, Madrid).TimeOfDay));
        // Only the booked attendee is returned: the room's own attendee entry is dropped.
        Assert.Equal("bea@grsalas.test|REQUIRED", string.Join(";", r.asistentes.Select(a => a.EMAIL_ASISTENTE + "|" + a.TIPO)));
        Assert.True(r.Recurrencia);
        Assert.Equal(("S", 1, 4, "Monday,Wednesday"), (r.patronRecurrencia.tipo, r.patronRecurrencia.interval, r.patronRecurrencia.numeroRepeticiones, string.Join(",", r.patronRecurrencia.daysOfWeek)));
        // saved back with the pattern it was read with, the series stays weekly
        await Reservar(usuario, sala, new DateTime(2030, 5, 6), id, patron: r.patronRecurrencia);
        Assert.Equal(RecurrencePatternType.Weekly, Inquilino.Eventos(usuario).Single().Recurrence.Pattern.Type);

        // a daily series every 2 days, 3 occurrences from 2027-02-09, ends on its last occurrence
        await Reservar(usuario, sala, new DateTime(2027, 2, 9), "", "Diaria", new PatronRecurrenciaDTO { tipo = "D", interval = 2, numeroRepeticiones = 3 });
        // The mailbox still holds the weekly series, so the new event is picked by its subject.
        var diaria = await Cliente().RecuperarReserva365(Inquilino.Eventos(usuario).Single(e => e.Subject == "Diaria").Id, usuario);
        // Every 2 days, three times from 2027-02-09 gives the 9th, 11th and 13th, so FechaFin is
        // the 13th.
        Assert.Equal(("D", new DateTime(2027, 2, 13)), (diaria.patronRecurrencia.tipo, DateTime.Parse(diaria.FechaFin)));
    }

    [Fact]
    public async Task DeleteEvent365_BorraElEvento()
    {
        var (usuario, sala) = Alta();
        await Reservar(usuario, sala, new DateTime(2030, 5, 6));
        var id = Inquilino.Eventos(usuario).Single().Id;
        // Deleting from the requester's calendar also removes the copy in the room's calendar.
        await Cliente().DeleteEvent365(id, usuario);
        Assert.Empty(Inquilino.Eventos(usuario));
        Assert.Empty(Inquilino.Eventos(sala));
        // deleting it again fails: the event is gone
        await Assert.ThrowsAnyAsync<Exception>(() => Cliente().DeleteEvent365(id, usuario));
    }
}
