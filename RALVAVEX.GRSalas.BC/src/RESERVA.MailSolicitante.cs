/*
 * Builds and sends HTML notification mails about room reservations to the requester
 * (EMAIL_PETICIONARIO) and, when different, the applicant (EMAIL_SOLICITANTE). Each send method
 * reads SMTP settings through the Get* helpers and creates an Avalora.Email.smtpMail. For each
 * recipient it looks up that person's PREFERENCIAS language and sets the shared static
 * Resources.Resource.Culture before building the subject and body, so labels and the long date
 * pattern come out in that person's language. Failures are caught per recipient and once around
 * the whole method, reported through CapturaErroresCorreosReservas and logged, so callers never
 * see an exception. Session keys USUARIO_SESION and PERSONAS_SESION are read from
 * HttpContext.Current, so an active web session is required.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Text;
using System.Web;
using Avalora.LOG;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Entitat L2S. Taula: [RESERVA]
    /// </summary>
    public partial class RESERVA : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the HTML body for a reservation request on one occurrence Rep, then writes an
        /// Info log entry naming the session user. Labels come from Resources.Resource, so the
        /// current Resources.Resource.Culture must already be set by the caller to get the intended
        /// language.
        /// </summary>
        private string ComponeMailSolicitud(RESERVA_REPETICION Rep)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            sb.Append("<head>\n");
            sb.Append("    <title>Untitled Page</title>\n");
            sb.Append("</head>\n");
            sb.Append("<body style=\"background-color:white\">\n");
            sb.Append("    \n");
            sb.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            sb.Append("        <tr>\n");
            sb.Append("            <td align=\"center\">\n");
            sb.Append("            </td>\n");
            sb.Append("        </tr>\n");
            sb.Append("        <tr style=\"background-color:white\">\n");
            sb.Append("            <td style=\"height: 360px\">\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Heading line joins the building, room description and location of Rep.SALA with
            // single spaces after the localized request label.
            sb.Append("                                " + Resources.Resource.Email_ReservaSalaSolicitante + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.SALA.UBICACION + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Free-text reservation fields are passed through HttpUtility.HtmlEncode before being
            // inserted into the markup.
            sb.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(this.DESCRIPCION) + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(this.EMAIL_SOLICITANTE) + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            // The requester paragraph appears only when the requester and applicant addresses
            // differ, matching the rule the send methods use to decide whether a second mail goes
            // out.
            if (this.EMAIL_SOLICITANTE != this.EMAIL_PETICIONARIO)
            {
                sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                sb.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(this.EMAIL_PETICIONARIO) + "   ");
                sb.Append("                            </font></font>\n");
                sb.Append("                </p>\n");
            }

            // Adds the room account login and the PASS_CUENTA2 value, each HTML-encoded, under
            // fixed Spanish labels that do not come from the resource file.
            sb.Append("<p align = \"justify\" style = \"text-align: left\" >");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("Usuario Sala:" + HttpUtility.HtmlEncode(Rep.SALA.LOGIN_CUENTA) + "</ font ></ font >");
            sb.Append("</p>\n");

            sb.Append("<p align = \"justify\" style = \"text-align: left\" >");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("Password Pc Sala:" + HttpUtility.HtmlEncode(Rep.SALA.PASS_CUENTA2) + "</ font ></ font >");
            sb.Append("</p>\n");

            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Date uses the culture's long date pattern; hours and minutes are zero-padded with
            // "00", so a TimeSpan of 9h 5m to 10h 30m prints as "09:05 - 10:30".
            sb.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                    </blockquote>\n");
            sb.Append("                    <p align=\"justify\">\n");
            sb.Append("                        <strong></strong>&nbsp;\n");
            sb.Append("                    </p>\n");
            sb.Append("                </blockquote>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            sb.Append("                        \n");
            sb.Append("                         ***</strong>\n");
            sb.Append("                    </span>\n");
            sb.Append("                </p>\n");
            sb.Append("            </td>\n");
            sb.Append("        </tr>\n");
            sb.Append("    </table>\n");
            sb.Append("</body>\n");
            sb.Append("</html>\n");
            // Logging reads AppSettings["AplicacionNombre"] and casts the session USUARIO to get
            // its EMAIL, so a missing setting or session user makes this call throw after the body
            // is built.
            new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, "Se compone la solicitud de email");
            return sb.ToString();
        }

        /// <summary>
        /// Sends the approval notice for occurrence Rep, first to the requester and then, if the
        /// address differs, to the applicant. Both mails use the same From address: the room
        /// responsible, shown with a display name when found among the session's people.
        /// </summary>
        public void EnviaMailSolicitanteAprobada(RESERVA_REPETICION Rep)
        {
            MailAddress mailAddress = null;
            try
            {
                // The block runs when the requester address is non-empty or the room has a
                // responsible address; otherwise nothing is sent and no error is reported.
                if (this.EMAIL_PETICIONARIO != string.Empty || SALA.EMAIL_RESPONSABLE != null)
                {
                    // All SMTP settings are read once and reused when the second mail client is
                    // built.
                    PREFERENCIAS pref = new PREFERENCIAS();
                    int PortSmtp = GetPortSmtp();
                    bool EnableSsl = GetEnableSsl();
                    string MailPassword = GetEmailPassword();
                    bool UseDefaultCredentials = GetUseDefaultCredentials();
                    string MailFrom = GetMailFrom();
                    string SmtpServer = GetSmtpServer();
                    int Timeout = GetTimeout();
                    string cultura = GetIdiomaPorDefecto();
                    // Construction or settings failures here fall through to the outer catch,
                    // which reports a failure covering both recipients.
                    Avalora.Email.smtpMail MailNet = new Avalora.Email.smtpMail(MailFrom, MailPassword, SmtpServer, PortSmtp, EnableSsl, UseDefaultCredentials, Timeout);

                    try
                    {
                        // The requester's stored language overrides the default culture only when
                        // a preference with an IDIOMA was found.
                        pref.Obtener(this.EMAIL_PETICIONARIO);
                        if (pref != null && pref.IDIOMA != null)
                        {
                            cultura = pref.IDIOMA.CULTURA;
                        }

                        // Setting the culture before composing subject and body is required; both
                        // read localized strings and the LongDatePattern from
                        // Resources.Resource.Culture.
                        Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                        // Sender is the configured account, while From set below is the person
                        // shown to the recipient.
                        MailNet.Sender = MailFrom;
                        // PERSONAS_SESION holds the directory results cached in the session; when
                        // it is absent the bare responsible address is used.
                        var personas = (WSRalvavexBuscador.WsPersona[])HttpContext.Current.Session["PERSONAS_SESION"];

                        if (personas != null)
                        {
                            // Matches on exact EMAIL equality with the room responsible and takes
                            // the first hit; display name is NOMBRE plus APELLIDO1, e.g. "Ana
                            // Ruiz".
                            var persona = personas.Where(r => r.EMAIL == this.SALA.EMAIL_RESPONSABLE).FirstOrDefault();

                            if (persona != null)
                            {
                                string Name = persona.NOMBRE + " " + persona.APELLIDO1;
                                MailNet.From = new MailAddress(persona.EMAIL, Name);
                            }
                            else
                            {
                                MailNet.From = new MailAddress(this.SALA.EMAIL_RESPONSABLE);
                            }
                        }
                        else
                        {
                            MailNet.From = new MailAddress(this.SALA.EMAIL_RESPONSABLE);
                        }

                        // The From address is kept so the applicant's mail shows the same sender
                        // without repeating the lookup.
                        mailAddress = MailNet.From;

                        // new MailAddress throws on a malformed or empty requester address, which
                        // lands in the catch below and skips this send.
                        MailNet.To.Add(new MailAddress(this.EMAIL_PETICIONARIO));

                        // Subject uses Rep.SALA for building and room but, unlike the body
                        // heading, omits the location and adds the date and time range.
                        MailNet.Subject = Resources.Resource.Email_ReservaAprobadaResponsableSala
                                 + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                        // Body is composed after the culture change above, so it is rendered in
                        // the requester's language.
                        MailNet.Body = this.ComponeMailSolicitudAprobada(Rep);
                        MailNet.SendMail();
                    }
                    catch (Exception ex)
                    {
                        // IdiomaRecursos runs before the error text is read, so the failure
                        // message resource is taken after it rather than in the recipient's
                        // culture.
                        IdiomaRecursos();

                        CapturaErroresCorreosReservas(Resources.Resource.AprobacionReservaPeticionario);
                        new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                    }

                    // A second mail goes out only when applicant and requester differ; a failure
                    // in the first attempt does not stop this one.
                    if (this.EMAIL_SOLICITANTE != this.EMAIL_PETICIONARIO)
                    {
                        try
                        {
                            // A fresh client is built so its recipient list does not still hold
                            // the requester from the first mail.
                            MailNet = new Avalora.Email.smtpMail(MailFrom, MailPassword, SmtpServer, PortSmtp, EnableSsl, UseDefaultCredentials, Timeout);
                            MailNet.Sender = MailFrom;
                            pref = new PREFERENCIAS();
                            // The culture is reset to the default before the applicant lookup so
                            // the requester's language does not carry over when the applicant has
                            // no preference.
                            cultura = GetIdiomaPorDefecto();
                            pref.Obtener(this.EMAIL_SOLICITANTE);
                            if (pref != null && pref.IDIOMA != null)
                            {
                                cultura = pref.IDIOMA.CULTURA;
                            }

                            Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                            // Reuses the From captured from the first mail; if that attempt threw
                            // before capturing it, mailAddress is still null here.
                            MailNet.From = mailAddress;

                            MailNet.To.Add(new MailAddress(this.EMAIL_SOLICITANTE));

                            MailNet.Subject = Resources.Resource.Email_ReservaAprobadaResponsableSala
                                     + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                            MailNet.Body = this.ComponeMailSolicitudAprobada(Rep);
                            MailNet.SendMail();
                        }
                        catch (Exception ex)
                        {
                            IdiomaRecursos();

                            CapturaErroresCorreosReservas(Resources.Resource.AprobacionReservaSolicitante);
                            new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                        }
                    }
                    // IdiomaRecursos is called on every exit path, normal or failing, after the
                    // per-recipient culture switches.
                    IdiomaRecursos();
                }
            }
            catch (Exception ex)
            {
                // Outer catch covers failures outside the per-recipient blocks, such as the guard,
                // the settings helpers or client construction, and reports them with the message
                // for both recipients.
                IdiomaRecursos();

                CapturaErroresCorreosReservas(Resources.Resource.AprobacionReservaSolicitantePeticionario);
                new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }

        /// <summary>
        /// Builds the approval body with the same layout as the request body, headed by the
        /// approval label, without the room account lines and without logging.
        /// </summary>
        private string ComponeMailSolicitudAprobada(RESERVA_REPETICION Rep)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            sb.Append("<head>\n");
            sb.Append("    <title>Untitled Page</title>\n");
            sb.Append("</head>\n");
            sb.Append("<body style=\"background-color:white\">\n");
            sb.Append("    \n");
            sb.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            sb.Append("        <tr>\n");
            sb.Append("            <td align=\"center\">\n");
            sb.Append("            </td>\n");
            sb.Append("        </tr>\n");
            sb.Append("        <tr style=\"background-color:white\">\n");
            sb.Append("            <td style=\"height: 360px\">\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("                                " + Resources.Resource.Email_ReservaAprobadaResponsableSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.SALA.UBICACION + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(this.DESCRIPCION) + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(this.EMAIL_SOLICITANTE) + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            // As in the request body, the requester line is shown only when it differs from the
            // applicant.
            if (this.EMAIL_SOLICITANTE != this.EMAIL_PETICIONARIO)
            {
                sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                sb.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(this.EMAIL_PETICIONARIO) + "   ");
                sb.Append("                            </font></font>\n");
                sb.Append("                </p>\n");
            }

            // Same date and zero-padded time range formatting as the subject lines, using the
            // culture set by the caller.
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            sb.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            sb.Append("                            </font></font>\n");
            sb.Append("                </p>\n");
            sb.Append("                    </blockquote>\n");
            sb.Append("                    <p align=\"justify\">\n");
            sb.Append("                        <strong></strong>&nbsp;\n");
            sb.Append("                    </p>\n");
            sb.Append("                </blockquote>\n");
            sb.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            sb.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            sb.Append("                        \n");
            sb.Append("                         ***</strong>\n");
            sb.Append("                    </span>\n");
            sb.Append("                </p>\n");
            sb.Append("            </td>\n");
            sb.Append("        </tr>\n");
            sb.Append("    </table>\n");
            sb.Append("</body>\n");
            sb.Append("</html>\n");
            return sb.ToString();
        }

        /// <summary>
        /// Static counterpart for cancellations: building and room come from ReservaAntigua, date
        /// and times from Rep. resp selects the subject label for a cancellation by the room
        /// responsible instead of the general cancellation label, and is also passed on to
        /// ComponeMailSolicitudCancelada.
        /// </summary>
        public static void EnviaMailSolicitanteCancelada(RESERVA ReservaAntigua, RESERVA_REPETICION Rep, bool resp = false)
        {
            MailAddress mailAddress = null;
            try
            {
                // The guard is the same as for approvals but evaluated on ReservaAntigua and its
                // room.
                if (ReservaAntigua.EMAIL_PETICIONARIO != string.Empty || ReservaAntigua.SALA.EMAIL_RESPONSABLE != null)
                {
                    PREFERENCIAS pref = new PREFERENCIAS();
                    int PortSmtp = GetPortSmtp();
                    bool EnableSsl = GetEnableSsl();
                    string MailPassword = GetEmailPassword();
                    bool UseDefaultCredentials = GetUseDefaultCredentials();
                    string MailFrom = GetMailFrom();
                    string SmtpServer = GetSmtpServer();
                    int Timeout = GetTimeout();
                    string cultura = GetIdiomaPorDefecto();
                    Avalora.Email.smtpMail MailNet = new Avalora.Email.smtpMail(MailFrom, MailPassword, SmtpServer, PortSmtp, EnableSsl, UseDefaultCredentials, Timeout);

                    try
                    {
                        // Language lookup is for the requester of ReservaAntigua; the default
                        // culture from GetIdiomaPorDefecto stays when no IDIOMA is found.
                        pref.Obtener(ReservaAntigua.EMAIL_PETICIONARIO);
                        if (pref != null && pref.IDIOMA != null)
                        {
                            cultura = pref.IDIOMA.CULTURA;
                        }

                        // Culture is set before the subject and body are built because both read
                        // Resources.Resource.
                        Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                        MailNet.Sender = MailFrom;
                        var personas = (WSRalvavexBuscador.WsPersona[])HttpContext.Current.Session["PERSONAS_SESION"];
                        if (ReservaAntigua != null && ReservaAntigua.SALA != null)
                        {
                            // Unlike the approval mail, From is the logged-in session user, with a
                            // display name of NOMBRE, APELLIDO1 and APELLIDO2 joined by spaces.
                            string Name = ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).NOMBRE + " " + ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO1 + " " + ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO2;
                            MailNet.From = new MailAddress(((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, Name);
                        }

                        // Captured so the applicant's mail uses the same sender as the
                        // requester's.
                        mailAddress = MailNet.From;
                        MailNet.To.Add(new MailAddress(ReservaAntigua.EMAIL_PETICIONARIO));

                        // resp=true gives the responsible-cancellation subject; the default false
                        // gives the general cancellation subject. Both append building, room, long
                        // date and the "HH:mm - HH:mm" range.
                        if (resp)
                        {
                            MailNet.Subject = Resources.Resource.Email_ReservaCanceladaResponsableSala + ": " + ReservaAntigua.SALA.EDIFICIO.DESC_EDIFICIO + " " + ReservaAntigua.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                        }
                        else
                        {
                            MailNet.Subject = Resources.Resource.Email_CancelacionReserva + ": " + ReservaAntigua.SALA.EDIFICIO.DESC_EDIFICIO + " " + ReservaAntigua.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                        }

                        // The body is built by ComponeMailSolicitudCancelada with the same resp
                        // flag, so subject and body follow the same case.
                        MailNet.Body = ComponeMailSolicitudCancelada(Rep, ReservaAntigua, resp);
                        MailNet.SendMail();
                    }
                    catch (Exception ex)
                    {
                        IdiomaRecursos();
                        // Reports a failure of the requester's mail only; the applicant's mail is
                        // still attempted below.
                        CapturaErroresCorreosReservas(Resources.Resource.CancelacionReservaPeticionario);
                        new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                    }

                    // Second mail only when the old reservation's applicant and requester
                    // addresses differ.
                    if (ReservaAntigua.EMAIL_SOLICITANTE != ReservaAntigua.EMAIL_PETICIONARIO)
                    {
                        try
                        {
                            // New client so the recipient list starts with only the applicant.
                            MailNet = new Avalora.Email.smtpMail(MailFrom, MailPassword, SmtpServer, PortSmtp, EnableSsl, UseDefaultCredentials, Timeout);
                            MailNet.Sender = MailFrom;
                            pref = new PREFERENCIAS();
                            // Default culture is restored before reading the applicant's
                            // preference so the requester's language does not leak into this mail.
                            cultura = GetIdiomaPorDefecto();
                            pref.Obtener(ReservaAntigua.EMAIL_SOLICITANTE);
                            if (pref != null && pref.IDIOMA != null)
                            {
                                cultura = pref.IDIOMA.CULTURA;
                            }

                            Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                            // Same From as the first mail, which is null if the first attempt
                            // failed before it was captured.
                            MailNet.From = mailAddress;

                            MailNet.To.Add(new MailAddress(ReservaAntigua.EMAIL_SOLICITANTE));

                            if (resp)
                            {
                                MailNet.Subject = Resources.Resource.Email_ReservaCanceladaResponsableSala + ": " + ReservaAntigua.SALA.EDIFICIO.DESC_EDIFICIO + " " + ReservaAntigua.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                            }
                            else
                            {
                                MailNet.Subject = Resources.Resource.Email_CancelacionReserva + ": " + ReservaAntigua.SALA.EDIFICIO.DESC_EDIFICIO + " " + ReservaAntigua.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                            }

                            MailNet.Body = ComponeMailSolicitudCancelada(Rep, ReservaAntigua, resp);
                            MailNet.SendMail();
                        }
                        catch (Exception ex)
                        {
                            IdiomaRecursos();

                            // Failure here is reported with the applicant-specific cancellation
                            // message.
                            CapturaErroresCorreosReservas(Resources.Resource.CancelacionReservaSolicitante);
                            new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                        }
                    }
                    // IdiomaRecursos runs after both attempts on the normal path, as in the
                    // approval method.
                    IdiomaRecursos();
                }
            }
            catch (Exception ex)
            {
                // Outer failures, including those in the guard, settings helpers or client
                // construction, are reported with the message covering both recipients and logged
                // with the session user's email.
                IdiomaRecursos();

                CapturaErroresCorreosReservas(Resources.Resource.CancelacionReservaSolicitantePeticionario);
                new LogEntry(LogType.Info, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }
    }
}
