/*
 * Sends cancellation and resource-request emails for room bookings, building each message's
 * subject and HTML body from the booking, its repetitions and the room. Each send builds an
 * smtpMail from the Get* SMTP settings. It then picks the recipient's language from PREFERENCIAS,
 * falling back to a configured default, and writes it into the shared static Resource.Culture
 * before the subject and body are built, so texts and the long date pattern follow that recipient.
 * EnviaMailSolicitanteCanceladaConDato mails the peticionario and, when the address differs, the
 * solicitante, with ComponeMailSolicitudCanceladaConDato producing the body. The two resource-type
 * methods mail the room managers listed for a requested resource type. Failures are caught,
 * reported through CapturaErroresCorreosReservas and logged with the session user's email, and
 * IdiomaRecursos is called when sending ends.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;            

namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Looks up the repetition whose ID_REPETICION equals idRepeticion and, if it is not
        /// cancelled and not in the past, sends up to two cancellation messages: one to
        /// EMAIL_PETICIONARIO and, when EMAIL_SOLICITANTE differs, a second to it. resp switches
        /// the subject and heading to the room-manager cancellation text, and baja is passed
        /// through to add the reason paragraph to the body. Nothing is returned; failures end in
        /// CapturaErroresCorreosReservas and a log entry instead of reaching the caller.
        /// </summary>
        public static void EnviaMailSolicitanteCanceladaConDato(DatoReserva ReservaAntigua, int idRepeticion, bool resp = false, bool baja = false)
        {
            // from keeps the first message's From so the second message shows the same sender. It
            // stays null if the first try fails before From is read back.
            System.Net.Mail.MailAddress from = null;
            try
            {
                // Only the first repetition with a matching id is handled, because the loop breaks
                // right after it whatever the state checks decide. If no repetition matches, no
                // mail is sent and the loop simply ends.
                foreach (DatoReservaRepeticion rep in ReservaAntigua.RESERVA_REPETICION)
                {
                    if (rep.ID_REPETICION == idRepeticion)
                    {
                        // ESTADO is turned into a lowercase string, so a state of either 'C' or
                        // 'c' skips the mail. FECHA >= DateTime.Today keeps today's repetition and
                        // later ones; for a repetition dated yesterday nothing is sent.
                        if (rep.ESTADO.ToString().ToLower() != "c" && rep.FECHA >= DateTime.Today)
                        {
                            // EMAIL_PETICIONARIO is compared only with string.Empty, so a null
                            // value passes this half of the test. The room's EMAIL_RESPONSABLE
                            // being non-null is enough to enter even when the peticionario address
                            // is empty.
                            if (rep.ESTADO.ToString().ToLower() != "c" && (ReservaAntigua.EMAIL_PETICIONARIO != string.Empty || rep.SALA.EMAIL_RESPONSABLE != null))
                            {
                             
                                // SMTP settings are read once here and reused for both messages,
                                // so the second smtpMail is built with the same host, port, SSL,
                                // credential and timeout values as the first.
                                PREFERENCIAS preferencias = new PREFERENCIAS();
                                int port = GetPortSmtp();
                                bool enable = GetEnableSsl();
                                String password = GetEmailPassword();
                                bool credenciales = GetUseDefaultCredentials();
                                string mailFrom = GetMailFrom();
                                String host = GetSmtpServer();
                                int timeout = GetTimeout();
                                // cultura starts from the configured default and is replaced only
                                // when the recipient has stored preferences that include a
                                // language.
                                string cultura = GetIdiomaPorDefecto();

                                Avalora.Email.smtpMail sm = new Avalora.Email.smtpMail(mailFrom, password, host, port, enable, credenciales, timeout);

                                try
                                {

                                    //Recursos para envío de Email
                                    preferencias.Obtener(ReservaAntigua.EMAIL_PETICIONARIO);
                                    // preferencias was created with new, so in practice only the
                                    // IDIOMA check decides. A recipient with no stored language
                                    // keeps the default culture.
                                    if (preferencias != null && preferencias.IDIOMA != null)
                                    {
                                        cultura = preferencias.IDIOMA.CULTURA;
                                    }
                                    // Resource.Culture is static and shared, so it must be set
                                    // before the subject and body are built, because both read
                                    // resource texts and the LongDatePattern from it. The body for
                                    // this recipient is composed only after this assignment.
                                    RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                                    // Sender is the configured account address, while From below
                                    // is set to the booking's peticionario, so the two can differ
                                    // on the sent message.
                                    sm.Sender = mailFrom;

                                    RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPersona[] sesion_temp = (RALVAVEX.GRSalas.BC.WSRalvavexBuscador.WsPersona[])System.Web.HttpContext.Current.Session["PERSONAS_SESION"];
                    

                                    if (ReservaAntigua != null && rep.SALA != null)
                                    {
                                        USUARIO u = (USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"];
                                        // The message is shown as coming from the peticionario,
                                        // using NOMBRE_PETICIONARIO as the display name.
                                        sm.From = new System.Net.Mail.MailAddress(ReservaAntigua.EMAIL_PETICIONARIO, ReservaAntigua.NOMBRE_PETICIONARIO);


                                    }
                                    // Read back after the conditional assignment so the
                                    // solicitante's message can reuse exactly the same From value.
                                    from = sm.From;

                                    sm.To.Add(new System.Net.Mail.MailAddress(ReservaAntigua.EMAIL_PETICIONARIO));
                                    // The subject is the text, then building, room, long date, and
                                    // start and end times as two-digit hours and minutes. With
                                    // HORA_INI of 9 h 5 min and HORA_FIN of 10 h 30 min, the time
                                    // part reads "09:05 - 10:30". Hours is only the TimeSpan's
                                    // hour component, so any whole days are not shown.
                                    if (resp)
                                    {
                                        sm.Subject =
                                            RALVAVEX.GRSalas.BC.Resources.Resource.Email_ReservaCanceladaResponsableSala +
                                            ": "
                                            + rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                            + rep.SALA.DESC_SALA + " "
                                            + rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                            + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00")
                                            + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00");
                                    }
                                    else
                                    {
                                        sm.Subject =
                                            RALVAVEX.GRSalas.BC.Resources.Resource.Email_CancelacionReserva +
                                            ": "
                                            + rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                            + rep.SALA.DESC_SALA + " "
                                            + rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                            + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00")
                                            + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00");
                                    }

                                    // The body builder rescans ReservaAntigua for the same
                                    // idRepeticion, so it describes the same repetition as the
                                    // subject, in the culture just set.
                                    sm.Body = ComponeMailSolicitudCanceladaConDato(ReservaAntigua, idRepeticion, resp, baja);
                                    sm.SendMail();
                                }
                                catch (Exception er)
                                {
                                    // IdiomaRecursos runs before the error text is taken from
                                    // Resource, so that text is read after this call rather than
                                    // under the recipient's culture.
                                    IdiomaRecursos();
                                    CapturaErroresCorreosReservas(RALVAVEX.GRSalas.BC.Resources.Resource.CancelacionReservaPeticionario);
                                   
                                    // The log entry needs AppSettings["AplicacionNombre"] and a
                                    // USUARIO in Session["USUARIO_SESION"], so this code expects
                                    // to run inside an ASP.NET request with a session. An
                                    // exception thrown here goes to the outer catch, which also
                                    // skips the solicitante's message.
                                    new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                                }
                 

                                // The second message is sent only when the two addresses differ
                                // under C#'s ordinal, case-sensitive string comparison, so
                                // addresses that differ only in letter case still get two
                                // messages. This block runs even if the first message failed,
                                // because that message had its own try.
                                if (ReservaAntigua.EMAIL_SOLICITANTE != ReservaAntigua.EMAIL_PETICIONARIO)
                                {
                                    try
                                    {
                                        //Recursos para envío de Email
                                        preferencias = new PREFERENCIAS();
                                        // cultura is reset to the default before the solicitante's
                                        // preferences are read, so the peticionario's language
                                        // does not carry over to this message.
                                        cultura = GetIdiomaPorDefecto();
                                        preferencias.Obtener(ReservaAntigua.EMAIL_SOLICITANTE);
                                        if (preferencias != null && preferencias.IDIOMA != null)
                                        {
                                            cultura = preferencias.IDIOMA.CULTURA;
                                        }
                                        RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                                        // A new smtpMail is built from the same settings instead
                                        // of reusing the first one, whose To already holds the
                                        // peticionario's address.
                                        sm = new Avalora.Email.smtpMail(mailFrom, password, host, port, enable, credenciales, timeout);
                                        sm.Sender = mailFrom;

                                        // The solicitante sees the same From as the first message,
                                        // which is the peticionario's address when the room was
                                        // loaded.
                                        sm.From = from;

                                        sm.To.Add(new System.Net.Mail.MailAddress(ReservaAntigua.EMAIL_SOLICITANTE));
                                        if (resp)
                                        {
                                            sm.Subject =
                                                RALVAVEX.GRSalas.BC.Resources.Resource.Email_ReservaCanceladaResponsableSala +
                                                ": "
                                                + rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                                + rep.SALA.DESC_SALA + " "
                                                + rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                                + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00")
                                                + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00");
                                        }
                                        else
                                        {
                                            sm.Subject =
                                                RALVAVEX.GRSalas.BC.Resources.Resource.Email_CancelacionReserva +
                                                ": "
                                                + rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                                + rep.SALA.DESC_SALA + " "
                                                + rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                                + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00")
                                                + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00");

                                        }


                                        // Same body builder and flags as the first message, now
                                        // rendered in the solicitante's culture.
                                        sm.Body = ComponeMailSolicitudCanceladaConDato(ReservaAntigua, idRepeticion, resp, baja);
                                        sm.SendMail();
                                    }
                                    catch (Exception er)
                                    {
                                        IdiomaRecursos();
                                        // This uses a different error text from the peticionario
                                        // branch, so the report shows which of the two messages
                                        // failed.
                                        CapturaErroresCorreosReservas(RALVAVEX.GRSalas.BC.Resources.Resource.CancelacionReservaSolicitante);
                                        new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                                    }
                                }

                     

                            }
                        }
                        break;
                    }

                }
                // Reached after the loop on every path that does not throw, whether or not a mail
                // was sent. Each catch also calls IdiomaRecursos.
                IdiomaRecursos();
            }
            catch (Exception er)
            {
                IdiomaRecursos();
                // Catches whatever the inner blocks let through, including exceptions thrown
                // inside their catch handlers and errors while reading the repetition list or the
                // room. It reports with the combined solicitante/peticionario error text.
                CapturaErroresCorreosReservas(RALVAVEX.GRSalas.BC.Resources.Resource.CancelacionReservaSolicitantePeticionario);

                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

            }
        }
        /// <summary>
        /// Builds the cancellation HTML body for a loaded RESERVA_REPETICION and its RESERVA.
        /// Unlike the ConDato variant, the room comes from RvaOld.SALA rather than from the
        /// repetition, and there is no baja reason paragraph. It reads Resource texts and the date
        /// pattern of Resource.Culture, so the caller must set the culture first.
        /// </summary>
        private static string ComponeMailSolicitudCancelada(RESERVA_REPETICION Rep, RESERVA RvaOld, bool resp = false)
        {
            System.Text.StringBuilder mensaje = new System.Text.StringBuilder();
            mensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            mensaje.Append("<head>\n");
            mensaje.Append("    <title>Untitled Page</title>\n");
            mensaje.Append("</head>\n");
            mensaje.Append("<body style=\"background-color:white\">\n");
            mensaje.Append("    \n");
            mensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            mensaje.Append("        <tr>\n");
            mensaje.Append("            <td align=\"center\">\n");
            mensaje.Append("            </td>\n");
            mensaje.Append("        </tr>\n");
            mensaje.Append("        <tr style=\"background-color:white\">\n");
            mensaje.Append("            <td style=\"height: 360px\">\n");
            mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            if (resp)
            {
                // Building, room and location names are inserted into the HTML as they are; only
                // the description and the email addresses below go through HtmlEncode.
                mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_ReservaCanceladaResponsableSala + ": " + RvaOld.SALA.EDIFICIO.DESC_EDIFICIO + " " + RvaOld.SALA.DESC_SALA + " " + RvaOld.SALA.UBICACION + "   ");
            }
            else
            {
                mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_CancelacionReserva + ": " + RvaOld.SALA.EDIFICIO.DESC_EDIFICIO + " " + RvaOld.SALA.DESC_SALA + " " + RvaOld.SALA.UBICACION + "   ");
            }
            mensaje.Append("                            </font></font>\n");
            mensaje.Append("                </p>\n");

            mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Descripcion + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.DESCRIPCION) + "   ");
            mensaje.Append("                            </font></font>\n");
            mensaje.Append("                </p>\n");
            mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Solicitante + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.EMAIL_SOLICITANTE) + "   ");
            mensaje.Append("                            </font></font>\n");
            mensaje.Append("                </p>\n");
            // The peticionario line is added only when it differs from the solicitante, using the
            // same ordinal comparison the sender uses to decide on a second message.
            if (RvaOld.EMAIL_SOLICITANTE != RvaOld.EMAIL_PETICIONARIO)
            {
                mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Peticionario + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.EMAIL_PETICIONARIO) + "   ");
                mensaje.Append("                            </font></font>\n");
                mensaje.Append("                </p>\n");
            }
            mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Date and time use the same format as the subjects: the culture's long date followed
            // by, for example, "09:05 - 10:30".
            mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                                            + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00")
                                                            + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            mensaje.Append("                            </font></font>\n");
            mensaje.Append("                </p>\n");
            //Pie del Email
            mensaje.Append("                    </blockquote>\n");

            mensaje.Append("                    <p align=\"justify\">\n");
            mensaje.Append("                        <strong></strong>&nbsp;\n");
            mensaje.Append("                    </p>\n");

            mensaje.Append("                </blockquote>\n");

            mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            // MailMensajePie is wrapped in asterisks and shown as small bold text below the
            // booking details.
            mensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + RALVAVEX.GRSalas.BC.Resources.Resource.MailMensajePie + " \n");
            mensaje.Append("                        \n");
            mensaje.Append("                         ***</strong>\n");
            mensaje.Append("                    </span>\n");
            mensaje.Append("                </p>\n");

            mensaje.Append("            </td>\n");
            mensaje.Append("        </tr>\n");
            mensaje.Append("    </table>\n");
            mensaje.Append("</body>\n");
            mensaje.Append("</html>\n");


            return mensaje.ToString();
        }

        /// <summary>
        /// Same layout as ComponeMailSolicitudCancelada, but works on DatoReserva data: it finds
        /// the repetition with idRepeticion and takes the room from that repetition. When no
        /// repetition matches, nothing is appended and the method returns an empty string.
        /// </summary>
        private static string ComponeMailSolicitudCanceladaConDato(DatoReserva RvaOld, int idRepeticion, bool resp = false, bool baja = false)
        {
            System.Text.StringBuilder mensaje = new System.Text.StringBuilder();


            // The break after the first match means duplicate ids yield a single body, built for
            // the first matching repetition in list order.
            foreach (DatoReservaRepeticion rep in RvaOld.RESERVA_REPETICION)
            {
                if (rep.ID_REPETICION == idRepeticion)
                {
                    mensaje.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
                    mensaje.Append("<head>\n");
                    mensaje.Append("    <title>Untitled Page</title>\n");
                    mensaje.Append("</head>\n");
                    mensaje.Append("<body style=\"background-color:white\">\n");
                    mensaje.Append("    \n");
                    mensaje.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
                    mensaje.Append("        <tr>\n");
                    mensaje.Append("            <td align=\"center\">\n");
                    mensaje.Append("            </td>\n");
                    mensaje.Append("        </tr>\n");
                    mensaje.Append("        <tr style=\"background-color:white\">\n");
                    mensaje.Append("            <td style=\"height: 360px\">\n");
                    mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    if (resp)
                    {
                        mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_ReservaCanceladaResponsableSala + ": " + rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + rep.SALA.DESC_SALA + " " + rep.SALA.UBICACION + "   ");
                    }
                    else
                    {
                        mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_CancelacionReserva + ": " + rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + rep.SALA.DESC_SALA + " " + rep.SALA.UBICACION + "   ");
                    }
                    mensaje.Append("                            </font></font>\n");
                    mensaje.Append("                </p>\n");

                    mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Descripcion + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.DESCRIPCION) + "   ");
                    mensaje.Append("                            </font></font>\n");
                    mensaje.Append("                </p>\n");
                    mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Solicitante + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.EMAIL_SOLICITANTE) + "   ");
                    mensaje.Append("                            </font></font>\n");
                    mensaje.Append("                </p>\n");
                    if (RvaOld.EMAIL_SOLICITANTE != RvaOld.EMAIL_PETICIONARIO)
                    {
                        mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                        mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                        mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Peticionario + ": " + System.Web.HttpUtility.HtmlEncode(RvaOld.EMAIL_PETICIONARIO) + "   ");
                        mensaje.Append("                            </font></font>\n");
                        mensaje.Append("                </p>\n");
                    }
                    mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                    mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_FechaHoraReserva + ": " + rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                                                    + " " + rep.HORA_INI.Hours.ToString("00") + ":" + rep.HORA_INI.Minutes.ToString("00")
                                                                    + " - " + rep.HORA_FIN.Hours.ToString("00") + ":" + rep.HORA_FIN.Minutes.ToString("00") + "   ");
                    mensaje.Append("                            </font></font>\n");
                    mensaje.Append("                </p>\n");

                    // baja adds a reason paragraph made entirely of resource texts, with no data
                    // taken from the booking.
                    if (baja)
                    {
                        mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                        mensaje.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                        mensaje.Append("                                " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_Motivo + ": " + RALVAVEX.GRSalas.BC.Resources.Resource.Email_ReservaSalaAnulada_BajaSala2 + "   ");
                        mensaje.Append("                            </font></font>\n");
                        mensaje.Append("                </p>\n");
                    }

                    //Pie del Email
                    mensaje.Append("                    </blockquote>\n");

                    mensaje.Append("                    <p align=\"justify\">\n");
                    mensaje.Append("                        <strong></strong>&nbsp;\n");
                    mensaje.Append("                    </p>\n");

                    mensaje.Append("                </blockquote>\n");

                    mensaje.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                    mensaje.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + RALVAVEX.GRSalas.BC.Resources.Resource.MailMensajePie + " \n");
                    mensaje.Append("                        \n");
                    mensaje.Append("                         ***</strong>\n");
                    mensaje.Append("                    </span>\n");
                    mensaje.Append("                </p>\n");

                    mensaje.Append("            </td>\n");
                    mensaje.Append("        </tr>\n");
                    mensaje.Append("    </table>\n");
                    mensaje.Append("</body>\n");
                    mensaje.Append("</html>\n");
                    break;
                }
            }

            return mensaje.ToString();
        }

        /// <summary>
        /// Sends a resource-request notice for one requested resource type to the room's managers
        /// for that type, and only when the repetition's ESTADO is exactly 'A'. Each
        /// SALA_TIPO_RECURSO entry with the matching ID_TIPO_RECURSO and a non-empty
        /// EMAIL_RESPONSABLE gets its own message, so two entries for the same type produce two
        /// messages. The room comes from Recurso.RESERVA.SALA, while the subject's date and times
        /// come from Rep.
        /// </summary>
        public void EnviaMailResponsableTipoRecurso(RESERVA_TIPO_RECURSO Recurso, RESERVA_REPETICION Rep)
        {
            try
            {
                // 'A' is compared as a char and is case-sensitive. Any other state, including 'a',
                // sends nothing but still reaches IdiomaRecursos.
                if (Rep.ESTADO == 'A')
                {
                    foreach (SALA_TIPO_RECURSO recursoSala in Recurso.RESERVA.SALA.SALA_TIPO_RECURSO)
                    {
                        try
                        {
                            if (recursoSala.ID_TIPO_RECURSO == Recurso.ID_TIPO_RECURSO && !string.IsNullOrEmpty(recursoSala.EMAIL_RESPONSABLE))
                            {

                                // When the resource type is not loaded, it is read by id and its
                                // fields are copied into a new TIPO_RECURSO attached to Recurso.
                                // From then on the property is set, so later managers in the loop
                                // skip this lookup.
                                if (Recurso.TIPO_RECURSO == null)
                                {
                                    TIPO_RECURSO original = new TIPO_RECURSO(Recurso.ID_TIPO_RECURSO);
                                    Recurso.TIPO_RECURSO = new TIPO_RECURSO();
                                    Recurso.TIPO_RECURSO.BAJA = original.BAJA;
                                    Recurso.TIPO_RECURSO.DESC_TIPO_RECURSO = original.DESC_TIPO_RECURSO;
                                    Recurso.TIPO_RECURSO.ID_TIPO_RECURSO = original.ID_TIPO_RECURSO;
                                }

                                // Each manager's message uses that manager's language. The default
                                // here comes straight from AppSettings["IdiomaPorDefecto"], not
                                // from GetIdiomaPorDefecto as in the cancellation mail; a missing
                                // key throws into the per-manager catch.
                                PREFERENCIAS preferencias = new PREFERENCIAS();
                                preferencias.Obtener(recursoSala.EMAIL_RESPONSABLE);
                                string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                if (preferencias != null && preferencias.IDIOMA != null)
                                {
                                    cultura = preferencias.IDIOMA.CULTURA;
                                }
                                // The culture is set before the subject so the resource label and
                                // LongDatePattern follow the manager's language. It stays set for
                                // the next manager until it is overwritten.
                                RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                                // SMTP settings are read again for each manager, unlike the
                                // cancellation method, which reads them once.
                                int port = GetPortSmtp();
                                bool enable = GetEnableSsl();
                                String password = GetEmailPassword();
                                bool credenciales = GetUseDefaultCredentials();
                                string from = GetMailFrom();
                                String host = GetSmtpServer();
                                int timeout = GetTimeout();

                                Avalora.Email.smtpMail sm = new Avalora.Email.smtpMail(from, password, host, port, enable, credenciales, timeout);
                                sm.Sender = from;

                                string solicitante = ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).NOMBRE + " " + ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO1;
                                // From is the peticionario of Recurso.RESERVA, while the body
                                // receives this instance's EMAIL_SOLICITANTE. These come from
                                // different objects unless Recurso.RESERVA is this instance.
                                sm.From = new System.Net.Mail.MailAddress(Recurso.RESERVA.EMAIL_PETICIONARIO, Recurso.RESERVA.NOMBRE_PETICIONARIO);

                                sm.To.Add(new System.Net.Mail.MailAddress(recursoSala.EMAIL_RESPONSABLE));
                                sm.Subject =
                                    RALVAVEX.GRSalas.BC.Resources.Resource.Email_SolicitudRecursoEnSala +
                                    ": "
                                    + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                    + Rep.SALA.DESC_SALA + " "
                                    + Rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                    + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00")
                                    + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                // The body builder gets the repetition, the requested resource,
                                // the room's resource entry and the solicitante address; its
                                // string result becomes the message body.
                                sm.Body = ComponeMailResponsableTipoRecurso(Rep, Recurso, recursoSala, this.EMAIL_SOLICITANTE);

                                sm.SendMail();
                            }

                        }
                        catch (Exception er)
                        {
                            IdiomaRecursos();
                            // The error text itself reads recursoSala.TIPO_RECURSO. If that is null, the
                            // catch throws and the outer catch ends the loop for all remaining
                            // managers.
                            CapturaErroresCorreosReservas(String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.NuevoRecursoReservaResponsable, recursoSala.TIPO_RECURSO.DESC_TIPO_RECURSO, recursoSala.EMAIL_RESPONSABLE));
                            new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);
                        }
                    }
                }
                // Reached once the loop finishes, or straight away when ESTADO is not 'A'.
                IdiomaRecursos();

            }
            catch (Exception er)
            {
                IdiomaRecursos();
                // Covers failures outside the per-manager try, such as reading
                // Recurso.RESERVA.SALA or an exception thrown from the inner catch. It reports
                // with the plural error text, and no further managers are mailed.
                CapturaErroresCorreosReservas(RALVAVEX.GRSalas.BC.Resources.Resource.NuevosRecursosReservaResponsables);

                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);
            }
        }
        /// <summary>
        /// Repetition-level version of EnviaMailResponsableTipoRecurso: the rooms come from
        /// Rep.SALA and the sender from this instance. Unlike the booking-level version, the
        /// matching test runs before the try.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoRepeticion(RESERVA_REPETICION_TIPO_RECURSO Recurso, RESERVA_REPETICION Rep)
        {
            try
            {
                if (Rep.ESTADO == 'A')
                {
                    // original is declared outside the loop and passed to the body builder. For
                    // the first matching manager with no loaded type, it is the instance read by
                    // id; after that it is the copy stored on Recurso.
                    TIPO_RECURSO original = null;
                    // Rooms come from Rep.SALA here. An exception while testing an entry is not
                    // caught per manager, so it reaches the outer catch and the remaining managers
                    // get no message.
                    foreach (SALA_TIPO_RECURSO recursoSala in Rep.SALA.SALA_TIPO_RECURSO)
                    {
                        if (recursoSala.ID_TIPO_RECURSO == Recurso.ID_TIPO_RECURSO && !string.IsNullOrEmpty(recursoSala.EMAIL_RESPONSABLE))
                        {
                            try
                            {

                                if (Recurso.TIPO_RECURSO == null)
                                {
                                    original = new TIPO_RECURSO(Recurso.ID_TIPO_RECURSO);
                                    Recurso.TIPO_RECURSO = new TIPO_RECURSO();
                                    Recurso.TIPO_RECURSO.BAJA = original.BAJA;
                                    Recurso.TIPO_RECURSO.DESC_TIPO_RECURSO = original.DESC_TIPO_RECURSO;
                                    Recurso.TIPO_RECURSO.ID_TIPO_RECURSO = original.ID_TIPO_RECURSO;
                                }
                                else
                                {
                                    original = Recurso.TIPO_RECURSO;
                                }

                                PREFERENCIAS preferencias = new PREFERENCIAS();
                                preferencias.Obtener(recursoSala.EMAIL_RESPONSABLE);
                                string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                if (preferencias != null && preferencias.IDIOMA != null)
                                {
                                    cultura = preferencias.IDIOMA.CULTURA;
                                }
                                RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);
                                int port = GetPortSmtp();
                                bool enable = GetEnableSsl();
                                String password = GetEmailPassword();
                                bool credenciales = GetUseDefaultCredentials();
                                string from = GetMailFrom();
                                String host = GetSmtpServer();
                                int timeout = GetTimeout();

                                Avalora.Email.smtpMail sm = new Avalora.Email.smtpMail(from, password, host, port, enable, credenciales, timeout);
                                sm.Sender = from;

                                string solicitante = ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).NOMBRE + " " + ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO1;
                                // From is this instance's peticionario, not a booking reached
                                // through Recurso.
                                sm.From = new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);

                                sm.To.Add(new System.Net.Mail.MailAddress(recursoSala.EMAIL_RESPONSABLE));
                                sm.Subject =
                                    RALVAVEX.GRSalas.BC.Resources.Resource.Email_SolicitudRecursoEnSala +
                                    ": "
                                    + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " "
                                    + Rep.SALA.DESC_SALA + " "
                                    + Rep.FECHA.ToString(RALVAVEX.GRSalas.BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern)
                                    + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00")
                                    + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");


                                // The body receives the TIPO_RECURSO held in original rather than
                                // Recurso itself, together with this instance's EMAIL_SOLICITANTE.
                                sm.Body = ComponeMailResponsableTipoRecursoRepeticion(Rep, original, recursoSala, this.EMAIL_SOLICITANTE);

                                sm.SendMail();
                            }
                            catch (Exception er)
                            {
                                IdiomaRecursos();
                                CapturaErroresCorreosReservas(String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.NuevoRecursoReservaResponsable, recursoSala.TIPO_RECURSO.DESC_TIPO_RECURSO, recursoSala.EMAIL_RESPONSABLE)); ;
                                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                            }
                        }
                    }
                }
                // As in the booking-level method, IdiomaRecursos runs after the loop on the normal
                // path and in each catch.
                IdiomaRecursos();

            }
            catch (Exception er)
            {
                IdiomaRecursos();
                // This is the same plural error text as the booking-level method, so the report
                // does not show which of the two methods failed.
                CapturaErroresCorreosReservas(RALVAVEX.GRSalas.BC.Resources.Resource.NuevosRecursosReservaResponsables);

                new Avalora.LOG.LogEntry(Avalora.LOG.LogType.Error, System.Configuration.ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

            }
        }
    }    
}
