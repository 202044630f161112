using System;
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
    }
}
