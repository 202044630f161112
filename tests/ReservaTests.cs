/*
 * Exercises writing bookings through the BC: validation messages, saving with and without a room
 * manager, approval and denial from the web page or from the mailed link, and marking a resource
 * as managed. The helpers read the expected text from the BC's Spanish resources and reduce each
 * sent mail to its header fields, so assertions compare message text, the states stored in
 * RESERVA_REPETICION and the log tables. The tests rely on DatosReserva for the rooms: room 1
 * books without approval, while room 2 has a manager.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Web;
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class ReservaTests
{
    /// <summary>
    /// Loads a resource string for es-ES from the BC assembly and fills its placeholders, so
    /// expected messages follow the resources rather than copied text.
    /// </summary>
    static string Texto(string clave, params object[] args) => string.Format(new ResourceManager("RALVAVEX.GRSalas.BC.Resources.Resource",
        typeof(RESERVA).Assembly).GetString(clave, new CultureInfo("es-ES")), args);
    /// <summary>
    /// Validar reports its errors as an HTML list; a single error becomes one LI inside a UL.
    /// </summary>
    static string Lista(string mensaje) => "<UL><LI>" + mensaje + "</LI></UL>";
    // Each mail as "subject | recipients | METHOD | DTSTART".
    static string[] Correos() => Host.Correos().Select(c => string.Join(" | ", new[] { "Subject: ", "X-RcptTo: ", "METHOD:", "DTSTART;TZID=\"Madrid\":" }
        .Select(k => Regex.Match(c, "^" + Regex.Escape(k) + "(.*?)\r?$", RegexOptions.Multiline).Groups[1].Value).Where(v => v != ""))).ToArray();

    [Fact]
    public void Validar_rechaza()
    {
        var u = DatosReserva.Inicia();
        var dia = DatosReserva.Dia();
        // Builds a fresh booking for the given room and day, applies one change and returns the
        // exception message; calcula runs CalculaDatos first for the rules that need the computed
        // occurrences, such as repetitions, the time span and clashes.
        string Error(int sala, Action<RESERVA> cambio, bool calcula = false)
        {
            var r = DatosReserva.Nueva(sala, dia, u);
            cambio(r);
            if (calcula) r.CalculaDatos();
            return Assert.Throws<BusinessException>(() => r.Validar(true, null)).Message;
        }
        Assert.Equal(Lista(Texto("Val_Descripcion")), Error(1, r => r.DESCRIPCION = ""));
        Assert.Equal(Lista(Texto("Val_HoraInicioMayorHoraFin")), Error(1, r => r.HORA_INI = new TimeSpan(12, 0, 0)));
        Assert.Equal(Lista(Texto("Val_Fecha_Inicio_Incorrecta")), Error(1, r => r.FECHA_INI = DateTime.Today.AddDays(-1)));
        // An interval of 400 with two repetitions puts the second occurrence past the 365 limit
        // the message names.
        Assert.Equal(Lista(Texto("Val_ReservaExcedidaEnTiempo", 365)), Error(2, r => { r.INTERVALO = 400; r.REPETICIONES = 2; }, true));
        // Room 1 allows at most 3 repetitions, so 4 is refused.
        Assert.Equal(Lista(Texto("Val_NumeroRepeticionesSalaMayor", 3)), Error(1, r => r.REPETICIONES = 4, true));
        // No room chosen: the building and room messages.
        Assert.Equal(Lista(Texto("Val_Edificio") + "</LI><LI>" + Texto("Val_Sala")), Error(1, r => r.SALA = null));

        // Stores a 10:00-11:00 booking in room 1; the new 10:30-11:30 one overlaps it by half an
        // hour, and the message names the room, the date and the clashing hours.
        DatosReserva.Reserva(1, dia, u);
        Assert.Equal(Lista(Texto("Val_Fecha_Coincidencia", "Sala Libre", dia.ToShortDateString(), "10:30/11:30")),
            Error(1, r => { r.HORA_INI = new TimeSpan(10, 30, 0); r.HORA_FIN = new TimeSpan(11, 30, 0); }, true));
        // The same hours in the other room do not clash.
        var otra = DatosReserva.Nueva(2, dia, u);
        otra.CalculaDatos();
        Assert.True(otra.Validar(true, null));

        // The weekend rule: a Saturday in the room that is not bookable at weekends.
        var sabado = dia.AddDays(6 - (int)dia.DayOfWeek);
        var s = DatosReserva.Nueva(1, sabado, u);
        s.CalculaDatos();
        bool hay = false;
        // This check returns its items with the list opened but not closed, so the test appends
        // the closing tag; the ref flag reports that a non-bookable weekend day was found.
        Assert.Equal(Lista(Texto("Val_SalaFinDeSemanaNoReservable", sabado.ToShortDateString())), s.ValidarFinesSemanaNoReservables(ref hay) + "</UL>");
        Assert.True(hay);
    }

    [Fact]
    public void Guardar_sin_responsable()
    {
        var u = DatosReserva.Inicia();
        var dia = DatosReserva.Dia();
        var db = DatosReserva.Db();
        var sala = db.SALA.Single(s => s.ID_SALA == 1);
        // A login and a password holding < and & let the test see how these values are encoded in
        // the requester's mail.
        sala.LOGIN_CUENTA = "sala<1>";
        sala.PASS_CUENTA2 = "p&ss<1>";
        db.SubmitChanges();
        var r = DatosReserva.Reserva(1, dia, u);
        // Room 1 has no manager, so the single occurrence is stored confirmed as "A".
        Assert.Equal("A", string.Concat(db.RESERVA_REPETICION.Where(x => x.ID_RESERVA == r.ID_RESERVA).Select(x => x.ESTADO)));
        Assert.Equal(DatosReserva.Asistente, db.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Single().EMAIL_ASISTENTE);
        Assert.False(db.RESERVA_REPETICION_TIPO_RECURSO.Single().GESTIONADO);
        // Subjects end with building, room, the Spanish long date and the hours.
        var fecha = " Sede Central Sala Libre " + dia.ToString(new CultureInfo("es-ES").DateTimeFormat.LongDatePattern) + " 10:00 - 11:00";
        // Three mails in order: the requester's confirmation, the resource request to the
        // technician, and the meeting invitation to requester and attendee as a REQUEST starting
        // at 10:00.
        Assert.Equal(new[] { Texto("Email_ReservaSalaSolicitante") + ":" + fecha + " | " + u.EMAIL,
            Texto("Email_SolicitudRecursoEnSala") + ":" + fecha + " | " + DatosReserva.Tecnico,
            Texto("Email_ConvocatoriaReunion") + ": Comité  | " + u.EMAIL + ", " + DatosReserva.Asistente + " | REQUEST | " + dia.ToString("yyyyMMdd") + "T100000" }, Correos());
        // The room's PC login and password reach the requester as text, HTML-encoded like the other values.
        Assert.Contains("Usuario Sala:sala&lt;1&gt;<", Host.Correos()[0]);
        Assert.Contains("Password Pc Sala:p&amp;ss&lt;1&gt;<", Host.Correos()[0]);
    }

    [Fact]
    public void Guardar_con_responsable()
    {
        var u = DatosReserva.Inicia();
        var r = DatosReserva.Reserva(2, DatosReserva.Dia(), u);
        // Room 2 has a manager, so the occurrence waits as "P" and the only mail is the request to
        // the manager and the second listed address.
        Assert.Equal('P', DatosReserva.Db().RESERVA_REPETICION.Single().ESTADO);
        var correo = Host.Correos().Single();
        Assert.Contains("X-RcptTo: " + DatosReserva.Jefe + ", responsable@grsalas.test", correo);
        Assert.Contains("Subject: " + Texto("Email_SolicitudReserva") + ": Sede Central Sala Jefa", correo);
        // The approval link carries the manager, the job and the occurrence only encrypted with the key file.
        var enlace = Regex.Match(correo, "href=http://127.0.0.1/[^ ]*ReservaExt.aspx\\?Rep=1&ID=([A-Za-z0-9_-]+)>").Groups[1].Value;
        // Over 40 characters of base64url text and no plain GestionReserva, a word the decrypted
        // text holds, as Reservas365Tests.Enlace shows.
        Assert.True(enlace.Length > 40);
        Assert.DoesNotContain("GestionReserva", correo);
    }

    // The room manager approves or denies one pending occurrence, from the web or from the mail link.
    static RESERVA Pendiente(out RESERVA_REPETICION rep, int repeticiones = 1)
    {
        var u = DatosReserva.Inicia();
        var r = DatosReserva.Reserva(2, DatosReserva.Dia(), u, repeticiones);
        // The approval methods act as the session user, so the manager is put there; the booking
        // is then reloaded so it is read from the stored rows.
        HttpContext.Current.Session["USUARIO_SESION"] = new USUARIO { NOMBRE = "Jefe", APELLIDO1 = "Sala", EMAIL = DatosReserva.Jefe, ACTIVO = true };
        r = new RESERVA(r.ID_RESERVA);
        rep = r.ObtenerRepeticion(1);
        return r;
    }

    /// <summary>
    /// Occurrence states in id order, e.g. "AC" when the first is accepted and the second denied.
    /// </summary>
    static string Estados() => string.Concat(DatosReserva.Db().RESERVA_REPETICION.OrderBy(x => x.ID_REPETICION).Select(x => x.ESTADO));
    /// <summary>
    /// Each log entry as outcome:operator:attendees followed by resources; OPERACION prints True
    /// for an approval and False for a denial.
    /// </summary>
    static string Operaciones() => string.Join(" ", DatosReserva.Db().LOG_OPERACIONES_SALAS.Select(l => l.OPERACION + ":" + l.USUARIO_OPERACION + ":" + l.CONVOCADOS + l.RECURSOS));

    [Fact]
    public void Aceptar()
    {
        var r = Pendiente(out var rep);
        int n = Host.Correos().Count;
        r.AceptaReserva(rep);
        Assert.Equal("A", Estados());
        // The operator reads as name, first surname, an empty slot and the email in parentheses;
        // attendees and resources are lists ending in "; ".
        Assert.Equal("True:Jefe Sala  (jefe@grsalas.test):Luis; Proyector; ", Operaciones());
        var correos = Correos().Skip(n).ToArray();
        // Approval sends three mails: the approval to the requester, the invitation to requester
        // and attendee at 10:00, and the resource request to the technician.
        Assert.Equal(3, correos.Length);
        Assert.StartsWith(Texto("Email_ReservaAprobadaResponsableSala"), correos[0]);
        Assert.EndsWith(" | ana@grsalas.test", correos[0]);
        Assert.EndsWith(", " + DatosReserva.Asistente + " | REQUEST | " + rep.FECHA.ToString("yyyyMMdd") + "T100000", correos[1]);
        Assert.EndsWith(" | " + DatosReserva.Tecnico, correos[2]);

        // Moving the approved booking to other hours also tells the resource's manager, and the attendee gets the meeting at them.
        r = new RESERVA(r.ID_RESERVA);
        r.HORA_INI = new TimeSpan(12, 0, 0);
        r.HORA_FIN = new TimeSpan(13, 0, 0);
        n = Host.Correos().Count;
        r.Guardar();
        Assert.Contains(Correos().Skip(n), c => c.EndsWith(" | " + DatosReserva.Tecnico));
        // The T120000 start shows the invitation is sent again at the new hours.
        Assert.Contains(Correos().Skip(n), c => c.EndsWith(", " + DatosReserva.Asistente + " | REQUEST | " + rep.FECHA.ToString("yyyyMMdd") + "T120000"));
    }

    [Fact]
    public void Denegar()
    {
        var r = Pendiente(out var rep);
        int n = Host.Correos().Count;
        // Denial stores "C" and mails the manager first, then the requester.
        r.CancelaReserva(rep);
        Assert.Equal("C", Estados());
        Assert.Equal("False:Jefe Sala  (jefe@grsalas.test):Luis; Proyector; ", Operaciones());
        Assert.Equal(new[] { DatosReserva.Jefe, "ana@grsalas.test" }, Correos().Skip(n).Select(c => c.Split('|')[1].Trim()));
    }

    [Fact]
    public void Aceptar_y_denegar_desde_el_correo()
    {
        var r = Pendiente(out var rep, 2);
        // Kept to check that the mailed-link path leaves this very session object in place.
        var jefe = HttpContext.Current.Session["USUARIO_SESION"];
        r.AceptaReservaExternamente(rep);
        r.CancelaReservaExternamente(r.ObtenerRepeticion(2));
        Assert.Equal("AC", Estados());
        Assert.Same(jefe, HttpContext.Current.Session["USUARIO_SESION"]);
        Assert.Equal(new[] { "True", "False" }, DatosReserva.Db().LOG_OPERACIONES_SALAS.Select(l => l.OPERACION.ToString()));
        // Each entry lists the attendees of its own occurrence only.
        Assert.Equal(new[] { "Luis; ", "Luis; " }, DatosReserva.Db().LOG_OPERACIONES_SALAS.Select(l => l.CONVOCADOS));
        // Every Access log entry is attributed to the manager.
        Assert.All(DatosReserva.Db().LOG.Where(l => l.TIPO == "Access"), l => Assert.Equal(DatosReserva.Jefe, l.USUARIO));
        // Accepting again, or an occurrence already denied, changes nothing and sends nothing.
        int n = Host.Correos().Count;
        r.AceptaReservaExternamente(rep);
        r.AceptaReservaExternamente(r.ObtenerRepeticion(2));
        Assert.Equal("AC", Estados());
        Assert.Equal(n, Host.Correos().Count);
    }

    // The link from the mail, with no user in the session: the room manager it names accepts or denies.
    [Fact]
    public void Aceptar_y_denegar_desde_el_correo_sin_sesion()
    {
        var r = Pendiente(out var rep, 2);
        HttpContext.Current.Session.Remove("USUARIO_SESION");
        int n = Host.Correos().Count;
        r.AceptaReservaExternamente(rep);
        r.CancelaReservaExternamente(r.ObtenerRepeticion(2));
        Assert.Equal("AC", Estados());
        // With no session user the operator has empty name parts and only the manager's email.
        Assert.Equal(new[] { "True:   (jefe@grsalas.test)", "False:   (jefe@grsalas.test)" }, DatosReserva.Db().LOG_OPERACIONES_SALAS.Select(l => l.OPERACION + ":" + l.USUARIO_OPERACION));
        Assert.All(DatosReserva.Db().LOG.Where(l => l.TIPO == "Access"), l => Assert.Equal(DatosReserva.Jefe, l.USUARIO));
        // Five mails between accept and deny: three from accepting, as in Aceptar, and two from
        // denying, as in Denegar.
        Assert.Equal(5, Host.Correos().Count - n);
        // The session is still left without a user afterwards.
        Assert.Null(HttpContext.Current.Session["USUARIO_SESION"]);
    }

    [Fact]
    public void GestionaRecurso()
    {
        var u = DatosReserva.Inicia();
        var r = new RESERVA(DatosReserva.Reserva(1, DatosReserva.Dia(), u).ID_RESERVA);
        // Marks resource type 1 of occurrence 1 as managed, working from these two key values
        // alone.
        r.GestionaRecurso(new RESERVA_REPETICION_TIPO_RECURSO { ID_REPETICION = 1, ID_TIPO_RECURSO = 1 });
        Assert.True(DatosReserva.Db().RESERVA_REPETICION_TIPO_RECURSO.Single().GESTIONADO);
        // The log entry is attributed to the signed-in requester from DatosReserva.Inicia.
        Assert.Equal(u.EMAIL, DatosReserva.Db().LOG.Single(l => l.FUNCION == "GestionaRecurso").USUARIO);
    }
}
