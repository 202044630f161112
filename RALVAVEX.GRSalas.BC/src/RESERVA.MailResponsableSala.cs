/*
 * Builds and sends the HTML e-mails for room reservations: a notice to the room's responsible
 * person on cancellation, and a confirmation to the requester and, when different, to the person
 * who filed the request. Each send first looks up the recipient's language in PREFERENCIAS and
 * sets the static Resources.Resource.Culture, so that subject and body come out in that language.
 * It then calls IdiomaRecursos to put the culture back to the session language or the configured
 * default. Failures are never rethrown. They are added to a session error list through
 * CapturaErroresCorreosReservas and written with Avalora.LOG. Every path reads HttpContext.Current
 * and the USUARIO_SESION session entry, so these methods run only inside a web request with a
 * logged-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;
using System.Web;
using Avalora.Email;

namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA : System.ComponentModel.INotifyPropertyChanging, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the HTML body that asks the room's responsible person to manage a new request.
        /// It uses this reservation's description and e-mails, the given repetition's date and
        /// times, and a link that carries an encrypted reference to the reservation and repetition.
        /// </summary>
        private string ComponeMailResponsableSala(RESERVA_REPETICION Rep, string emailSolicitante)
        {
            StringBuilder strMensaje = new StringBuilder();
            strMensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            strMensaje.Append("<head>\n");
            strMensaje.Append("    <title>Untitled Page</title>\n");
            strMensaje.Append("</head>\n");
            strMensaje.Append("<body style=\"background-color:white\">\n");
            strMensaje.Append("    \n");
            strMensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            strMensaje.Append("        <tr>\n");
            strMensaje.Append("            <td align=\"center\">\n");
            strMensaje.Append("            </td>\n");
            strMensaje.Append("        </tr>\n");
            strMensaje.Append("        <tr style=\"background-color:white\">\n");
            strMensaje.Append("            <td style=\"height: 360px\">\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The building, room and location text from this.SALA is appended as it is. The
            // user-typed description and e-mail lines below are passed through HtmlEncode.
            strMensaje.Append("                                " + Resources.Resource.Email_SolicitudReserva + ": " + this.SALA.EDIFICIO.DESC_EDIFICIO + " " + this.SALA.DESC_SALA + " " + this.SALA.UBICACION + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(DESCRIPCION) + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(emailSolicitante) + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            // The peticionario paragraph is added only when it differs from the solicitante, so a
            // self-made request shows a single person. Equality is ordinal string comparison, so
            // addresses that differ only in letter case still produce both lines.
            if (EMAIL_SOLICITANTE != EMAIL_PETICIONARIO) 
            {
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                strMensaje.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(EMAIL_PETICIONARIO) + "   ");
                strMensaje.Append("                            </font></font>\n");
                strMensaje.Append("                </p>\n");
            }
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Only the Hours and Minutes of each TimeSpan are printed, each padded to two digits.
            // For example, HORA_INI 9 h 5 min and HORA_FIN 10 h 30 min give "09:05 - 10:30", and
            // any whole days in the span are dropped.
            strMensaje.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            string idCifrado = string.Empty;
            string url = string.Empty;
            // The link target is built from the current request's scheme, authority and
            // application path, followed by /ReservaExt.aspx. The address in the mail therefore
            // matches the host the sender used.
            url = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + HttpContext.Current.Request.ApplicationPath + "/ReservaExt.aspx";
            // The plain text before encryption is four semicolon-separated fields: the responsible
            // e-mail, the literal GestionReserva, the reservation id and the repetition id. For
            // example, reservation 12 and repetition 3 give "<responsable>;GestionReserva;12;3".
            idCifrado = this.SALA.EMAIL_RESPONSABLE + ";GestionReserva;" + ID_RESERVA.ToString() + ";" + Rep.ID_REPETICION.ToString();
            // The key material is looked for in a Claves folder under the application base
            // directory.
            string ruta = AppDomain.CurrentDomain.BaseDirectory + "Claves";
            if (!System.IO.Directory.Exists(ruta))
            {
                ruta = @"C:\usuario\desarrollo_3\RALVAVEX_GRSalas\Development\RALVAVEX.GRSalas.UI\Claves";
            }
            // The key file name comes from the ficheroClaves app setting joined to that folder. If
            // the setting is absent, ToString on the null value throws and the whole body is not
            // built.
            idCifrado = Avalora.Criptography.Criptography.Cifrar(idCifrado
                , string.Format(@"{0}\{1}", ruta, System.Configuration.ConfigurationManager.AppSettings["ficheroClaves"].ToString()));
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The query string carries the repetition id in clear under Rep and the encrypted text
            // under ID. The target page receives both.
            strMensaje.Append(Resources.Resource.Email_EnlaceReserva +
                              "                                <a href=" + url + "?Rep=" + Rep.ID_REPETICION.ToString() + "&ID=" +
                              idCifrado + "> " + Resources.Resource.PulseAqui + " <a/>   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                    </blockquote>\n");
            strMensaje.Append("                    <p align=\"justify\">\n");
            strMensaje.Append("                        <strong></strong>&nbsp;\n");
            strMensaje.Append("                    </p>\n");
            strMensaje.Append("                </blockquote>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            strMensaje.Append("                        \n");
            strMensaje.Append("                         ***</strong>\n");
            strMensaje.Append("                    </span>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("            </td>\n");
            strMensaje.Append("        </tr>\n");
            strMensaje.Append("    </table>\n");
            strMensaje.Append("</body>\n");
            strMensaje.Append("</html>\n");
            // The returned markup is one string. The caller assigns it to the mail body as is.
            return strMensaje.ToString();
        }

        /// <summary>
        /// Tells the room's responsible person that the given repetition of ReservaAntigua was
        /// cancelled. Nothing is sent when the room has no responsible e-mail. Any failure is
        /// logged, recorded in the session error list and swallowed, so the caller cannot tell
        /// whether the mail went out.
        /// </summary>
        public void EnviaMailResponsableSalaCancelacion(RESERVA ReservaAntigua, RESERVA_REPETICION Rep)
        {
            try
            {
                // Both tests are needed: a null address passes the first comparison and is stopped
                // only by the second.
                if (ReservaAntigua.SALA.EMAIL_RESPONSABLE != string.Empty
                    && ReservaAntigua.SALA.EMAIL_RESPONSABLE != null)
                {
                    PREFERENCIAS pre = new PREFERENCIAS();
                    pre.Obtener(ReservaAntigua.SALA.EMAIL_RESPONSABLE);
                    // The language falls back to the IdiomaPorDefecto setting unless the
                    // responsible person has a stored preference with an IDIOMA. In that case its
                    // CULTURA replaces the default.
                    string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (pre != null)
                    {
                        if (pre.IDIOMA != null)
                        {
                            cultura = pre.IDIOMA.CULTURA;
                        }
                    }
                    // Resources.Resource.Culture is static and shared by every later resource
                    // lookup. From here until IdiomaRecursos runs, all resource text, including
                    // the subject and body below, is in the recipient's language.
                    Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                    int puerto = GetPortSmtp();
                    bool activar = GetEnableSsl();
                    string clave = GetEmailPassword();
                    bool defecto = GetUseDefaultCredentials();
                    string envio = GetMailFrom();
                    string servidor = GetSmtpServer();
                    int timeout = GetTimeout();
                    // SMTP port, SSL flag, credentials, sender account, server and timeout all
                    // come from the Get* helpers. A new client is made for every mail.
                    smtpMail O_email = new smtpMail(envio, clave, servidor, puerto, activar, defecto, timeout);
                    O_email.Sender = envio;
                    // The display name joins NOMBRE and both surnames from the session user,
                    // separated by spaces. The session entry must exist and be a BC.USUARIO, or
                    // the cast fails and the catch handles it.
                    string Nombre = ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).NOMBRE + " " +
                                    ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).APELLIDO1 + " " +
                                    ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).APELLIDO2;
                    // From shows the logged-in user's address and name. Sender stays the
                    // configured account that authenticates with the server.
                    O_email.From = new System.Net.Mail.MailAddress(((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL, Nombre);
                    O_email.To.Add(new System.Net.Mail.MailAddress(Rep.SALA.EMAIL_RESPONSABLE));
                    // For example, the subject reads "<cancellation text>: <building> <room> <long
                    // date> 09:05 - 10:30", with the long date pattern taken from the recipient's
                    // culture.
                    O_email.Subject = Resources.Resource.Email_CancelacionReserva + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                    O_email.Body = ComponeMailResponsableSalaCancelacion(ReservaAntigua, Rep);
                    O_email.SendMail();
                }
                // The culture is restored even when no mail was sent, because the session language
                // may have been changed earlier in the same request.
                IdiomaRecursos();
            }
            catch (Exception err)
            {
                // The culture is restored before the error text is formatted, so the message
                // stored for the user is in the user's own language and not the recipient's.
                IdiomaRecursos();
                // The stored error names the room's responsible e-mail and room description
                // through the CancelacionReservaResponsableSala format.
                CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionReservaResponsableSala, ReservaAntigua.SALA.EMAIL_RESPONSABLE, ReservaAntigua.SALA.DESC_SALA));
                // The log entry records the application name, declaring type, method name, the
                // session user's e-mail and only the exception message.
                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error
                            , System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                            , System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName
                            , System.Reflection.MethodBase.GetCurrentMethod().Name
                            , ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL
                            , err.Message);
                
            }
        }

        /// <summary>
        /// This static variant works on the DatoReserva transfer object. It finds the repetition
        /// whose ID_REPETICION equals idRepeticion and mails its room's responsible person, but
        /// only while that repetition is still current.
        /// </summary>
        public static void EnviaMailResponsableSalaCancelacionConDato(DatoReserva ReservaAntigua, int idRepeticion)
        {
            // Each repetition runs in its own try. An exception while handling the matching one is
            // logged, and the loop then moves on to the remaining items.
            foreach (DatoReservaRepeticion Rep in ReservaAntigua.RESERVA_REPETICION)
            {
                try
                {
                    if (Rep.ID_REPETICION == idRepeticion)
                    {
                        // A repetition is skipped when its ESTADO text, lower-cased, is "c", or
                        // when its date is before today. Cancelling a past or already-"C"
                        // repetition therefore sends nothing.
                        if (Rep.ESTADO.ToString().ToLower() != "c" && Rep.FECHA >= DateTime.Today)
                        {
                            if (Rep.SALA.EMAIL_RESPONSABLE != string.Empty
                                && Rep.SALA.EMAIL_RESPONSABLE != null)
                            {
                                PREFERENCIAS pre = new PREFERENCIAS();
                                pre.Obtener(Rep.SALA.EMAIL_RESPONSABLE);
                                string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                if (pre != null)
                                {
                                    if (pre.IDIOMA != null)
                                    {
                                        cultura = pre.IDIOMA.CULTURA;
                                    }
                                }
                                Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                                int puerto = GetPortSmtp();
                                bool activar = GetEnableSsl();
                                string clave = GetEmailPassword();
                                bool defecto = GetUseDefaultCredentials();
                                string envio = GetMailFrom();
                                string servidor = GetSmtpServer();
                                int timeout = GetTimeout();
                                smtpMail O_email = new smtpMail(envio, clave, servidor, puerto, activar, defecto, timeout);
                                O_email.Sender = envio;
                                string Nombre = ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).NOMBRE + " " +
                                                ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).APELLIDO1 + " " +
                                                ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).APELLIDO2;
                                O_email.From = new System.Net.Mail.MailAddress(((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL, Nombre);
                                O_email.To.Add(new System.Net.Mail.MailAddress(Rep.SALA.EMAIL_RESPONSABLE));
                                O_email.Subject = Resources.Resource.Email_CancelacionReserva + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                                // The body builder searches the same collection again by
                                // idRepeticion, so it renders the same repetition this loop
                                // matched.
                                O_email.Body = ComponeMailResponsableSalaCancelacionConDato(ReservaAntigua, idRepeticion);
                                O_email.SendMail();
                                // The culture is restored right after a successful send. On the
                                // paths that skip sending it was never changed.
                                IdiomaRecursos();
                            }
                        }
                        // Returning once the id is found stops the search, whether or not a mail
                        // was sent. Later repetitions are never examined.
                        return;
                    }
                }
                catch (Exception err)
                {
                    IdiomaRecursos();
                    // The error message uses Rep.SALA, the room of the repetition being handled
                    // when the exception occurred.
                    CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionReservaResponsableSala, Rep.SALA.EMAIL_RESPONSABLE, Rep.SALA.DESC_SALA));
                    new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error
                                , System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                                , System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName
                                , System.Reflection.MethodBase.GetCurrentMethod().Name
                                , ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL
                                , err.Message);
                }
            }
        }

        /// <summary>
        /// Builds the cancellation notice body. Room, building, location, date and times come from
        /// rep; description and e-mails come from RvaOld. Unlike the request mail, it has no
        /// management link.
        /// </summary>
        private string ComponeMailResponsableSalaCancelacion(RESERVA RvaOld, RESERVA_REPETICION rep)
        {
            StringBuilder strMensaje = new StringBuilder();
            strMensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            strMensaje.Append("<head>\n");
            strMensaje.Append("    <title>Untitled Page</title>\n");
            strMensaje.Append("</head>\n");
            strMensaje.Append("<body style=\"background-color:white\">\n");
            strMensaje.Append("    \n");
            strMensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            strMensaje.Append("        <tr>\n");
            strMensaje.Append("            <td align=\"center\">\n");
            strMensaje.Append("            </td>\n");
            strMensaje.Append("        </tr>\n");
            strMensaje.Append("        <tr style=\"background-color:white\">\n");
            strMensaje.Append("            <td style=\"height: 360px\">\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_CancelacionReserva + ": " + rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + rep.SALA.DESC_SALA + " " + rep.SALA.UBICACION + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(RvaOld.DESCRIPCION) + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(RvaOld.EMAIL_SOLICITANTE) + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            // As in the request mail, the peticionario line appears only when that address differs
            // from the solicitante.
            if (RvaOld.EMAIL_SOLICITANTE != RvaOld.EMAIL_PETICIONARIO) 
            {
                strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                strMensaje.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(RvaOld.EMAIL_PETICIONARIO) + "   ");
                strMensaje.Append("                            </font></font>\n");
                strMensaje.Append("                </p>\n");
            }
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            strMensaje.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00") + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00") + "   ");
            strMensaje.Append("                            </font></font>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("                    </blockquote>\n");
            strMensaje.Append("                    <p align=\"justify\">\n");
            strMensaje.Append("                        <strong></strong>&nbsp;\n");
            strMensaje.Append("                    </p>\n");
            strMensaje.Append("                </blockquote>\n");
            strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            strMensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            strMensaje.Append("                        \n");
            strMensaje.Append("                         ***</strong>\n");
            strMensaje.Append("                    </span>\n");
            strMensaje.Append("                </p>\n");
            strMensaje.Append("            </td>\n");
            strMensaje.Append("        </tr>\n");
            strMensaje.Append("    </table>\n");
            strMensaje.Append("</body>\n");
            strMensaje.Append("</html>\n");
            return strMensaje.ToString();
        }

        /// <summary>
        /// Same layout as the RESERVA-based cancellation body, but read from the DatoReserva
        /// transfer object. It returns an empty string when no repetition has idRepeticion.
        /// </summary>
        private static string ComponeMailResponsableSalaCancelacionConDato(DatoReserva RvaOld, int idRepeticion)
        {
            StringBuilder strMensaje = new StringBuilder();
            foreach (DatoReservaRepeticion rep in RvaOld.RESERVA_REPETICION)
            {
                if (rep.ID_REPETICION == idRepeticion)
                {
                    strMensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
                    strMensaje.Append("<head>\n");
                    strMensaje.Append("    <title>Untitled Page</title>\n");
                    strMensaje.Append("</head>\n");
                    strMensaje.Append("<body style=\"background-color:white\">\n");
                    strMensaje.Append("    \n");
                    strMensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
                    strMensaje.Append("        <tr>\n");
                    strMensaje.Append("            <td align=\"center\">\n");
                    strMensaje.Append("            </td>\n");
                    strMensaje.Append("        </tr>\n");
                    strMensaje.Append("        <tr style=\"background-color:white\">\n");
                    strMensaje.Append("            <td style=\"height: 360px\">\n");
                    strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    strMensaje.Append("                                " + Resources.Resource.Email_CancelacionReserva + ": " + rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + rep.SALA.DESC_SALA + " " + rep.SALA.UBICACION + "   ");
                    strMensaje.Append("                            </font></font>\n");
                    strMensaje.Append("                </p>\n");
                    strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    strMensaje.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(RvaOld.DESCRIPCION) + "   ");
                    strMensaje.Append("                            </font></font>\n");
                    strMensaje.Append("                </p>\n");
                    strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    strMensaje.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(RvaOld.EMAIL_SOLICITANTE) + "   ");
                    strMensaje.Append("                            </font></font>\n");
                    strMensaje.Append("                </p>\n");
                    if (RvaOld.EMAIL_SOLICITANTE != RvaOld.EMAIL_PETICIONARIO)
                    {
                        strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                        strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                        strMensaje.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(RvaOld.EMAIL_PETICIONARIO) + "   ");
                        strMensaje.Append("                            </font></font>\n");
                        strMensaje.Append("                </p>\n");
                    }
                    strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    strMensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    strMensaje.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00") + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00") + "   ");
                    strMensaje.Append("                            </font></font>\n");
                    strMensaje.Append("                </p>\n");
                    strMensaje.Append("                    </blockquote>\n");
                    strMensaje.Append("                    <p align=\"justify\">\n");
                    strMensaje.Append("                        <strong></strong>&nbsp;\n");
                    strMensaje.Append("                    </p>\n");
                    strMensaje.Append("                </blockquote>\n");
                    strMensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    strMensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
                    strMensaje.Append("                        \n");
                    strMensaje.Append("                         ***</strong>\n");
                    strMensaje.Append("                    </span>\n");
                    strMensaje.Append("                </p>\n");
                    strMensaje.Append("            </td>\n");
                    strMensaje.Append("        </tr>\n");
                    strMensaje.Append("    </table>\n");
                    strMensaje.Append("</body>\n");
                    strMensaje.Append("</html>\n");
                    // Only the first repetition with the id is rendered. Stopping here keeps a
                    // duplicate id from appending a second HTML document.
                    break;
                }
            }
            return strMensaje.ToString();
        }

        /// <summary>
        /// Confirms a new reservation: first to the peticionario, then, when different, to the
        /// solicitante. Each mail is in the recipient's own language. The two sends have separate
        /// try blocks, so a failure on the first does not stop the second.
        /// </summary>
        public void EnviaMailSolicitante(RESERVA_REPETICION Rep)
        {
            try
            {
                // Only the empty string is screened here. Mail setup and the rest of the method
                // run for any other value.
                if (this.EMAIL_PETICIONARIO != string.Empty)
                {
                    PREFERENCIAS pre = new PREFERENCIAS();
                    pre.Obtener(this.EMAIL_PETICIONARIO);
                    string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (pre != null)
                    {
                        if (pre.IDIOMA != null)
                        {
                            cultura = pre.IDIOMA.CULTURA;
                        }
                    }
                    Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                    int puerto = GetPortSmtp();
                    bool activar = GetEnableSsl();
                    string clave = GetEmailPassword();
                    bool defecto = GetUseDefaultCredentials();
                    string envio = GetMailFrom();
                    string servidor = GetSmtpServer();
                    int timeout = GetTimeout();
                    // The client built here serves only the first mail. The second mail builds its
                    // own.
                    smtpMail O_email = new smtpMail(envio, clave, servidor, puerto, activar, defecto, timeout);
                    try
                    {
                        O_email.Sender = envio;
                        // The message is addressed from and to the peticionario, with
                        // NOMBRE_PETICIONARIO as display name.
                        O_email.From = new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);                        
                        O_email.To.Add(new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO));
                        O_email.Subject = Resources.Resource.Email_ReservaSalaSolicitante + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                        O_email.Body = ComponeMailSolicitud(Rep);
                        O_email.SendMail();
                    }
                    catch (Exception ex)
                    {
                        IdiomaRecursos();
                        CapturaErroresCorreosReservas(Resources.Resource.NuevaReservaPeticionario);
                        // The logged text includes the stack trace and, when present, the inner
                        // exception's text and stack trace. This is more detail than the outer
                        // catch records.
                        string mensaje = ex.Message + ex.StackTrace;
                        if (ex.InnerException != null)
                        {
                            mensaje += ex.InnerException.ToString();
                            mensaje += ex.InnerException.StackTrace;
                        }
                        // A failure of one recipient's mail is logged as Advertencia. The outer
                        // catch logs as Error, because there the whole process failed before or
                        // between sends.
                        new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Advertencia
                            , System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                            , System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName
                            , System.Reflection.MethodBase.GetCurrentMethod().Name
                            , ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL
                            , mensaje);

                    }
                    // When solicitante and peticionario are the same address, one mail covers both
                    // and no second send is made.
                    if (EMAIL_SOLICITANTE != EMAIL_PETICIONARIO)
                    {
                        try
                        {
                            // A new client is created so the second message's To list holds only
                            // the solicitante and not the first recipient as well.
                            O_email = new smtpMail(envio, clave, servidor, puerto, activar, defecto, timeout);
                            O_email.Sender = envio;
                            pre = new PREFERENCIAS();
                            // The culture is reset to the default before the lookup, so the
                            // solicitante does not inherit the peticionario's language when no
                            // preference is stored.
                            cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                            pre.Obtener(this.EMAIL_SOLICITANTE);
                            if (pre != null)
                            {
                                if (pre.IDIOMA != null)
                                {
                                    cultura = pre.IDIOMA.CULTURA;
                                }
                            }
                            Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);                            
                            O_email.From = new System.Net.Mail.MailAddress(this.EMAIL_SOLICITANTE, this.NOMBRE_SOLICITANTE);
                            O_email.To.Add(new System.Net.Mail.MailAddress(this.EMAIL_SOLICITANTE));
                            O_email.Subject = Resources.Resource.Email_ReservaSalaSolicitante + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                            O_email.Body = ComponeMailSolicitud(Rep);
                            O_email.SendMail();
                        }
                        catch (Exception ex)
                        {
                            string mensaje = ex.Message + ex.StackTrace;
                            if (ex.InnerException != null)
                            {
                                mensaje += ex.InnerException.ToString();
                                mensaje += ex.InnerException.StackTrace;
                            }
                            // Restoring the culture before CapturaErroresCorreosReservas makes the
                            // stored NuevaReservaSolicitante text appear in the session language.
                            IdiomaRecursos();
                            CapturaErroresCorreosReservas(Resources.Resource.NuevaReservaSolicitante);
                            new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Advertencia
                                , System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                                , System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName
                                , System.Reflection.MethodBase.GetCurrentMethod().Name
                                , ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL
                                , mensaje);
                        }
                    }
                    // After both attempts, the culture goes back to the session or default
                    // language for the rest of the request.
                    IdiomaRecursos();
                }
            }
            catch (Exception err)
            {
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resources.Resource.NuevaReservaSolicitantePeticionario);
                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error
                        , System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                        , System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName
                        , System.Reflection.MethodBase.GetCurrentMethod().Name
                        , ((BC.USUARIO)HttpContext.Current.Session[@"USUARIO_SESION"]).EMAIL
                        , err.Message);
            }
        }

        /// <summary>
        /// Puts the shared resource culture back to the IDIOMA session value when present, or else
        /// to the IdiomaPorDefecto setting. Every send path calls it after changing the culture for
        /// a recipient.
        /// </summary>
        private static void IdiomaRecursos()
        {
            if (HttpContext.Current.Session["IDIOMA"] != null)
            {
                Resources.Resource.Culture = new System.Globalization.CultureInfo(HttpContext.Current.Session["IDIOMA"].ToString());
            }
            else
            {
                Resources.Resource.Culture = new System.Globalization.CultureInfo(System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
            }
        }

        /// <summary>
        /// Adds one user-facing error text to the listadoErrores list in the session, creating the
        /// list on first use. Messages pile up across calls in the same session until some other
        /// code removes them.
        /// </summary>
        private static void CapturaErroresCorreosReservas(string mensajeError)
        {
            List<string> listaErrores;
            if (HttpContext.Current.Session[@"listadoErrores"] != null)
            {
                listaErrores = (List<string>)HttpContext.Current.Session[@"listadoErrores"];
            }
            else
            {
                listaErrores = new List<string>();
            }
            listaErrores.Add(mensajeError);
            // Session.Add replaces any existing value under the key. Storing the list that was
            // just read therefore keeps a single list with the new message appended.
            HttpContext.Current.Session.Add(@"listadoErrores", listaErrores);
        }
    }
}
