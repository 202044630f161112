// GR Salas example: the host part, then the master data a booking needs, saved through the BC's own methods,
// then a booking with an attendee in a room with a room manager, and its approval.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using RALVAVEX.GRSalas.BC;

/// <summary>
/// Runs one end-to-end scenario on the business classes. It starts the host to get the signed-in
/// user, then saves a time zone, a building, a resource type and a reservable room linked to a
/// projector, and prints the building's rooms. Next it builds a booking with one invitee and saves
/// it. It then makes the room's manager the session user, approves occurrence 1 on a fresh load,
/// and prints the occurrences before and after. Last it prints the subject and recipients of each
/// mail the host captured. Each step relies on ids saved by the steps before it.
/// </summary>
static class Program
{
    static void Main()
    {
        var usuario = Host.Inicia();
        Console.WriteLine("Usuario: " + usuario.EMAIL);

        // The time zone gets its id here because the building refers to it as ID_TIME_ZONE 1. The
        // building and the resource type are read back by description to get the ids they were
        // saved with.
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nBEGIN:STANDARD\r\nDTSTART:16011028T030000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=10\r\n" +
            "TZOFFSETFROM:+0200\r\nTZOFFSETTO:+0100\r\nEND:STANDARD\r\nBEGIN:DAYLIGHT\r\nDTSTART:16010325T020000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=3\r\n" +
            "TZOFFSETFROM:+0100\r\nTZOFFSETTO:+0200\r\nEND:DAYLIGHT\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1, DIRECCION = "Calle Mayor 1" }.Guardar();
        // Single throws unless exactly one building bears this description.
        var edificio = EDIFICIO.Lista().Single(e => e.DESC_EDIFICIO == "Sede Central");
        new TIPO_RECURSO { DESC_TIPO_RECURSO = "Proyector" }.Guardar();
        var proyector = TIPO_RECURSO.Lista().Single(t => t.DESC_TIPO_RECURSO == "Proyector");

        var sala = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = edificio.ID_EDIFICIO, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true,
            VIDEOCONFERENCIA = true, EMAIL_RESPONSABLE = "responsable@grsalas.test", CUENTA_OFFICE = "sala.azul@grsalas.test" };
        sala.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = proyector.ID_TIPO_RECURSO, EMAIL_RESPONSABLE = "av@grsalas.test" });
        sala.Guardar();

        Console.WriteLine("Salas de " + edificio.DESC_EDIFICIO + " (" + edificio.TIME_ZONE.DESC_TIME_ZONE + "):");
        foreach (var s in SALA.ListarSalasEdificio(edificio.ID_EDIFICIO, null, null))
            Console.WriteLine($"  {s.ID_SALA} {s.DESC_SALA}, {s.CAPACIDAD} personas, {s.CUENTA_OFFICE}, recursos: "
                + string.Join(", ", s.SALA_TIPO_RECURSO.Select(r => r.TIPO_RECURSO.DESC_TIPO_RECURSO)));

        // Built as the web front end does: the room as loaded, the convocation, CalculaDatos, the attendees on each occurrence.
        var r = new RESERVA { SALA = SALA.Lista().Single(), FECHA_INI = DateTime.Today.AddDays(7), HORA_INI = new TimeSpan(10, 0, 0), HORA_FIN = new TimeSpan(11, 0, 0),
            TIPO_FRECUENCIA = 'D', INTERVALO = 1, REPETICIONES = 1, DESCRIPCION = "Comité", EMAIL_SOLICITANTE = usuario.EMAIL, NOMBRE_SOLICITANTE = usuario.NOMBRE,
            EMAIL_PETICIONARIO = usuario.EMAIL, NOMBRE_PETICIONARIO = usuario.NOMBRE, RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA() };
        r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Add(new RESERVA_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "luis@grsalas.test", NOMBRE_ASISTENTE = "Luis" });
        // CalculaDatos must run before RESERVA_REPETICION is indexed on the next line. With
        // TIPO_FRECUENCIA 'D', INTERVALO 1 and REPETICIONES 1, the attendee goes on the first
        // occurrence, index 0.
        r.CalculaDatos();
        r.RESERVA_REPETICION[0].RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "luis@grsalas.test", NOMBRE_ASISTENTE = "Luis" });
        r.Guardar();
        // Reads the occurrences back from storage by ID_RESERVA, so each print shows the saved
        // ESTADO rather than the in-memory booking.
        void Ocurrencias(string paso) { foreach (var o in RESERVA.ListaReservaRepeticion(r.ID_RESERVA)) Console.WriteLine($"{paso}: ocurrencia {o.ID_REPETICION} {o.FECHA:yyyy-MM-dd} {o.HORA_INI}-{o.HORA_FIN} estado {o.ESTADO}"); }
        Ocurrencias("Reservada");
        // The room manager signs in and approves it.
        HttpContext.Current.Session["USUARIO_SESION"] = new USUARIO { NOMBRE = "Responsable", EMAIL = "responsable@grsalas.test", ACTIVO = true };
        // The booking is loaded again by id under the manager's session, whose EMAIL matches the
        // room's EMAIL_RESPONSABLE, and the approval works on that copy.
        var guardada = new RESERVA(r.ID_RESERVA);
        guardada.AceptaReserva(guardada.ObtenerRepeticion(1));
        Ocurrencias("Aprobada");
        // Each mail is raw text. Multiline anchors each header to its own line, \r?$ keeps the
        // line's CR out of the capture, and a missing header prints as an empty string.
        foreach (var c in Host.Correos())
            Console.WriteLine("Correo: " + Regex.Match(c, @"^Subject: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value + " -> " + Regex.Match(c, @"^X-RcptTo: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value);
    }
}
