/*
 * Builds and sends room-reservation meeting emails, each carrying a calendar invitation, and
 * builds the HTML bodies used for cancellation notices. The two HTML composers take a DatoReserva
 * snapshot and a repetition ID and render that one repetition. The getConvocatoria family fills an
 * smtpReunion from reservation or repetition data, and copies subject, body, sender and recipients
 * from an smtpMail that must already be filled in. Both EnviaMailConvocatoriaReunion overloads
 * switch Resource.Culture to the requester's language, build the smtpMail from the SMTP settings,
 * add requester and attendees, attach the invitation and send: one for the whole series, the other
 * once per repetition. Failures are caught, reported through CapturaErroresCorreosReservas and
 * logged against the session user, then IdiomaRecursos is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Av = Avalora;
using System.Net.Mail;
using System.Configuration;
using System.Web;
using System.Data.SqlClient;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Reflection;
using System.Xml.Serialization;
using System.Linq.Dynamic.Core;
using Avalora.Email;
using RALVAVEX.GRSalas.BC.Resources;

namespace RALVAVEX.GRSalas.BC


{
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region Metodos auxiliares

        /// <summary>
        /// Compone el correo electrónico para la cancelación de una reserva
        /// </summary>
        /// <param name="ReservaAntigua">Reserva</param>
        private static string ComponeMailCancelacion(DatoReserva ReservaAntigua, int idRepeticion)
        {
            // The body is built only for the first repetition whose ID_REPETICION equals
            // idRepeticion. If no repetition matches, nothing is appended and the method returns
            // an empty string.
            StringBuilder Mensaje = new StringBuilder();
            foreach (DatoReservaRepeticion item in ReservaAntigua.RESERVA_REPETICION)
            {
                if (item.ID_REPETICION == idRepeticion)
                {
                    Mensaje.Append(@"<html xmlns=""http://www.w3.org/1999/xhtml"" >" + "\n");
                    Mensaje.Append(@"<head>" + "\n");
                    Mensaje.Append(@"    <title>Untitled Page</title>" + "\n");
                    Mensaje.Append(@"</head>" + "\n");
                    Mensaje.Append(@"<body style=""background-color:white"">" + "\n");
                    Mensaje.Append(@"    " + "\n");
                    Mensaje.Append(@"    <table align=""center"" border=""0"" cellpadding=""1"" cellspacing=""1"" style=""background-color:#00245D;width:75% "">" + "\n");
                    Mensaje.Append(@"        <tr>" + "\n");
                    Mensaje.Append(@"            <td align=""center"">" + "\n");
                    Mensaje.Append(@"            </td>" + "\n");
                    Mensaje.Append(@"        </tr>" + "\n");
                    Mensaje.Append(@"        <tr style=""background-color:white"">" + "\n");
                    Mensaje.Append(@"            <td style=""height: 360px"">" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    // The room line joins building description, room description and UBICACION
                    // with single spaces, then HTML-encodes the result. Characters such as < or &
                    // in those names therefore show as text instead of being read as markup.
                    Mensaje.Append(@"                                " + Resource.Email_CancelacionRecursoEnSala + ": " + HttpUtility.HtmlEncode(item.SALA.EDIFICIO.DESC_EDIFICIO + " " + item.SALA.DESC_SALA + " " + item.SALA.UBICACION) + @"   " + "\n");   
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    // The description, requester and petitioner come from the parent reservation,
                    // while room, date and times come from the matched repetition.
                    Mensaje.Append(@"                                " + Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(ReservaAntigua.DESCRIPCION) +  @"   " + "\n");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    Mensaje.Append(@"                                " + Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(ReservaAntigua.EMAIL_SOLICITANTE) +  @"   " + "\n");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    // The petitioner line appears only when the two addresses differ under
                    // ordinal, case-sensitive string comparison. So "Ana@x" and "ana@x" produce
                    // both lines.
                    if (ReservaAntigua.EMAIL_SOLICITANTE != ReservaAntigua.EMAIL_PETICIONARIO)
                    {
                        Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                        Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                        Mensaje.Append(@"                                " + Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(ReservaAntigua.EMAIL_PETICIONARIO) +  @"   " + "\n");
                        Mensaje.Append(@"                            </font></font>" + "\n");
                        Mensaje.Append(@"                </p>" + "\n");
                    }
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    // The date uses the long date pattern of Resource.Culture, so it follows
                    // whatever culture was set before this call. Times come from the TimeSpan
                    // Hours and Minutes parts padded to two digits: HORA_INI 9:05 and HORA_FIN
                    // 10:30 give "09:05 - 10:30".
                    Mensaje.Append(@"                                " + Resource.Email_FechaHoraReserva + ": " + item.FECHA.ToString(Resource.Culture.DateTimeFormat.LongDatePattern) + " " + item.HORA_INI.Hours.ToString("00") + ":" + item.HORA_INI.Minutes.ToString("00") + " - " + item.HORA_FIN.Hours.ToString("00") + ":" + item.HORA_FIN.Minutes.ToString("00") + @"   " + "\n");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                </blockquote>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"">" + "\n");
                    Mensaje.Append(@"                        <strong></strong>&nbsp;" + "\n");
                    Mensaje.Append(@"                    </p>" + "\n");
                    Mensaje.Append(@"                    </blockquote>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                    <span style=""font-size: 8pt; color: #BFA13E; font-family: Arial""><strong>*** " + Resource.MailMensajePie + " " + "\n");
                    // AppSettings["URL"] is concatenated directly with "Pages/Portada.aspx", so
                    // the setting needs a trailing slash. A value ending in "/app/" yields
                    // ".../app/Pages/Portada.aspx", both as the href and as the visible text.
                    Mensaje.Append(@"                        <a href=""" + ConfigurationManager.AppSettings["URL"] + @"Pages/Portada.aspx"">" + ConfigurationManager.AppSettings["URL"] + @"Pages/Portada.aspx</a>" + "\n");
                    Mensaje.Append(@"                         ***</strong>" + "\n");
                    Mensaje.Append(@"                    </span>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"            </td>" + "\n");
                    Mensaje.Append(@"        </tr>" + "\n");
                    Mensaje.Append(@"    </table>" + "\n");
                    Mensaje.Append(@"</body>" + "\n");
                    Mensaje.Append(@"</html>" + "\n");
                    // Stopping at the first match means later repetitions that share the same ID
                    // never add a second copy of the page.
                    break;
                }
            }
            // The result is either one complete HTML document or an empty string.
            return Mensaje.ToString();
        }
        /// <summary>
        /// This builds the cancellation body for one repetition of a snapshot, with the same fields
        /// as ComponeMailCancelacion plus a line naming the cancelled resource. The footer carries
        /// no portal link. It returns an empty string when idRepeticion is not found.
        /// </summary>
        private static string ComponeMailResponsableTipoRecursoCancelacionConDato(DatoReserva ReservaAntigua, int idRepeticion, string DescRecurso)
        {
            StringBuilder Mensaje = new StringBuilder();
            foreach (DatoReservaRepeticion item in ReservaAntigua.RESERVA_REPETICION)
            {
                if (item.ID_REPETICION == idRepeticion)
                {
                    Mensaje.Append(@"<html xmlns=""http://www.w3.org/1999/xhtml"" >" + "\n");
                    Mensaje.Append(@"<head>" + "\n");
                    Mensaje.Append(@"    <title>Untitled Page</title>" + "\n");
                    Mensaje.Append(@"</head>" + "\n");
                    Mensaje.Append(@"<body style=""background-color:white"">" + "\n");
                    Mensaje.Append(@"    " + "\n");
                    Mensaje.Append(@"    <table align=""center"" border=""0"" cellpadding=""1"" cellspacing=""1"" style=""background-color:#00245D;width:75% "">" + "\n");
                    Mensaje.Append(@"        <tr>" + "\n");
                    Mensaje.Append(@"            <td align=""center"">" + "\n");
                    Mensaje.Append(@"            </td>" + "\n");
                    Mensaje.Append(@"        </tr>" + "\n");
                    Mensaje.Append(@"        <tr style=""background-color:white"">" + "\n");
                    Mensaje.Append(@"            <td style=""height: 360px"">" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    // The value lines here end without "\n", so the value and its closing font
                    // tags share a source line. This changes only the raw HTML text, not how it
                    // renders.
                    Mensaje.Append(@"                                " + Resource.Email_CancelacionRecursoEnSala + ": " + HttpUtility.HtmlEncode(item.SALA.EDIFICIO.DESC_EDIFICIO + " " + item.SALA.DESC_SALA + " " + item.SALA.UBICACION) + @"   ");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    Mensaje.Append(@"                                " + Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(ReservaAntigua.DESCRIPCION) + @"   ");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    Mensaje.Append(@"                                " + Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(ReservaAntigua.EMAIL_SOLICITANTE) + @"   ");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    if (ReservaAntigua.EMAIL_SOLICITANTE != ReservaAntigua.EMAIL_PETICIONARIO)
                    {
                        Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                        Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                        Mensaje.Append(@"                                " + Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(ReservaAntigua.EMAIL_PETICIONARIO) + @"   ");
                        Mensaje.Append(@"                            </font></font>" + "\n");
                        Mensaje.Append(@"                </p>" + "\n");
                    }
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    Mensaje.Append(@"                                " + Resource.Email_FechaHoraReserva + ": " + item.FECHA.ToString(Resource.Culture.DateTimeFormat.LongDatePattern) + " " + item.HORA_INI.Hours.ToString("00") + ":" + item.HORA_INI.Minutes.ToString("00") + " - " + item.HORA_FIN.Hours.ToString("00") + ":" + item.HORA_FIN.Minutes.ToString("00") + @"   ");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    Mensaje.Append(@"                            <font color=""#00245D"" style=""font-weight: bolder;""><font face=""Tahoma"" size=""3"">" + "\n");
                    // DescRecurso is HTML-encoded like the other free-text fields. A null
                    // description leaves the label followed by nothing, because string
                    // concatenation treats null as empty.
                    Mensaje.Append(@"                                " + Resource.Email_RecursoCancelado + ": " + HttpUtility.HtmlEncode(DescRecurso) + @"   ");
                    Mensaje.Append(@"                            </font></font>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"                    </blockquote>" + "\n");
                    Mensaje.Append(@"                    <p align=""justify"">" + "\n");
                    Mensaje.Append(@"                        <strong></strong>&nbsp;" + "\n");
                    Mensaje.Append(@"                    </p>" + "\n");
                    Mensaje.Append(@"                </blockquote>" + "\n");
                    Mensaje.Append(@"                <p align=""justify"" style=""text-align: left"">" + "\n");
                    // The footer text is followed by a blank line where ComponeMailCancelacion
                    // places the portal link.
                    Mensaje.Append(@"                    <span style=""font-size: 8pt; color: #BFA13E; font-family: Arial""><strong>***" + Resource.MailMensajePie + " " + "\n");
                    Mensaje.Append(@"                        " + "\n");
                    Mensaje.Append(@"                         ***</strong>" + "\n");
                    Mensaje.Append(@"                    </span>" + "\n");
                    Mensaje.Append(@"                </p>" + "\n");
                    Mensaje.Append(@"            </td>" + "\n");
                    Mensaje.Append(@"        </tr>" + "\n");
                    Mensaje.Append(@"    </table>" + "\n");
                    Mensaje.Append(@"</body>" + "\n");
                    Mensaje.Append(@"</html>" + "\n");
                    break;
                }
            }
            return Mensaje.ToString();
        }

        /// <summary>
        /// Envía la convocatoria de reserva por email
        /// </summary>
        /// <param name="Reserva">Reserva a convocar</param>
        public void EnviaMailConvocatoriaReunion(RESERVA Reserva, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            // Every failure inside the send, including body composition and SMTP errors, ends in
            // the catch below and is not rethrown. Callers therefore cannot tell from this method
            // whether the mail went out.
            try
            {
                // Nothing is sent unless the reservation has a convocatoria with a non-null ID. In
                // that case control skips straight to IdiomaRecursos below.
                if (Reserva.RESERVA_CONVOCATORIA != null && Reserva.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                {
                    //primero obtenemos la cultura del emeisor
                    PREFERENCIAS preferencias = new PREFERENCIAS();
                    // The requester's email selects the preferences. If IDIOMA is still null
                    // afterwards, the culture stays at the IdiomaPorDefecto app setting.
                    preferencias.Obtener(Reserva.EMAIL_SOLICITANTE);
                    // IdiomaPorDefecto must exist in appSettings: calling ToString on a missing
                    // key throws, and the send is abandoned through the catch.
                    string cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (preferencias != null && preferencias.IDIOMA != null)
                    {
                        cultura = preferencias.IDIOMA.CULTURA;
                    }

                    // Resource.Culture must be set before the subject, the body and the dates are
                    // built, so that resource texts and LongDatePattern come out in the
                    // requester's language. After the send the session's language is put back.
                    Resource.Culture = new System.Globalization.CultureInfo(cultura);

                    // All SMTP parameters are re-read through these helpers on every send, so
                    // configuration changes apply to the next message.
                    int port = GetPortSmtp();
                    bool enableSsl = GetEnableSsl();
                    string password = GetEmailPassword();
                    bool useDefaultCredentials = GetUseDefaultCredentials();
                    string user = GetMailFrom();
                    string server = GetSmtpServer();
                    int timeout = GetTimeout();

                    // The configured account is both the login user and the sender address.
                    Av.Email.smtpMail smpt = new Av.Email.smtpMail(user, password, server, port, enableSsl, useDefaultCredentials, timeout);
                    smpt.Sender = user;
                    smpt.From = new MailAddress(user);
                    // The requester is always the first recipient, ahead of any attendee.
                    smpt.To.Add(new MailAddress(Reserva.EMAIL_SOLICITANTE, Reserva.NOMBRE_SOLICITANTE));

                   
                    //añadimos los asitentes a la convocatoria
                    foreach (RESERVA_CONVOCATORIA_ASISTENTE asistente in Reserva.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE)
                    {
                        // Only an attendee whose address is exactly the requester's
                        // (case-sensitive) is skipped. Other repeated addresses among attendees
                        // are each added.
                        if (asistente.EMAIL_ASISTENTE != Reserva.EMAIL_SOLICITANTE)
                        {
                            smpt.To.Add(new MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                        }
                    }
                    // Normal subject: "<meeting text>: <description> ", with a trailing space.
                    string Asunto = Resource.Email_ConvocatoriaReunion + ": " + Reserva.DESCRIPCION + " ";
                    if (metodoConvocatoria == Av.Email.smtpReunion.MethodType.CANCEL)
                    {
                        // A cancellation subject also names the series start: "<cancelled>:
                        // <meeting text>: <description> " followed by the long date and times such
                        // as "09:00 - 10:30". It uses FECHA_INI and the reservation-level hours.
                        Asunto = Resource.Cancelada + ": " + Resource.Email_ConvocatoriaReunion + ": " + Reserva.DESCRIPCION + " " + Reserva.FECHA_INI.ToString(Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Reserva.HORA_INI.Hours.ToString("00") + ":" + Reserva.HORA_INI.Minutes.ToString("00") + " - " + Reserva.HORA_FIN.Hours.ToString("00") + ":" + Reserva.HORA_FIN.Minutes.ToString("00");
                    }
                    smpt.Subject = Asunto;
                    // The body is composed while Resource.Culture still holds the requester's
                    // culture.
                    smpt.Body = ComponeMailConvocatoriaReunion(Reserva);
                    
                    // This must run after Subject, Body, From and To are set, because
                    // getConvocatoria copies them into the invitation. Its Description receives
                    // the subject and its Summary receives the HTML body. On failure it logs and
                    // returns null, and that null is what gets assigned here.
                    smpt.Convocatoria = getConvocatoria(Reserva, smpt, metodoConvocatoria);

                    smpt.SendMail();
                }
                // This call is reached both after a successful send and when no convocatoria
                // exists.
                IdiomaRecursos();

            }
            catch (Exception ex)
            {
                // The culture is reset before the error text is formatted, so
                // Resource.NuevaConvocatoriaReserva and the date pattern come from the culture
                // IdiomaRecursos sets rather than the requester's.
                IdiomaRecursos();
                // The format receives the long start date and the start and end hours only,
                // without minutes. For 09:30–11:00 the placeholders get "09" and "11".
                CapturaErroresCorreosReservas(string.Format(Resource.NuevaConvocatoriaReserva, Reserva.FECHA_INI.ToString(Resource.Culture.DateTimeFormat.LongDatePattern), Reserva.HORA_INI.Hours.ToString("00"), Reserva.HORA_FIN.Hours.ToString("00")));
                // Logging requires HttpContext.Current and a USUARIO stored under USUARIO_SESION
                // in the session. Without them this line throws from inside the catch, and that
                // exception leaves the method.
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                       ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                       System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                       ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }


        /// <summary>
        /// Rellena las propiedades de convocatoria
        /// </summary>
        /// <param name="Reserva"></param>
        /// <param name="email"></param>
        /// <param name="metodoConvocatoria"></param>
        /// <returns></returns>
        private Avalora.Email.smtpReunion getConvocatoria(RESERVA Reserva, Avalora.Email.smtpMail email, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            // This builds the invitation for the whole series: reservation-level dates, the
            // reservation's room, and recurrence taken from the reservation fields. It returns
            // null after logging if any step throws.
            try
            {
                Avalora.Email.smtpReunion convocatoria = new Av.Email.smtpReunion();
                convocatoria.Method = metodoConvocatoria;
                // The ID is ID_RESERVA + "--" + the first repetition's ID, so reservation 120
                // whose first repetition is 7 gives "120--7". An empty RESERVA_REPETICION makes
                // First() throw, which ends in the null return below.
                convocatoria.ID = Reserva.ID_RESERVA.ToString() + "--" + Reserva.RESERVA_REPETICION.First().ID_REPETICION.ToString();
                // The time zone name and its VTIMEZONE text come from the building of the
                // reservation's room.
                convocatoria.TimeZoneName = Reserva.SALA.EDIFICIO.TIME_ZONE.DESC_TIME_ZONE;
                convocatoria.TimeZone = Reserva.SALA.EDIFICIO.TIME_ZONE.VTIMEZONE;
                // The location reuses the HTML bodies' "building room location" form but is not
                // HTML-encoded, since it goes into the calendar part.
                convocatoria.Location = Reserva.SALA.EDIFICIO.DESC_EDIFICIO + " " + Reserva.SALA.DESC_SALA + " " + Reserva.SALA.UBICACION;
                // The subject goes to Description and the HTML body to Summary. The organizer and
                // attendee list are taken from the same smtpMail.
                convocatoria.Description = email.Subject;
                convocatoria.Summary = email.Body;
                convocatoria.Organizer = email.From;
                convocatoria.Atendee = email.To;
                // Start and end both sit on FECHA_INI's day: a FECHA_INI at midnight plus HORA_INI
                // 09:30 gives 09:30 that day, and HORA_FIN is added to the same date for the end.
                convocatoria.DTstart = Reserva.FECHA_INI.Add(Reserva.HORA_INI);
                convocatoria.DTend = Reserva.FECHA_INI.Add(Reserva.HORA_FIN);

                //ahora todas las datos de las repeticiones

                convocatoria.Count = Reserva.REPETICIONES;
                // With no TIPO_FRECUENCIA, or a letter other than d, s or m, the frequency stays
                // ONLY_ONCE.
                convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.ONLY_ONCE;
                if (Reserva.TIPO_FRECUENCIA != null)
                {
                    // The letter is lowered before matching, so 'S' and 's' both map to WEEKLY;
                    // 'D' maps to DAILY and 'M' to MONTHLY.
                    switch (Reserva.TIPO_FRECUENCIA.Value.ToString().ToLower())
                    {
                        case "d":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.DAILY;
                            break;
                        case "s":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.WEEKLY;
                            break;
                        case "m":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.MONTHLY;
                            break;
                    }
                }
                // Interval, month order, weekday flags and month day are copied as stored, without
                // checks against the chosen frequency.
                convocatoria.Interval = Reserva.INTERVALO;
                convocatoria.Orden = Reserva.ORDEN_MES;
                convocatoria.WeekdaysMonday = Reserva.DIAS_SEMANA_MO;
                convocatoria.WeekdaysTuesday = Reserva.DIAS_SEMANA_TU;
                convocatoria.WeekdaysWednesday = Reserva.DIAS_SEMANA_WE;
                convocatoria.WeekdaysThursday = Reserva.DIAS_SEMANA_TH;
                convocatoria.WeekdaysFriday = Reserva.DIAS_SEMANA_FR;
                convocatoria.WeekdaysSaturday = Reserva.DIAS_SEMANA_SA;
                convocatoria.WeekdaysSunday = Reserva.DIAS_SEMANA_SU;
                convocatoria.Monthday = Reserva.DIA_MES;
                return convocatoria;
            }
            catch (Exception er)
            {
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                      ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                      System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                      ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                // Returning null lets the caller still send the mail, now with a null
                // Convocatoria.
                return null;
            }
        }

        /// <summary>
        /// This does the same as the previous overload, but start, end, room and time zone come
        /// from repetition Rep, while the recurrence still comes from the reservation. The ID uses
        /// a single "-", so reservation 120 with repetition 7 gives "120-7" rather than the
        /// "120--7" built elsewhere.
        /// </summary>
        private Avalora.Email.smtpReunion getConvocatoria(RESERVA Reserva, RESERVA_REPETICION Rep, Avalora.Email.smtpMail email, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                Avalora.Email.smtpReunion convocatoria = new Av.Email.smtpReunion();
                convocatoria.Method = metodoConvocatoria;
                // The separator here differs from the other builders, so this ID never equals
                // theirs for the same reservation and repetition.
                convocatoria.ID = Reserva.ID_RESERVA.ToString() + "-" + Rep.ID_REPETICION.ToString();
                convocatoria.TimeZoneName = Rep.SALA.EDIFICIO.TIME_ZONE.DESC_TIME_ZONE;
                convocatoria.TimeZone = Rep.SALA.EDIFICIO.TIME_ZONE.VTIMEZONE;
                convocatoria.Location = Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.SALA.UBICACION;
                convocatoria.Description = email.Subject;
                convocatoria.Summary = email.Body;
                convocatoria.Organizer = email.From;
                convocatoria.Atendee = email.To;
                // Start and end are Rep's date plus its own hours. A series rule built on them
                // therefore starts at this repetition.
                convocatoria.DTstart = Rep.FECHA.Add(Rep.HORA_INI);
                convocatoria.DTend = Rep.FECHA.Add(Rep.HORA_FIN);

                //ahora todas las datos de las repeticiones

                convocatoria.Count = Reserva.REPETICIONES;
                // Frequency mapping and Count follow the same rules as the whole-series builder.
                convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.ONLY_ONCE;
                if (Reserva.TIPO_FRECUENCIA != null)
                {
                    switch (Reserva.TIPO_FRECUENCIA.Value.ToString().ToLower())
                    {
                        case "d":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.DAILY;
                            break;
                        case "s":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.WEEKLY;
                            break;
                        case "m":
                            convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.MONTHLY;
                            break;
                    }
                }
                convocatoria.Interval = Reserva.INTERVALO;
                convocatoria.Orden = Reserva.ORDEN_MES;
                convocatoria.WeekdaysMonday = Reserva.DIAS_SEMANA_MO;
                convocatoria.WeekdaysTuesday = Reserva.DIAS_SEMANA_TU;
                convocatoria.WeekdaysWednesday = Reserva.DIAS_SEMANA_WE;
                convocatoria.WeekdaysThursday = Reserva.DIAS_SEMANA_TH;
                convocatoria.WeekdaysFriday = Reserva.DIAS_SEMANA_FR;
                convocatoria.WeekdaysSaturday = Reserva.DIAS_SEMANA_SA;
                convocatoria.WeekdaysSunday = Reserva.DIAS_SEMANA_SU;
                convocatoria.Monthday = Reserva.DIA_MES;
                return convocatoria;
            }
            catch (Exception er)
            {
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                      ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                      System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                      ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                return null;
            }
        }

        /// <summary>
        /// This builds an invitation for exactly one repetition. Its ID is
        /// "ID_RESERVA--ID_REPETICION", the same form the whole-series builder uses for the first
        /// repetition and the snapshot builders use for any repetition. So reservation 120,
        /// repetition 7 gives "120--7" in each of them.
        /// </summary>
        private Avalora.Email.smtpReunion getConvocatoriaRepeticion(RESERVA Reserva, RESERVA_REPETICION Rep, Avalora.Email.smtpMail email, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                Avalora.Email.smtpReunion convocatoria = new Av.Email.smtpReunion();
                convocatoria.Method = metodoConvocatoria;
                convocatoria.ID = Reserva.ID_RESERVA.ToString() + "--" + Rep.ID_REPETICION.ToString();
                convocatoria.TimeZoneName = Rep.SALA.EDIFICIO.TIME_ZONE.DESC_TIME_ZONE;
                convocatoria.TimeZone = Rep.SALA.EDIFICIO.TIME_ZONE.VTIMEZONE;
                convocatoria.Location = Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.SALA.UBICACION;
                convocatoria.Description = email.Subject;
                convocatoria.Summary = email.Body;
                convocatoria.Organizer = email.From;
                convocatoria.Atendee = email.To;
                convocatoria.DTstart = Rep.FECHA.Add(Rep.HORA_INI);
                convocatoria.DTend = Rep.FECHA.Add(Rep.HORA_FIN);

                //ahora todas las datos de las repeticiones

                convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.ONLY_ONCE;
                // This second assignment overrides ONLY_ONCE, so the rule that goes out is DAILY.
                convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.DAILY;
                convocatoria.Count = 1;// siempre 1, para que solo salga la repetición que corresponda
                // The weekday, interval and month fields are still copied from the parent
                // reservation even though only one occurrence is described.
                convocatoria.Interval = Reserva.INTERVALO;
                convocatoria.Orden = Reserva.ORDEN_MES;
                convocatoria.WeekdaysMonday = Reserva.DIAS_SEMANA_MO;
                convocatoria.WeekdaysTuesday = Reserva.DIAS_SEMANA_TU;
                convocatoria.WeekdaysWednesday = Reserva.DIAS_SEMANA_WE;
                convocatoria.WeekdaysThursday = Reserva.DIAS_SEMANA_TH;
                convocatoria.WeekdaysFriday = Reserva.DIAS_SEMANA_FR;
                convocatoria.WeekdaysSaturday = Reserva.DIAS_SEMANA_SA;
                convocatoria.WeekdaysSunday = Reserva.DIAS_SEMANA_SU;
                convocatoria.Monthday = Reserva.DIA_MES;
                return convocatoria;
            }
            catch (Exception er)
            {
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                      ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                      System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                      ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                return null;
            }
        }

        /// <summary>
        /// This is the snapshot form of the whole-series builder: it finds repetition idRepeticion
        /// in a DatoReserva and fills the invitation from it, keeping the snapshot's recurrence. If
        /// no repetition matches, it returns a new smtpReunion with none of these fields set, not
        /// null. Only an exception yields null.
        /// </summary>
        private static Avalora.Email.smtpReunion getConvocatoriaConDato(DatoReserva ReservaAntigua, int idRepeticion, Avalora.Email.smtpMail email, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                Avalora.Email.smtpReunion convocatoria = new Av.Email.smtpReunion();
                // The search stops at the first repetition with the requested ID; later ones with
                // the same ID are ignored.
                foreach (DatoReservaRepeticion item in ReservaAntigua.RESERVA_REPETICION)
                {
                    if (item.ID_REPETICION == idRepeticion)
                    {
                        convocatoria.Method = metodoConvocatoria;
                        // The ID has the "--" form, e.g. snapshot reservation 120 with repetition
                        // 7 gives "120--7". It matches what getConvocatoriaRepeticion and
                        // getConvocatoria (first repetition) produce for the same pair.
                        convocatoria.ID = ReservaAntigua.ID_RESERVA.ToString() + "--" + item.ID_REPETICION.ToString();
                        convocatoria.TimeZoneName = item.SALA.EDIFICIO.TIME_ZONE.DESC_TIME_ZONE;
                        convocatoria.TimeZone = item.SALA.EDIFICIO.TIME_ZONE.VTIMEZONE;
                        convocatoria.Location = item.SALA.EDIFICIO.DESC_EDIFICIO + " " + item.SALA.DESC_SALA + " " + item.SALA.UBICACION;
                        convocatoria.Description = email.Subject;
                        convocatoria.Summary = email.Body;
                        convocatoria.Organizer = email.From;
                        convocatoria.Atendee = email.To;
                        convocatoria.DTstart = item.FECHA.Add(item.HORA_INI);
                        convocatoria.DTend = item.FECHA.Add(item.HORA_FIN);

                        //ahora todas las datos de las repeticiones

                        convocatoria.Count = ReservaAntigua.REPETICIONES;
                        convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.ONLY_ONCE;
                        if (ReservaAntigua.TIPO_FRECUENCIA != null)
                        {
                            switch (ReservaAntigua.TIPO_FRECUENCIA.Value.ToString().ToLower())
                            {
                                case "d":
                                    convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.DAILY;
                                    break;
                                case "s":
                                    convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.WEEKLY;
                                    break;
                                case "m":
                                    convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.MONTHLY;
                                    break;
                            }
                        }
                        convocatoria.Interval = ReservaAntigua.INTERVALO;
                        convocatoria.Orden = ReservaAntigua.ORDEN_MES;
                        convocatoria.WeekdaysMonday = ReservaAntigua.DIAS_SEMANA_MO;
                        convocatoria.WeekdaysTuesday = ReservaAntigua.DIAS_SEMANA_TU;
                        convocatoria.WeekdaysWednesday = ReservaAntigua.DIAS_SEMANA_WE;
                        convocatoria.WeekdaysThursday = ReservaAntigua.DIAS_SEMANA_TH;
                        convocatoria.WeekdaysFriday = ReservaAntigua.DIAS_SEMANA_FR;
                        convocatoria.WeekdaysSaturday = ReservaAntigua.DIAS_SEMANA_SA;
                        convocatoria.WeekdaysSunday = ReservaAntigua.DIAS_SEMANA_SU;
                        convocatoria.Monthday = ReservaAntigua.DIA_MES;
                        break;
                    }
                }

                // Callers receive an empty invitation object when idRepeticion was not among the
                // snapshot's repetitions.
                return convocatoria;
            }
            catch (Exception er)
            {
                // Even though the method is static, the error log still reads the user from the
                // current HTTP session.
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                      ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                      System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                      ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                return null;
            }
        }

        /// <summary>
        /// This is the snapshot form of getConvocatoriaRepeticion: one occurrence of repetition
        /// idRepeticion, with the same "--" ID as getConvocatoriaConDato. Both builders therefore
        /// give the same ID for the same repetition. Unmatched IDs again return an unfilled
        /// smtpReunion.
        /// </summary>
        private static Avalora.Email.smtpReunion getConvocatoriaRepeticionConDato(DatoReserva ReservaAntigua, int idRepeticion, Avalora.Email.smtpMail email, Av.Email.smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                Avalora.Email.smtpReunion convocatoria = new Av.Email.smtpReunion();
                foreach (DatoReservaRepeticion item in ReservaAntigua.RESERVA_REPETICION)
                {
                    if (item.ID_REPETICION == idRepeticion)
                    {
                        convocatoria.Method = metodoConvocatoria;
                        convocatoria.ID = ReservaAntigua.ID_RESERVA.ToString() + "--" + item.ID_REPETICION.ToString();
                        convocatoria.TimeZoneName = item.SALA.EDIFICIO.TIME_ZONE.DESC_TIME_ZONE;
                        convocatoria.TimeZone = item.SALA.EDIFICIO.TIME_ZONE.VTIMEZONE;
                        convocatoria.Location = item.SALA.EDIFICIO.DESC_EDIFICIO + " " + item.SALA.DESC_SALA + " " + item.SALA.UBICACION;
                        convocatoria.Description = email.Subject;
                        convocatoria.Summary = email.Body;
                        convocatoria.Organizer = email.From;
                        convocatoria.Atendee = email.To;
                        convocatoria.DTstart = item.FECHA.Add(item.HORA_INI);
                        convocatoria.DTend = item.FECHA.Add(item.HORA_FIN);
                        
                        //ahora todas las datos de las repeticiones

                        convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.ONLY_ONCE;
                        // As in getConvocatoriaRepeticion, DAILY overrides the ONLY_ONCE set just
                        // before.
                        convocatoria.Frequency = Av.Email.smtpReunion.FrequencyType.DAILY;
                        // Count 1 limits the DAILY rule to the single occurrence at this
                        // repetition's date.
                        convocatoria.Count = 1;
                        convocatoria.Interval = ReservaAntigua.INTERVALO;
                        convocatoria.Orden = ReservaAntigua.ORDEN_MES;
                        convocatoria.WeekdaysMonday = ReservaAntigua.DIAS_SEMANA_MO;
                        convocatoria.WeekdaysTuesday = ReservaAntigua.DIAS_SEMANA_TU;
                        convocatoria.WeekdaysWednesday = ReservaAntigua.DIAS_SEMANA_WE;
                        convocatoria.WeekdaysThursday = ReservaAntigua.DIAS_SEMANA_TH;
                        convocatoria.WeekdaysFriday = ReservaAntigua.DIAS_SEMANA_FR;
                        convocatoria.WeekdaysSaturday = ReservaAntigua.DIAS_SEMANA_SA;
                        convocatoria.WeekdaysSunday = ReservaAntigua.DIAS_SEMANA_SU;
                        convocatoria.Monthday = ReservaAntigua.DIA_MES;
                        break;
                    }
                }

                // This returns the filled invitation, or an unfilled one if the loop found no
                // match.
                return convocatoria;
            }
            catch (Exception er)
            {
                Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                      ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                      System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                      ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, er.Message);

                return null;
            }
        }

        /// <summary>
        /// Envía la convocatoria de reserva por email
        /// </summary>
        /// <param name="Reserva">Reserva a convocar</param>
        public void EnviaMailConvocatoriaReunion(RESERVA Reserva, Av.Email.smtpReunion.MethodType metodoConvocatoria, List<RESERVA_CONVOCATORIA_ASISTENTE> nuevosAsistentes)
        {
            //Enviamos tantos correos como repeticion de reserva existan con la repeticiones seleccionada
            foreach (RESERVA_REPETICION Rep in Reserva.RESERVA_REPETICION)
            {
                // Each repetition gets its own try, smtpMail and send, so a failure on one does
                // not stop the rest. With three repetitions where the second throws, the first and
                // third are still sent. Preferences and SMTP settings are re-read on every pass.
                try
                {
                    // The convocatoria check runs inside the loop. Without one, the loop still
                    // runs over all repetitions but sends nothing.
                    if (Reserva.RESERVA_CONVOCATORIA != null && Reserva.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                    {
                        //primero obtenemos la cultura del emisor
                        PREFERENCIAS preferencias = new PREFERENCIAS();
                        // Each message follows the same fallback: the requester's preferred
                        // culture, or IdiomaPorDefecto.
                        preferencias.Obtener(Reserva.EMAIL_SOLICITANTE);
                        string cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                        if (preferencias != null && preferencias.IDIOMA != null)
                        {
                            cultura = preferencias.IDIOMA.CULTURA;
                        }
                        // The culture is set again on every pass, because a failure in the
                        // previous pass calls IdiomaRecursos in its catch.
                        Resource.Culture = new System.Globalization.CultureInfo(cultura);

                        int port = GetPortSmtp();
                        bool enableSsl = GetEnableSsl();
                        string password = GetEmailPassword();
                        bool useDefaultCredentials = GetUseDefaultCredentials();
                        string user = GetMailFrom();
                        string server = GetSmtpServer();
                        int timeout = GetTimeout();

                        // Recipients are rebuilt per message: requester first, then every attendee
                        // whose address differs exactly from the requester's.
                        Av.Email.smtpMail smpt = new Av.Email.smtpMail(user, password, server, port, enableSsl, useDefaultCredentials, timeout);
                        smpt.Sender = user;
                        smpt.From = new MailAddress(user);
                        smpt.To.Add(new MailAddress(Reserva.EMAIL_SOLICITANTE, Reserva.NOMBRE_SOLICITANTE));
                        //añadimos los asitentes a la convocatoria
                        foreach (RESERVA_CONVOCATORIA_ASISTENTE asistente in Reserva.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE)
                        {
                            if (asistente.EMAIL_ASISTENTE != Reserva.EMAIL_SOLICITANTE)
                            {
                                smpt.To.Add(new MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                            }
                        }

                        string Asunto = Resource.Email_ConvocatoriaReunion + ": " + Reserva.DESCRIPCION + " ";
                        if (metodoConvocatoria == Av.Email.smtpReunion.MethodType.CANCEL)
                        {
                            // Here the cancellation subject carries no date or time. The specific
                            // occurrence is identified only by the invitation's start and end.
                            Asunto = Resource.Cancelada + ": " + Resource.Email_ConvocatoriaReunion + ": " + Reserva.DESCRIPCION + " ";
                        }
                        smpt.Subject = Asunto;
                        // Every repetition receives the same body, built from the parent
                        // reservation rather than from Rep.
                        smpt.Body = ComponeMailConvocatoriaReunion(Reserva);

                        // The meeting covers only repetition Rep, through the "--" ID form with
                        // Count 1.
                        smpt.Convocatoria = getConvocatoriaRepeticion(Reserva, Rep, smpt, metodoConvocatoria);

                        // One message is sent per repetition, each with its own single-occurrence
                        // invitation.
                        smpt.SendMail();
                    }

                }
                catch (Exception ex)
                {
                    // The culture is reset before the error text is built, as in the single-send
                    // overload.
                    IdiomaRecursos();
                    // The error text names the failed repetition's own long date and its start and
                    // end hours.
                    CapturaErroresCorreosReservas(string.Format(Resource.NuevaConvocatoriaReserva, Rep.FECHA.ToString(Resource.Culture.DateTimeFormat.LongDatePattern), Rep.HORA_INI.Hours.ToString("00"), Rep.HORA_FIN.Hours.ToString("00")));
                    Avalora.LOG.LogEntry registroFallo = new Avalora.LOG.LogEntry(Avalora.LOG.LogType.App,
                           ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                           System.Reflection.MethodBase.GetCurrentMethod().ReflectedType.FullName, System.Reflection.MethodBase.GetCurrentMethod().Name,
                           ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                }
            }
            // The final reset happens once after all repetitions, whether they succeeded, failed
            // or were skipped. It does not run if logging in a catch throws.
            IdiomaRecursos();
        }
        #endregion
    }
}
