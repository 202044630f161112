/*
 * Changes and deletes bookings, deactivates rooms and buildings, and checks both the database rows
 * and the mails each operation sends. Correos keeps a static cursor into Host.Correos and returns
 * only the mails that are new. Each one is reduced to subject, recipients and calendar method plus
 * start, so tests call it after setup to skip the setup mails. Serie builds a weekly
 * three-occurrence booking. Mueve reloads a booking and moves one occurrence through
 * GuardarRepeticion. Users, rooms, days and addresses come from DatosReserva.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using RALVAVEX.GRSalas.BC;
using Xunit;

// Modify and delete bookings (one occurrence or the whole booking) and deactivate rooms and buildings,
// as the web front end calls them; each checks the database and the mails (subject | recipients | METHOD DTSTART).
public class ReservaCambiosTests
{
    /// <summary>
    /// How many of Host.Correos have already been returned. It is shared by every test in the
    /// class.
    /// </summary>
    static int vistos;
    // The mails that arrived since the last call.
    public static List<string> Correos()
    {
        var cs = Host.Correos();
        // Fewer mails than already seen means the list was emptied, so counting starts again from
        // zero.
        if (cs.Count < vistos) vistos = 0;
        var r = cs.Skip(vistos).Select(c =>
        {
            // Several matches of one header, such as one recipient line per address, are joined
            // with commas. Trim drops the carriage return that the multiline $ leaves before \n.
            string C(string re) => string.Join(",", Regex.Matches(c, re).Cast<Match>().Select(m => m.Groups[1].Value.Trim()));
            // A mail with no calendar part gives empty METHOD and DTSTART, so the line ends in "|"
            // followed by two spaces, as in the expected strings.
            return C(@"(?m)^Subject: (.*)$") + " | " + C(@"(?m)^X-RcptTo: (.*)$") + " | " + C(@"(?m)^METHOD:(.*)$") + " " + C(@"(?m)^DTSTART;[^:]*:(.*)$");
        }).ToList();
        vistos = cs.Count;
        return r;
    }
    // Room and slot as the subjects write them.
    public static string Hueco(string sala, DateTime d, int h) => $"Sede Central {sala} {d.ToString(new CultureInfo("es-ES").DateTimeFormat.LongDatePattern)} {h:00}:00 - {h + 1:00}:00";
    /// <summary>
    /// The start in the basic calendar form: the date followed by T100000 for h = 10.
    /// </summary>
    static string Ics(DateTime d, int h) => d.ToString("yyyyMMdd") + $"T{h:00}0000";
    const string Ana = "ana@grsalas.test", Eva = "eva@grsalas.test", L = "Sala Libre";

    // Weekly, three times, in room `sala`, each occurrence with the attendee.
    public static RESERVA Serie(int sala, USUARIO u)
    {
        var r = DatosReserva.Nueva(sala, DatosReserva.Dia(), u);
        // CalculaDatos builds the three occurrences from INTERVALO and REPETICIONES; the attendee
        // is then added to each one.
        r.INTERVALO = 7; r.REPETICIONES = 3; r.CalculaDatos();
        foreach (var x in r.RESERVA_REPETICION) x.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = DatosReserva.Asistente, NOMBRE_ASISTENTE = "Luis" });
        r.Guardar();
        // Discards the creation mails, so a test sees only what its own change sends.
        Correos();
        return r;
    }

    static void Mueve(int idReserva, int idRepeticion, int hora, string asistente = null, string solicitante = null)
    {
        var r = new RESERVA(idReserva);
        var rep = r.ObtenerRepeticion(idRepeticion);
        // The occurrence always lasts exactly one hour from the given hour.
        rep.HORA_INI = new TimeSpan(hora, 0, 0); rep.HORA_FIN = new TimeSpan(hora + 1, 0, 0);
        if (asistente != null) rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = asistente, NOMBRE_ASISTENTE = "Eva" });
        if (solicitante != null) r.EMAIL_SOLICITANTE = solicitante;
        r.GuardarRepeticion(rep);
    }

    [Fact]
    public void GuardarRepeticion_cambia_hora_y_asistentes()
    {
        var u = DatosReserva.Inicia();
        var r = Serie(1, u);
        var d = DatosReserva.Dia().AddDays(7);
        // Only the second occurrence, a week after the first, moves to 12:00 and gains the extra
        // attendee.
        Mueve(r.ID_RESERVA, 2, 12, Eva);

        var reps = DatosReserva.Db().RESERVA_REPETICION.OrderBy(x => x.ID_REPETICION).ToList();
        // The first and third occurrences keep 10:00.
        Assert.Equal(new[] { 10, 12, 10 }, reps.Select(x => x.HORA_INI.Hours));
        Assert.Equal(new[] { Eva, DatosReserva.Asistente }, reps[1].RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Select(a => a.EMAIL_ASISTENTE).OrderBy(e => e));
        // The order is fixed: room cancellation and new room booking to the requester, the meeting
        // request to everyone at the new time, and then the resource cancellation and request to
        // DatosReserva.Tecnico.
        Assert.Equal(new[] {
            $"Cancelación de reserva de sala: {Hueco(L, d, 10)} | {Ana} |  ",
            $"Reserva de sala: {Hueco(L, d, 12)} | {Ana} |  ",
            $"Convocatoria de reunión: Comité | {Ana}, {Eva}, {DatosReserva.Asistente} | REQUEST {Ics(d, 12)}",
            $"Cancelación de recurso en la sala: {Hueco(L, d, 10)} | {DatosReserva.Tecnico} |  ",
            $"Solicitud de recurso en la sala: {Hueco(L, d, 12)} | {DatosReserva.Tecnico} |  " }, Correos());
    }

    // The old occurrence is found by its ID_REPETICION, also once an earlier one was deleted; the kept attendees get the moved meeting.
    [Fact]
    public void GuardarRepeticion_tras_borrar_una_anterior()
    {
        var u = DatosReserva.Inicia();
        var r = Serie(1, u);
        // Fourteen days on is the third occurrence.
        var d = DatosReserva.Dia().AddDays(14);
        r.BorrarRepeticion(RESERVA.ObtenerRepeticion(r.ID_RESERVA, 1));
        Correos();
        // Occurrence 3 is addressed by its ID_REPETICION, not by its position, after occurrence 1
        // was deleted.
        Mueve(r.ID_RESERVA, 3, 15);
        Assert.Equal(new[] { $"Cancelación de reserva de sala: {Hueco(L, d, 10)} | {Ana} |  ", $"Reserva de sala: {Hueco(L, d, 15)} | {Ana} |  ",
            $"Convocatoria de reunión: Comité | {Ana}, {DatosReserva.Asistente} | REQUEST {Ics(d, 15)}",
            $"Cancelación de recurso en la sala: {Hueco(L, d, 10)} | {DatosReserva.Tecnico} |  ",
            $"Solicitud de recurso en la sala: {Hueco(L, d, 15)} | {DatosReserva.Tecnico} |  " }, Correos());
        // The meeting's UID joins the booking id and the occurrence id, so the request updates
        // occurrence 3's meeting.
        Assert.Contains($"UID:{r.ID_RESERVA}--3", Host.Correos().Last(c => c.Contains("METHOD:REQUEST")));
        Mueve(r.ID_RESERVA, 3, 15, solicitante: "otro@grsalas.test");
        // With the same slot and a new requester, the room booking mail goes to the new requester.
        Assert.Contains($"Reserva de sala: {Hueco(L, d, 15)} | otro@grsalas.test |  ", Correos());
    }

    // A kept occurrence whose date moves is cancelled and announced again, whether the edit drops or adds occurrences.
    [Fact]
    public void Guardar_con_otras_repeticiones_avisa_de_la_movida()
    {
        var u = DatosReserva.Inicia();
        int id = Serie(1, u).ID_RESERVA;
        var d = DatosReserva.Dia();
        List<string> Edita(int intervalo, int veces)
        {
            var r = new RESERVA(id);
            // The occurrences are cleared and rebuilt from the new interval and count before
            // saving.
            r.INTERVALO = intervalo; r.REPETICIONES = veces; r.RESERVA_REPETICION.Clear(); r.CalculaDatos();
            r.Guardar();
            // "eserva de sala" matches both "Reserva de sala" and "Cancelación de reserva de
            // sala", keeping only the room mails.
            return Correos().Where(c => c.Contains("eserva de sala")).ToList();
        }
        string Cancela(int dias) => $"Cancelación de reserva de sala: {Hueco(L, d.AddDays(dias), 10)} | {Ana} |  ";
        string Reserva(int dias) => $"Reserva de sala: {Hueco(L, d.AddDays(dias), 10)} | {Ana} |  ";
        // Weekly three times, to every 3 days twice: the second moves, the third goes.
        Assert.Equal(new[] { Cancela(7), Reserva(3), Cancela(14) }, Edita(3, 2));
        Assert.Equal(new[] { d, d.AddDays(3) }, DatosReserva.Db().RESERVA_REPETICION.OrderBy(x => x.ID_REPETICION).Select(x => x.FECHA));
        // Then every 2 days three times: the second moves, a third comes.
        Assert.Equal(new[] { Cancela(3), Reserva(2), Reserva(4) }, Edita(2, 3));
    }

    [Fact]
    public void Guardar_cambia_asistentes()
    {
        var u = DatosReserva.Inicia();
        var r = DatosReserva.Reserva(1, DatosReserva.Dia(), u);
        Correos();
        r = new RESERVA(r.ID_RESERVA);
        r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Clear();
        r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Add(new RESERVA_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = Eva, NOMBRE_ASISTENTE = "Eva" });
        // Replacing the booking-level attendees also replaces those on its single occurrence, as
        // the two table checks show.
        r.Guardar();

        var db = DatosReserva.Db();
        Assert.Equal(Eva, db.RESERVA_CONVOCATORIA_ASISTENTE.Single().EMAIL_ASISTENTE);
        Assert.Equal(Eva, db.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Single().EMAIL_ASISTENTE);
        var d = Ics(DatosReserva.Dia(), 10);
        // The cancellation goes to the removed attendee, and the new request to the requester and
        // the new attendee.
        Assert.Equal(new[] { $"Cancelada: Convocatoria de reunión: Comité | {DatosReserva.Asistente}, {DatosReserva.Asistente} | CANCEL {d}",
            $"Convocatoria de reunión: Comité | {Ana}, {Eva} | REQUEST {d}" }, Correos());
    }

    // Each deletion mails the cancellations of the occurrence deleted (also the first, and the last once another is gone).
    [Fact]
    public void BorrarRepeticion_cancela_la_borrada()
    {
        var u = DatosReserva.Inicia();
        var r = Serie(1, u);
        foreach (var n in new[] { 1, 3 })
        {
            r.BorrarRepeticion(RESERVA.ObtenerRepeticion(r.ID_RESERVA, n));
            // n = 1 is the first day and n = 3 is fourteen days later.
            var d = DatosReserva.Dia().AddDays(7 * (n - 1));
            Assert.Equal(new[] { $"Cancelación de reserva de sala: {Hueco(L, d, 10)} | {Ana} |  ",
                $"Cancelada: Convocatoria de reunión: Comité | {Ana}, {DatosReserva.Asistente} | CANCEL {Ics(d, 10)}",
                $"Cancelación de recurso en la sala: {Hueco(L, d, 10)} | {DatosReserva.Tecnico} |  " }, Correos());
        }
        var db = DatosReserva.Db();
        // Only occurrence 2 remains, and REPETICIONES drops to match.
        Assert.Equal(2, db.RESERVA_REPETICION.Single().ID_REPETICION);
        Assert.Equal(1, db.RESERVA.Single().REPETICIONES);
    }

    // The resource-type manager prefers English; the requester's request keeps its own language after the deletion,
    // also when another request, on its own thread and with an English session, deletes an occurrence meanwhile.
    [Fact]
    public void BorrarRepeticion_deja_el_idioma_de_la_sesion()
    {
        var u = DatosReserva.Inicia();
        var r = Serie(1, u);
        var db = DatosReserva.Db();
        db.IDIOMA.InsertAllOnSubmit(new[] { new IDIOMA { ID_IDIOMA = 1, DESC_IDIOMA = "Español", CULTURA = "es-ES" }, new IDIOMA { ID_IDIOMA = 2, DESC_IDIOMA = "English", CULTURA = "en-GB" } });
        // Preferences give DatosReserva.Tecnico language 2, so that recipient's mail uses the
        // English date.
        db.PREFERENCIAS.InsertOnSubmit(new PREFERENCIAS { EMAIL_USUARIO = DatosReserva.Tecnico, ID_EDIFICIO = 1, ID_SALA = 1, ID_TIME_ZONE = 1, ID_IDIOMA = 2 });
        db.SubmitChanges();
        // The resource class's culture is a non-public static property, read by reflection to see
        // which culture remains set.
        var cultura = typeof(RESERVA).Assembly.GetType("RALVAVEX.GRSalas.BC.Resources.Resource").GetProperty("Culture", BindingFlags.NonPublic | BindingFlags.Static);
        r.BorrarRepeticion(RESERVA.ObtenerRepeticion(r.ID_RESERVA, 1));
        Assert.EndsWith($"{DatosReserva.Dia().ToString(new CultureInfo("en-GB").DateTimeFormat.LongDatePattern)} 10:00 - 11:00 | {DatosReserva.Tecnico} |  ", Correos().Last());
        Assert.Equal("es-ES", ((CultureInfo)cultura.GetValue(null)).Name);

        var ctx = HttpContext.Current;
        // A second thread shares the same HttpContext with an English session and deletes
        // occurrence 3; Join waits for it to finish.
        var otra = new Thread(() => { HttpContext.Current = ctx; ctx.Session["IDIOMA"] = "en-GB"; r.BorrarRepeticion(RESERVA.ObtenerRepeticion(r.ID_RESERVA, 3)); });
        otra.Start();
        otra.Join();
        // Removes the session key so the later checks see the default language again.
        ctx.Session.Remove("IDIOMA");
        Assert.Equal(3, Correos().Count);
        Assert.Equal("es-ES", ((CultureInfo)cultura.GetValue(null)).Name);
    }

    // Removing a resource from an occurrence: the room manager is told which resource went, and each remaining
    // type's manager is told of that type.
    [Fact]
    public void Cancelacion_de_recursos_nombra_cada_recurso()
    {
        var u = DatosReserva.Inicia();
        var db = DatosReserva.Db();
        db.TIPO_RECURSO.InsertOnSubmit(new TIPO_RECURSO { DESC_TIPO_RECURSO = "Pantalla" });
        db.SubmitChanges();
        db.SALA_TIPO_RECURSO.InsertOnSubmit(new SALA_TIPO_RECURSO { ID_SALA = 2, ID_TIPO_RECURSO = 2, EMAIL_RESPONSABLE = Eva });
        db.SubmitChanges();
        var r = DatosReserva.Nueva(2, DatosReserva.Dia(), u);
        r.RESERVA_TIPO_RECURSO.Add(new RESERVA_TIPO_RECURSO { ID_TIPO_RECURSO = 2 });
        r.CalculaDatos();
        r.Guardar();
        Correos();
        var rep = RESERVA.ObtenerRepeticion(r.ID_RESERVA, 1);
        rep.RESERVA.EnviaMailResponsableTipoRecursoCancelacion(rep.RESERVA, rep, rep.RESERVA.RESERVA_TIPO_RECURSO.Where(t => t.ID_TIPO_RECURSO == 2).ToList());
        // The last three mails, each as its first recipient and the resource-type name after
        // "Recurso cancelado:"; the lazy \r?$ keeps the carriage return out.
        var correos = Host.Correos().Skip(Host.Correos().Count - 3).Select(c => Regex.Match(c, @"(?m)^X-RcptTo: (.*?)\r?$").Groups[1].Value + ": "
            + Regex.Match(c, @"Recurso cancelado: (\w+)").Groups[1].Value);
        Assert.Equal(new[] { DatosReserva.Jefe + ": Pantalla", DatosReserva.Tecnico + ": Proyector", Eva + ": Pantalla" }, correos);
    }

    [Fact]
    public void Borrar_en_sala_con_responsable()
    {
        var u = DatosReserva.Inicia();
        // Room 2 has a manager, DatosReserva.Jefe, who also receives the cancellation.
        var r = DatosReserva.Reserva(2, DatosReserva.Dia(), u);
        Correos();
        new RESERVA(r.ID_RESERVA).Borrar();
        var db = DatosReserva.Db();
        // Borrar removes the booking together with its occurrences.
        Assert.Empty(db.RESERVA);
        Assert.Empty(db.RESERVA_REPETICION);
        var h = Hueco("Sala Jefa", DatosReserva.Dia(), 10);
        Assert.Equal(new[] { $"Cancelación de reserva de sala: {h} | {Ana} |  ", $"Cancelación de reserva de sala: {h} | {DatosReserva.Jefe} |  " }, Correos());
    }

    // A room with bookings cannot be deleted: SALA.Borrar deactivates it; then the building is deactivated with its rooms.
    [Fact]
    public void Baja_de_sala_y_de_edificio()
    {
        var u = DatosReserva.Inicia();
        DatosReserva.Reserva(1, DatosReserva.Dia(), u);
        DatosReserva.Reserva(2, DatosReserva.Dia(), u);
        // The mail count before the deactivation, so the mail at index antes is the first one the
        // deactivation sent.
        int antes = Host.Correos().Count;
        Correos();
        new SALA(1).Borrar();
        // Room 1, which has a booking, is deactivated; room 2 is left as it was.
        Assert.Equal(new[] { true, false }, DatosReserva.Db().SALA.OrderBy(s => s.ID_SALA).Select(s => s.BAJA));
        var d = DatosReserva.Dia();
        Assert.Equal(new[] { $"Cancelación de reserva de sala: {Hueco(L, d, 10)} | {Ana} |  ",
            $"Cancelada: Convocatoria de reunión: Comité | {Ana}, {DatosReserva.Asistente} | CANCEL {Ics(d, 10)}",
            $"Cancelación de recurso en la sala: {Hueco(L, d, 10)} | {DatosReserva.Tecnico} |  " }, Correos());
        Assert.Contains("Motivo: la sala ha sido dada de baja", Host.Correos()[antes]);

        // Deactivating the building also deactivates every room in it.
        new EDIFICIO(1).Baja();
        var db = DatosReserva.Db();
        Assert.True(db.EDIFICIO.Single().BAJA);
        Assert.All(db.SALA, s => Assert.True(s.BAJA));
        var jefa = Hueco("Sala Jefa", d, 10);
        // After the first three new mails, the remaining ones are the two cancellations for the
        // room-2 booking.
        Assert.Equal(new[] { $"Cancelación de reserva de sala: {jefa} | {Ana} |  ", $"Cancelación de reserva de sala: {jefa} | {DatosReserva.Jefe} |  " }, Correos().Skip(3));
    }
}
