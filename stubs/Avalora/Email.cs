// Stand-in for the company framework's Avalora.Email (smtpMail, smtpReunion): only the members GR Salas calls.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;

namespace Avalora.Email
{
    public class smtpMail
    {
        readonly string user, password, server;
        readonly int port, timeout;
        readonly bool enableSsl, useDefaultCredentials;
        string sender;
        readonly MailMessage datos = new MailMessage();

        public smtpMail() { }

        public smtpMail(string user, string password, string server, int port, bool enableSsl, bool useDefaultCredentials, int timeout)
        {
            this.user = user; this.password = password; this.server = server; this.port = port;
            this.enableSsl = enableSsl; this.useDefaultCredentials = useDefaultCredentials; this.timeout = timeout;
        }

        public string Sender { set { sender = value; } }
        public MailAddress From { get => datos.From; set => datos.From = value; }
        public MailAddressCollection To => datos.To;
        public MailAddressCollection Bcc => datos.Bcc;
        public string Subject { get; set; }
        public string Body { get; set; }
        public smtpReunion Convocatoria { private get; set; }

        public void SendMail()
        {
            using (var m = new MailMessage { From = From, Subject = Subject, SubjectEncoding = Encoding.UTF8 })
            using (var c = new SmtpClient(server, port) { EnableSsl = enableSsl, Timeout = timeout })
            {
                if (!string.IsNullOrEmpty(sender)) m.Sender = new MailAddress(sender);
                foreach (var a in To) m.To.Add(a);
                foreach (var a in Bcc) m.Bcc.Add(a);
                m.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(Body ?? "", Encoding.UTF8, MediaTypeNames.Text.Html));
                if (Convocatoria != null)
                {
                    var ct = new ContentType("text/calendar") { CharSet = "UTF-8" };
                    ct.Parameters.Add("method", Convocatoria.Method.ToString());
                    m.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(Convocatoria.ToString(), ct));
                }
                if (useDefaultCredentials) c.UseDefaultCredentials = true;
                else if (!string.IsNullOrEmpty(password)) c.Credentials = new NetworkCredential(user, password);
                c.Send(m);
            }
        }

        public bool ValidarMail(string mail) =>
            mail != null && Regex.IsMatch(mail, @"^[\w!#$%&'*+/=?^`{|}~-]+(\.[\w!#$%&'*+/=?^`{|}~-]+)*@([A-Za-z0-9]([A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z]{2,}$");
    }

    public class smtpReunion
    {
        public enum MethodType { REQUEST, CANCEL }
        public enum FrequencyType { ONLY_ONCE, DAILY, WEEKLY, MONTHLY }

        public MethodType Method { get; set; }
        public FrequencyType Frequency { get; set; }
        public string ID { get; set; }
        public string TimeZoneName { get; set; }
        public string TimeZone { get; set; }
        public string Location { get; set; }
        public string Description { get; set; }
        public string Summary { get; set; }
        public MailAddress Organizer { get; set; }
        public MailAddressCollection Atendee { get; set; }
        public DateTime DTstart { get; set; }
        public DateTime DTend { get; set; }
        public int? Count { get; set; }
        public int? Interval { get; set; }
        public int? Orden { get; set; }
        public int? Monthday { get; set; }
        public bool? WeekdaysMonday { get; set; }
        public bool? WeekdaysTuesday { get; set; }
        public bool? WeekdaysWednesday { get; set; }
        public bool? WeekdaysThursday { get; set; }
        public bool? WeekdaysFriday { get; set; }
        public bool? WeekdaysSaturday { get; set; }
        public bool? WeekdaysSunday { get; set; }

        /// <summary>The iCalendar (VCALENDAR with one VEVENT) for this meeting.</summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            void L(string l) { for (; l.Length > 74; l = " " + l.Substring(74)) s.Append(l, 0, 74).Append("\r\n"); s.Append(l).Append("\r\n"); }
            string T(string v) => (v ?? "").Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
            string F(DateTime d) => (string.IsNullOrEmpty(TimeZoneName) ? ":" : ";TZID=\"" + TimeZoneName + "\":") + d.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            L("BEGIN:VCALENDAR"); L("PRODID:-//Avalora//smtpReunion//ES"); L("VERSION:2.0"); L("METHOD:" + Method);
            if (!string.IsNullOrEmpty(TimeZone))
                foreach (var l in TimeZone.Replace("\r", "").Split('\n').Where(x => x.Trim() != "")) L(l.TrimEnd());
            L("BEGIN:VEVENT");
            L("UID:" + ID);
            L("DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture));
            L("DTSTART" + F(DTstart)); L("DTEND" + F(DTend));
            string P(MailAddress a) => (string.IsNullOrEmpty(a.DisplayName) ? "" : ";CN=\"" + a.DisplayName + "\"");
            if (Organizer != null) L("ORGANIZER" + P(Organizer) + ":mailto:" + Organizer.Address);
            if (Atendee != null)
                foreach (var a in Atendee) L("ATTENDEE" + P(a) + ";ROLE=REQ-PARTICIPANT;RSVP=TRUE:mailto:" + a.Address);
            if (Frequency != FrequencyType.ONLY_ONCE)
            {
                var r = "RRULE:FREQ=" + Frequency + ";INTERVAL=" + (Interval > 0 ? Interval : 1) + (Count > 0 ? ";COUNT=" + Count : "");
                var dias = new[] { WeekdaysMonday, WeekdaysTuesday, WeekdaysWednesday, WeekdaysThursday, WeekdaysFriday, WeekdaysSaturday, WeekdaysSunday }
                    .Select((b, i) => b == true ? "MO TU WE TH FR SA SU".Split(' ')[i] : null).Where(d => d != null).ToList();
                if (Frequency == FrequencyType.WEEKLY && dias.Count > 0) r += ";BYDAY=" + string.Join(",", dias);
                if (Frequency == FrequencyType.MONTHLY)
                {
                    if (Monthday.HasValue) r += ";BYMONTHDAY=" + Monthday;
                    else if (Orden.HasValue && dias.Count > 0) r += ";BYDAY=" + string.Join(",", dias.Select(d => (Orden > 4 ? -1 : Orden) + d));
                }
                L(r);
            }
            L("LOCATION:" + T(Location)); L("SUMMARY:" + T(Summary)); L("DESCRIPTION:" + T(Description));
            L("SEQUENCE:0");
            L("STATUS:" + (Method == MethodType.CANCEL ? "CANCELLED" : "CONFIRMED"));
            L("END:VEVENT"); L("END:VCALENDAR");
            return s.ToString();
        }

        /// <summary>Hours of the TZOFFSETTO in force now in the VTIMEZONE text (the STANDARD/DAYLIGHT part with the latest onset).</summary>
        public static double SacarOffSetTo(string vtimezone)
        {
            string Campo(string t, string n) { var m = Regex.Match(t, "^" + n + "[^:\r\n]*:([^\r\n]*)", RegexOptions.Multiline); return m.Success ? m.Groups[1].Value.Trim() : null; }
            double Horas(string o) => (o[0] == '-' ? -1 : 1) * (int.Parse(o.Substring(1, 2)) + int.Parse(o.Substring(3, 2)) / 60.0);
            DateTime ahora = DateTime.UtcNow, ultimo = DateTime.MinValue;
            string to = null;
            foreach (Match b in Regex.Matches(vtimezone, @"BEGIN:(STANDARD|DAYLIGHT)(.*?)END:\1", RegexOptions.Singleline))
            {
                string c = b.Groups[2].Value, t = Campo(c, "TZOFFSETTO"), rr = Campo(c, "RRULE") ?? "";
                double desde = Horas(Campo(c, "TZOFFSETFROM") ?? t);
                var ini = DateTime.ParseExact(Campo(c, "DTSTART").Substring(0, 15), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
                var mes = Regex.Match(rr, @"BYMONTH=(\d+)");
                var dia = Regex.Match(rr, @"BYDAY=([-+]?\d*)(MO|TU|WE|TH|FR|SA|SU)");
                for (int y = ahora.Year - 1; y <= ahora.Year; y++)
                {
                    var o = ini;
                    if (mes.Success)
                    {
                        int m = int.Parse(mes.Groups[1].Value), n = dia.Groups[1].Value.Length > 0 ? int.Parse(dia.Groups[1].Value) : 1;
                        if (dia.Success)
                        {
                            var dw = (DayOfWeek)((Array.IndexOf("SU MO TU WE TH FR SA".Split(' '), dia.Groups[2].Value)));
                            var d = n > 0 ? new DateTime(y, m, 1) : new DateTime(y, m, DateTime.DaysInMonth(y, m));
                            while (d.DayOfWeek != dw) d = d.AddDays(n > 0 ? 1 : -1);
                            o = d.AddDays(7 * (n > 0 ? n - 1 : n + 1)).Add(ini.TimeOfDay);
                        }
                        else o = new DateTime(y, m, Math.Min(ini.Day, DateTime.DaysInMonth(y, m))).Add(ini.TimeOfDay);
                    }
                    o = o.AddHours(-desde);
                    if (o <= ahora && o >= ultimo) { ultimo = o; to = t; }
                }
            }
            return Horas(to ?? Campo(vtimezone, "TZOFFSETTO"));
        }
    }
}
