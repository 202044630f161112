using System;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using RALVAVEX.GRSalas.BC;
using System.Net.Mail;

static class Program
{
    static void Main()
    {
        var usuario = Host.Inicia();
        var m = new Avalora.Email.smtpMail("", "", "127.0.0.1", 2525, false, false, 10000) { Subject = "Reserva aprobada ñ", Body = "<p>Hola ñandú</p>" };
        m.From = new MailAddress("a@b.es"); m.To.Add("c@d.es");
        m.Convocatoria = new Avalora.Email.smtpReunion { Method = Avalora.Email.smtpReunion.MethodType.REQUEST, ID = "1", Summary = "x", DTstart = DateTime.Now, DTend = DateTime.Now, Organizer = new MailAddress("a@b.es"), Atendee = new MailAddressCollection() };
        m.SendMail();
        System.Threading.Thread.Sleep(500);
        foreach (var c in Host.Correos()) Console.WriteLine(c);

        // ---- Bookings: a booking with an attendee in a room with a room manager, and its approval ----
        {
            var ana = Host.Inicia();
            var db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            db.TIME_ZONE.InsertOnSubmit(new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "UTC", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:UTC\r\nBEGIN:STANDARD\r\nDTSTART:16010101T000000\r\nTZOFFSETFROM:+0000\r\nTZOFFSETTO:+0000\r\nEND:STANDARD\r\nEND:VTIMEZONE" });
            db.EDIFICIO.InsertOnSubmit(new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1 });
            db.SubmitChanges();
            db.SALA.InsertOnSubmit(new SALA { DESC_SALA = "Sala Jefa", ID_EDIFICIO = 1, TIPO_SALA = 'S', EMAIL_RESPONSABLE = "jefe@grsalas.test", RESERVABLE = true, CAPACIDAD = 10 });
            db.SubmitChanges();
            // Built as the web front end does: the room as loaded, the convocation, CalculaDatos, the attendees on each occurrence.
            var r = new RESERVA { SALA = SALA.Lista().Single(), FECHA_INI = DateTime.Today.AddDays(7), HORA_INI = new TimeSpan(10, 0, 0), HORA_FIN = new TimeSpan(11, 0, 0),
                TIPO_FRECUENCIA = 'D', INTERVALO = 1, REPETICIONES = 1, DESCRIPCION = "Comité", EMAIL_SOLICITANTE = ana.EMAIL, NOMBRE_SOLICITANTE = ana.NOMBRE,
                EMAIL_PETICIONARIO = ana.EMAIL, NOMBRE_PETICIONARIO = ana.NOMBRE, RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA() };
            r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Add(new RESERVA_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "luis@grsalas.test", NOMBRE_ASISTENTE = "Luis" });
            r.CalculaDatos();
            r.RESERVA_REPETICION[0].RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = "luis@grsalas.test", NOMBRE_ASISTENTE = "Luis" });
            r.Guardar();
            void Ocurrencias(string paso) { foreach (var o in RESERVA.ListaReservaRepeticion(r.ID_RESERVA)) Console.WriteLine($"{paso}: occurrence {o.ID_REPETICION} {o.FECHA:yyyy-MM-dd} {o.HORA_INI}-{o.HORA_FIN} state {o.ESTADO}"); }
            Ocurrencias("booked");
            // The room manager signs in and approves it.
            HttpContext.Current.Session["USUARIO_SESION"] = new USUARIO { NOMBRE = "Jefe", EMAIL = "jefe@grsalas.test", ACTIVO = true };
            var guardada = new RESERVA(r.ID_RESERVA);
            guardada.AceptaReserva(guardada.ObtenerRepeticion(1));
            Ocurrencias("approved");
            foreach (var c in Host.Correos())
                Console.WriteLine("mail: " + Regex.Match(c, @"^Subject: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value + " -> " + Regex.Match(c, @"^X-RcptTo: (.*?)\r?$", RegexOptions.Multiline).Groups[1].Value);
        }
    }
}
