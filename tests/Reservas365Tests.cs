/*
 * Runs the BC's Office 365 path end to end: each test registers a user and rooms in the in-process
 * tenant, saves bookings with Guardar365, then checks both the database rows and the calendar
 * events the tenant holds. Settings come from the configuration file: the connection string, the
 * Graph credentials and time zone, and the key file that encrypts approval links. Inicia must run
 * first in each test, as Sala puts rooms in building 1 and Reserva books for the user it signs in.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Microsoft.Graph;
using RALVAVEX.DTO;
using RALVAVEX.GraphService.dto;
using RALVAVEX.GRSalas.BC;
using Xunit;

// Office 365 bookings through the BC: users and rooms registered in the in-process tenant, rooms and bookings in the database.
public class Reservas365Tests
{
    /// <summary>
    /// The weekly pattern starts on this Monday, so with Monday and Wednesday set the four
    /// occurrences fall on two Mondays and two Wednesdays.
    /// </summary>
    static readonly DateTime Lunes = new DateTime(2030, 5, 6);
    static string Conex => ConfigurationManager.ConnectionStrings["conex"].ToString();
    static ConfiguracionGraphDTO Config() => new ConfiguracionGraphDTO { tenantId = ConfigurationManager.AppSettings["GraphTenantId"], clientId = ConfigurationManager.AppSettings["GraphClientId"],
        clientSecret = ConfigurationManager.AppSettings["GraphClientSecret"], ZonaHoraria = ConfigurationManager.AppSettings["GraphZonaHoraria"] };

    // Signed-in user registered in the tenant, one building in a +01:00 zone.
    static string Inicia()
    {
        var email = Host.Inicia(ClienteGraphTests.Correo("ana")).EMAIL;
        Inquilino.AltaUsuario(email, "Ana");
        // The stored zone has the same +0100 offset on both sides and no daylight rule; the
        // building saved next refers to it through ID_TIME_ZONE 1.
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nBEGIN:STANDARD\r\nDTSTART:16010101T000000\r\nTZOFFSETFROM:+0100\r\nTZOFFSETTO:+0100\r\nEND:STANDARD\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1 }.Guardar();
        return email;
    }

    static SALA Sala(string nombre, bool baja = false, string responsable = null)
    {
        // The room's account is registered in the tenant with the same name and capacity as the
        // stored row; baja and responsable decide removal and approval.
        var s = new SALA { DESC_SALA = nombre, ID_EDIFICIO = 1, TIPO_SALA = 'S', CAPACIDAD = 8, RESERVABLE = true, BAJA = baja, CUENTA_OFFICE = ClienteGraphTests.Correo("sala"), LOGIN_CUENTA = "pc-sala", EMAIL_RESPONSABLE = responsable };
        Inquilino.AltaSala(s.CUENTA_OFFICE, nombre, 8, "Pantalla", "", "standard");
        s.Guardar();
        return s;
    }

    // Weekly on Monday and Wednesday, 4 times, 09:00-10:30, the room taken from a context as the BC does; Bea invited if convocada.
    static RESERVA Reserva(SALA sala, string email, bool convocada = false)
    {
        var db = new DataLinqDataContext(Conex);
        var r = new RESERVA { FECHA_INI = Lunes, HORA_INI = new TimeSpan(9, 0, 0), HORA_FIN = new TimeSpan(10, 30, 0), DESCRIPCION = "Comité", OBSERVACIONES = "Presupuesto",
            EMAIL_SOLICITANTE = email, NOMBRE_SOLICITANTE = "Ana", EMAIL_PETICIONARIO = email, NOMBRE_PETICIONARIO = "Ana", TIPO_FRECUENCIA = 'S', INTERVALO = 1, REPETICIONES = 4,
            DIAS_SEMANA_MO = true, DIAS_SEMANA_TU = false, DIAS_SEMANA_WE = true, DIAS_SEMANA_TH = false, DIAS_SEMANA_FR = false, DIAS_SEMANA_SA = false, DIAS_SEMANA_SU = false };
        r.SALA = db.SALA.Single(s => s.ID_SALA == sala.ID_SALA);
        // CalculaDatos must run before attendees are added, as it builds the RESERVA_REPETICION
        // rows the loop below fills.
        r.CalculaDatos();
        if (!convocada) return r;
        // The attendee is held once for the booking and once for each occurrence.
        r.RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA();
        r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Add(new RESERVA_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "bea@grsalas.test", NOMBRE_ASISTENTE = "Bea" });
        foreach (var rep in r.RESERVA_REPETICION) rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "bea@grsalas.test", NOMBRE_ASISTENTE = "Bea" });
        return r;
    }

    // The stored occurrences as "id state start-end".
    static string Ocurrencias(int id) => string.Join(" ", new DataLinqDataContext(Conex).RESERVA_REPETICION.Where(x => x.ID_RESERVA == id).OrderBy(x => x.ID_REPETICION)
        .ToList().Select(x => $"{x.ID_REPETICION} {x.ESTADO} {x.HORA_INI:hh\\:mm}-{x.HORA_FIN:hh\\:mm}"));

    /// <summary>
    /// Always sends one required attendee and the requester's email; an empty idEvent creates a new
    /// event, while an event id updates that event and the stored booking. The "clave2" value is
    /// the one that appears as the PC password in the requester's mail.
    /// </summary>
    static void Guardar365(RESERVA r, string idEvent = "", bool teams = false) =>
        r.Guardar365(new List<AsistenteDTO> { new AsistenteDTO { EMAIL_ASISTENTE = "bea@grsalas.test", NOMBRE_ASISTENTE = "Bea", TIPO = "REQUIRED" } },
            r.EMAIL_SOLICITANTE, Config(), "clave", "clave2", "pc-sala", r.SALA.DESC_SALA, idEvent, "", teams);

    [Fact]
    public void RecuperaInfoSala_LeeLaSalaDeOffice365()
    {
        Inicia();
        var info = new SALA().RecuperaInfoSala(Sala("Sala Norte").CUENTA_OFFICE);
        // Capacity comes back as text, with the tenant's display name and flags; MensajeError
        // stays null on success.
        Assert.Equal(("8", "Sala Norte", true, false, true, null), (info.Capacidad, info.NombreSala, info.AudioVisual, info.VideoConferencia, info.Reservable, info.MensajeError));
    }

    [Fact]
    public void Guardar365_CreaElEventoConTeamsYConIdEventActualizaEventoYFila()
    {
        var email = Inicia();
        var sala = Sala("Sala Sur");
        var r = Reserva(sala, email, convocada: true);
        Guardar365(r, teams: true);
        // Guardar365 fills ID_RESERVA on the object, matching the only stored booking.
        Assert.Equal(r.ID_RESERVA, new DataLinqDataContext(Conex).RESERVA.Single().ID_RESERVA);
        // No manager, so all four occurrences are stored confirmed at 09:00-10:30.
        Assert.Equal("1 A 09:00-10:30 2 A 09:00-10:30 3 A 09:00-10:30 4 A 09:00-10:30", Ocurrencias(r.ID_RESERVA));
        var ev = Inquilino.Eventos(email).Single();
        // The event's start and end are two hours earlier than the booked 09:00-10:30; with Teams
        // the location puts the meeting text before the room name.
        Assert.Equal(("Comité", "2030-05-06T07:00:00.0000000", "2030-05-06T08:30:00.0000000", "Reunión de Microsoft Teams; Sala Sur", true),
            (ev.Subject, ev.Start.DateTime, ev.End.DateTime, ev.Location.DisplayName, ev.IsOnlineMeeting));
        // The room's account is invited first, then the attendee.
        Assert.Equal(new[] { sala.CUENTA_OFFICE, "bea@grsalas.test" }, ev.Attendees.Select(a => a.EmailAddress.Address));
        Assert.Equal((RecurrencePatternType.Weekly, 4, "Monday,Wednesday"), (ev.Recurrence.Pattern.Type.Value, ev.Recurrence.Range.NumberOfOccurrences.Value, string.Join(",", ev.Recurrence.Pattern.DaysOfWeek)));
        // Only the requester is mailed, with the room, the hours and the PC password passed in.
        var correo = Host.Correos().Single();
        Assert.Contains("X-RcptTo: " + email, correo);
        Assert.Contains("Reserva de sala: Sala Sur. ", correo);
        Assert.Contains("09:00 - 10:30", correo);
        Assert.Contains("Password Pc Sala: clave2", correo);

        r = new RESERVA(r.ID_RESERVA);
        r.DESCRIPCION = "Comité aplazado";
        r.HORA_INI = new TimeSpan(11, 0, 0);
        r.HORA_FIN = new TimeSpan(12, 0, 0);
        // Read once before the update, so the list read after it is taken as the update's mails.
        ReservaCambiosTests.Correos();
        Guardar365(r, ev.Id, true);
        // Without a room manager the requester is told of the new hours, the attendee gets the meeting at them.
        var correos = ReservaCambiosTests.Correos();
        // The requester gets the moved slot, built by Hueco from room, day and start hour.
        Assert.Contains($"Reserva de sala: {ReservaCambiosTests.Hueco("Sala Sur", Lunes, 11)} | {email} |  ", correos);
        Assert.Contains($"Convocatoria de reunión: Comité aplazado | {email}, bea@grsalas.test | REQUEST 20300506T110000", correos);
        var cambiado = Inquilino.Eventos(email).Single();
        // The event id is kept, so the existing event is updated, its start moving to 09:00 for
        // the 11:00 booking.
        Assert.Equal((ev.Id, "Comité aplazado", "2030-05-06T09:00:00.0000000"), (cambiado.Id, cambiado.Subject, cambiado.Start.DateTime));
        var fila = new DataLinqDataContext(Conex).RESERVA.Single(x => x.ID_RESERVA == r.ID_RESERVA);
        Assert.Equal(("Comité aplazado", new TimeSpan(11, 0, 0)), (fila.DESCRIPCION, fila.HORA_INI));
        Assert.Equal("1 A 11:00-12:00 2 A 11:00-12:00 3 A 11:00-12:00 4 A 11:00-12:00", Ocurrencias(r.ID_RESERVA));
        // Exactly one attendee row per occurrence after the update, so saving again does not
        // duplicate them.
        Assert.Equal("1 2 3 4", string.Join(" ", new DataLinqDataContext(Conex).RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(a => a.EMAIL_ASISTENTE == "bea@grsalas.test").Select(a => a.ID_REPETICION).OrderBy(i => i)));

        // An update without a convocation drops the stored one.
        r = new RESERVA(r.ID_RESERVA);
        r.RESERVA_CONVOCATORIA = null;
        Guardar365(r, ev.Id, true);
        Assert.Empty(new DataLinqDataContext(Conex).RESERVA_CONVOCATORIA);
    }

    // With a room manager the occurrences are stored pending with their resource; each approval link names the stored booking.
    // Moving the approved booking to other hours also tells its attendee.
    [Fact]
    public void Guardar365_EnSalaConResponsableQuedaPendienteHastaQueLaAprueba()
    {
        var email = Inicia();
        // The returned id becomes the booking's single resource type.
        int proyector = TipoRecursoTests.Tipo("Proyector");
        var r = Reserva(Sala("Sala Jefa", responsable: DatosReserva.Jefe), email, convocada: true);
        r.RESERVA_TIPO_RECURSO.Add(new RESERVA_TIPO_RECURSO { ID_TIPO_RECURSO = proyector });
        Guardar365(r);
        // A room with a manager stores every occurrence pending as "P".
        Assert.Equal("1 P 09:00-10:30 2 P 09:00-10:30 3 P 09:00-10:30 4 P 09:00-10:30", Ocurrencias(r.ID_RESERVA));
        // The booking's resource type is copied to each of the four occurrences.
        Assert.Equal(4, new DataLinqDataContext(Conex).RESERVA_REPETICION_TIPO_RECURSO.Count(x => x.ID_RESERVA == r.ID_RESERVA && x.ID_TIPO_RECURSO == proyector));
        // Each of the manager's mails decrypts through Enlace to manager;GestionReserva;booking
        // id;occurrence, with occurrences 1 to 4 in mail order.
        Assert.Equal(Enumerable.Range(1, 4).Select(n => $"{DatosReserva.Jefe};GestionReserva;{r.ID_RESERVA};{n}"),
            Host.Correos().Where(c => c.Contains("X-RcptTo: " + DatosReserva.Jefe)).Select(Enlace));

        // With the manager in the session, AceptaReserva acts on occurrence 1.
        HttpContext.Current.Session["USUARIO_SESION"] = new USUARIO { NOMBRE = "Jefe", APELLIDO1 = "Sala", EMAIL = DatosReserva.Jefe, ACTIVO = true };
        var guardada = new RESERVA(r.ID_RESERVA);
        guardada.AceptaReserva(guardada.ObtenerRepeticion(1));
        Assert.StartsWith("1 A ", Ocurrencias(r.ID_RESERVA));
        // Reloaded so the move starts from the accepted state.
        guardada = new RESERVA(r.ID_RESERVA);
        guardada.HORA_INI = new TimeSpan(11, 0, 0);
        guardada.HORA_FIN = new TimeSpan(12, 0, 0);
        ReservaCambiosTests.Correos();
        Guardar365(guardada, Inquilino.Eventos(email).Single().Id);
        // The attendee's meeting at the old hours is withdrawn by a CANCEL mail.
        Assert.Contains(ReservaCambiosTests.Correos(), c => c.StartsWith("Cancelada: Convocatoria de reunión: Comité | bea@grsalas.test | CANCEL"));
    }

    // The approval link's data, decrypted with the key file as the front end's ReservaExt.aspx reads it.
    static string Enlace(string correo)
    {
        // Takes the ID parameter and turns base64url back into standard base64 by swapping - and
        // _.
        var cifrado = Regex.Match(correo, "ReservaExt.aspx\\?Rep=\\d+&ID=([A-Za-z0-9_-]+)>").Groups[1].Value.Replace('-', '+').Replace('_', '/');
        // Pads with = to a multiple of four: a 42-character token becomes (42 + 3) / 4 * 4 = 44
        // characters.
        var datos = Convert.FromBase64String(cifrado.PadRight((cifrado.Length + 3) / 4 * 4, '='));
        using (var aes = Aes.Create())
        {
            // The AES key is the 32-byte SHA-256 hash of the key file, found under the Claves
            // folder of the base directory and named by the ficheroClaves setting.
            aes.Key = SHA256.Create().ComputeHash(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Claves", ConfigurationManager.AppSettings["ficheroClaves"])));
            // The first 16 bytes are the IV and the rest is the ciphertext, decrypted with the
            // default mode and padding of Aes.Create.
            aes.IV = datos.Take(16).ToArray();
            return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(datos, 16, datos.Length - 16));
        }
    }

    [Fact]
    public void Listar_MisReservas365_SoloEnSalasOffice365Activas()
    {
        var email = Inicia();
        Guardar365(Reserva(Sala("Sala Sur"), email));
        Guardar365(Reserva(Sala("Sala Vieja", baja: true), email));
        // Both bookings are saved, yet only the one in the room not marked as removed is listed.
        var mias = RESERVA.Listar_MisReservas365(email, "Fecha", Config());
        Assert.Equal("Sala Sur", mias.Single().NombreSala);
    }

    [Fact]
    public void RecuperarReserva365_y_Borrar365()
    {
        var email = Inicia();
        Guardar365(Reserva(Sala("Sala Sur"), email));
        var id = Inquilino.Eventos(email).Single().Id;
        // Reads the event back into the BC's view: description, room, attendees with their type,
        // and the recurrence.
        var r = new RESERVA().RecuperarReserva365(id, Config(), email);
        Assert.Equal(("Comité", "Sala Sur", "bea@grsalas.test|REQUIRED"), (r.Descripcion, r.NombreSala, string.Join(";", r.asistentes.Select(a => a.EMAIL_ASISTENTE + "|" + a.TIPO))));
        // The weekly pattern maps back to type "S", interval 1, four occurrences on Monday and
        // Wednesday, the values Reserva set.
        Assert.Equal(("S", 1, 4, "Monday,Wednesday"), (r.patronRecurrencia.tipo, r.patronRecurrencia.interval, r.patronRecurrencia.numeroRepeticiones, string.Join(",", r.patronRecurrencia.daysOfWeek)));
        // Deleting by event id leaves the requester's calendar empty.
        new RESERVA().Borrar365(id, email, Config());
        Assert.Empty(Inquilino.Eventos(email));
    }

    [Fact]
    public void ListarSalasDisponibles_HorasDelCalendarioDeOffice365()
    {
        var email = Inicia();
        var sala = Sala("Sala Sur");
        Guardar365(Reserva(sala, email));
        var madrid = TimeZoneInfo.FindSystemTimeZoneById("Europe/Madrid");
        // Converts a Madrid wall time on the booked Monday to UTC and then to the machine's local
        // zone, so the expected text matches whatever zone the tests run in.
        string Local(int h, int m) => TimeZoneInfo.ConvertTimeToUtc(Lunes.AddHours(h).AddMinutes(m), madrid).ToLocalTime().ToString("HH:mm");
        // Building 1 holds only this room and the booking has one occurrence that Monday, hence
        // the two Single calls.
        var horas = SALA.ListarSalasDisponibles(Config(), 1, Lunes, 0, 0, null, null).Single().Horas.Single();
        Assert.Equal((Local(9, 0), Local(10, 30), email, sala.CUENTA_OFFICE), (horas.Hora_Ini, horas.Hora_Fin, horas.Solicitante, horas.CuentaOffice));
        // Tuesday has no occurrence, and the room's Horas is then null rather than an empty list.
        Assert.Null(SALA.ListarSalasDisponibles(Config(), 1, Lunes.AddDays(1), 0, 0, null, null).Single().Horas);
    }
}
