/*
 * Sends HTML notification mails to the people responsible for resource types in a room when an
 * occurrence of a reservation requests or cancels those resources. The public senders compare the
 * occurrence's requested resource types with the room's configured resource types. For every match
 * that has a responsible address, they pick that recipient's culture, build an SMTP message from
 * configuration getters and attach a body from a compose method. The culture goes on the shared
 * Resources.Resource.Culture before each message, so subject and body follow the recipient, and
 * IdiomaRecursos runs afterwards and before any error text. Each request body links to
 * ReservaExt.aspx with an encrypted token, and a failure for one recipient is recorded and does
 * not stop the others.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using System.Transactions;
using System.Configuration;
using System.Web;
using System.Globalization;
using System.Web.UI;
using System.IO;
using Avalora.Email;
using Avalora.LOG;
using System.Reflection;
using System.Net.Mail;
using Avalora.Criptography;

namespace RALVAVEX.GRSalas.BC
{
    /// <summary>
    /// Representa la reserva de una sala
    /// </summary>
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Notifies the responsible of every resource type requested by the reservation that the
        /// occurrence's room also defines with a non-empty EMAIL_RESPONSABLE, one mail per matching
        /// pair; the body comes from ComponeMailResponsableTipoRecurso.
        /// </summary>
        public void EnviaMailResponsableTipoRecurso(RESERVA_REPETICION Rep)
        {
            try
            {
                // Only occurrences whose ESTADO is 'A' produce mail; any other value goes straight
                // to the IdiomaRecursos call after the block.
                if (Rep.ESTADO == 'A')
                {
                    // With no requested resource types the loops are skipped and nothing is sent.
                    if (Rep.RESERVA.RESERVA_TIPO_RECURSO.Count() > 0)
                    {
                        // Requested types are compared against every room type, so duplicate
                        // entries on either side yield one mail per duplicate pair.
                        foreach (RESERVA_TIPO_RECURSO RecursoRes in Rep.RESERVA.RESERVA_TIPO_RECURSO)
                        {
                            foreach (SALA_TIPO_RECURSO RecursoSala in Rep.SALA.SALA_TIPO_RECURSO)
                            {
                                // A room type with a null or empty responsible address is skipped
                                // even when its ID matches the requested one.
                                if (RecursoSala.ID_TIPO_RECURSO == RecursoRes.ID_TIPO_RECURSO && !String.IsNullOrEmpty(RecursoSala.EMAIL_RESPONSABLE))
                                {
                                    // The per-recipient try lets a failure, such as an invalid
                                    // address or SMTP error, be recorded while the loops continue
                                    // with the next match.
                                    try
                                    {
                                        // Buscar idioma
                                        PREFERENCIAS oPreferencias = new PREFERENCIAS();
                                        // Preferences are looked up by the responsible's address,
                                        // so the mail is written in the recipient's language
                                        // rather than the sender's.
                                        oPreferencias.Obtener(RecursoSala.EMAIL_RESPONSABLE);
                                        // The configured default culture is used when the
                                        // preferences have no IDIOMA; a missing IdiomaPorDefecto
                                        // key throws here and is caught by the inner handler.
                                        string Cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                        if (oPreferencias != null && oPreferencias.IDIOMA != null)
                                        {
                                            Cultura = oPreferencias.IDIOMA.CULTURA;                                            
                                        }
                                        // This sets the static resource culture, which the
                                        // subject, the body and the long date pattern below all
                                        // read, so it must run before the message is composed.
                                        Resources.Resource.Culture = new CultureInfo(Cultura);

                                        // All SMTP settings come from the class's configuration
                                        // getters and are read again for each recipient.
                                        int port = GetPortSmtp();
                                        bool enableSsl = GetEnableSsl();
                                        string password = GetEmailPassword();
                                        bool useDefaultCredentials = GetUseDefaultCredentials();
                                        string mailFrom = GetMailFrom();
                                        string smtpServer = GetSmtpServer();
                                        int timeoutEmail = GetTimeout();
                                        smtpMail oSend = new smtpMail(mailFrom,password, smtpServer, port, enableSsl, useDefaultCredentials, timeoutEmail);
                                        // Sender is the configured account, while From shows the
                                        // petitioner's address and name, so the recipient sees who
                                        // asked for the resource.
                                        oSend.Sender = mailFrom;
                                        oSend.From = new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);
                                        oSend.To.Add(new System.Net.Mail.MailAddress(RecursoSala.EMAIL_RESPONSABLE));
                                        // Subject is the localized request text, building, room,
                                        // long date and times with two-digit hours and minutes;
                                        // HORA_INI 9h05 and HORA_FIN 10h30 give "09:05 - 10:30",
                                        // and only the Hours component is printed, so spans of a
                                        // day or more lose the days.
                                        oSend.Subject = Resources.Resource.Email_SolicitudRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                        // The requester passed here is this reservation's
                                        // EMAIL_SOLICITANTE, and the body needs the occurrence and
                                        // both resource records for its link token.
                                        oSend.Body = ComponeMailResponsableTipoRecurso(Rep, RecursoRes, RecursoSala, EMAIL_SOLICITANTE);
                                        oSend.SendMail();
                                    }
                                    catch (Exception ex)
                                    {
                                        // The culture is reset before the error text is formatted,
                                        // so the recorded message is not in the failed recipient's
                                        // language.
                                        IdiomaRecursos();
                                        // The error text names the room's resource type
                                        // description and the responsible address that failed.
                                        CapturaErroresCorreosReservas(string.Format(Resources.Resource.NuevoRecursoReservaResponsable, RecursoSala.TIPO_RECURSO.DESC_TIPO_RECURSO, RecursoSala.EMAIL_RESPONSABLE));                                            
                                        // The log entry records the application name from
                                        // configuration, this class and method, the session user's
                                        // email and the exception message; it reads USUARIO_SESION
                                        // from the current HTTP session.
                                        LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);                                            
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after all recipients, because the shared culture may still hold the last
                // recipient's language.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                // The outer handler catches failures outside the per-recipient block, such as a
                // missing RESERVA or SALA navigation, and records one generic error for the whole
                // batch.
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resources.Resource.NuevosRecursosReservaResponsables);
                LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }
                

        /// <summary>
        /// Like EnviaMailResponsableTipoRecurso, but only for resource types listed in
        /// recursosNuevos, so adding resources to an existing reservation mails only the
        /// responsibles of the added types.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoNuevos(RESERVA_REPETICION Rep, List<RESERVA_TIPO_RECURSO> recursosNuevos)
        {
            try
            {
                // Occurrences in any state other than 'A' send nothing, whatever the list holds.
                if (Rep.ESTADO == 'A')
                {
                    // An empty recursosNuevos list sends nothing; each new type is checked against
                    // every reservation type and room type pair.
                    foreach (RESERVA_TIPO_RECURSO recursoNuevo in recursosNuevos)
                    {
                        if (Rep.RESERVA.RESERVA_TIPO_RECURSO.Count() > 0)
                        {
                            foreach (RESERVA_TIPO_RECURSO RecursoRes in Rep.RESERVA.RESERVA_TIPO_RECURSO)
                            {
                                foreach (SALA_TIPO_RECURSO RecursoSala in Rep.SALA.SALA_TIPO_RECURSO)
                                {
                                    // All three IDs must match; with new type 3, reservation types
                                    // 3 and 5, and room types 3 (with address) and 5, exactly one
                                    // mail goes out, for type 3.
                                    if (recursoNuevo.ID_TIPO_RECURSO == RecursoSala.ID_TIPO_RECURSO && RecursoSala.ID_TIPO_RECURSO == RecursoRes.ID_TIPO_RECURSO && !String.IsNullOrEmpty(RecursoSala.EMAIL_RESPONSABLE))
                                    {
                                        try
                                        {
                                            //Buscar idioma
                                            PREFERENCIAS oPreferencias = new PREFERENCIAS();
                                            // The recipient's preferred language is resolved per
                                            // mail, as in the sender above, with the configured
                                            // default as fallback.
                                            oPreferencias.Obtener(RecursoSala.EMAIL_RESPONSABLE);
                                            string Cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                            if (oPreferencias != null && oPreferencias.IDIOMA != null)
                                            {
                                                Cultura = oPreferencias.IDIOMA.CULTURA;
                                            }
                                            // The shared resource culture must be set before the
                                            // subject and body are built, since both read
                                            // localized strings and the date pattern from it.
                                            Resources.Resource.Culture = new CultureInfo(Cultura);

                                            int port = GetPortSmtp();
                                            bool enableSsl = GetEnableSsl();
                                            string password = GetEmailPassword();
                                            bool useDefaultCredentials = GetUseDefaultCredentials();
                                            string mailFrom = GetMailFrom();
                                            string smtpServer = GetSmtpServer();
                                            int timeoutEmail = GetTimeout();
                                            smtpMail oSend = new smtpMail(mailFrom, password, smtpServer, port, enableSsl, useDefaultCredentials, timeoutEmail);
                                            oSend.Sender = mailFrom;
                                            // Reads NOMBRE and APELLIDO1 from the session user; a
                                            // session without USUARIO_SESION throws here, and the
                                            // inner handler catches it.
                                            String user = ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).NOMBRE + " " + ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO1;
                                            // From shows the petitioner, while Sender stays the
                                            // configured mailbox.
                                            oSend.From = new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);
                                            oSend.To.Add(new System.Net.Mail.MailAddress(RecursoSala.EMAIL_RESPONSABLE));
                                            // Same subject format as the general sender: localized
                                            // request text, building, room, long date and
                                            // zero-padded start and end times.
                                            oSend.Subject = Resources.Resource.Email_SolicitudRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                                            // The body uses the reservation-wide RecursoRes that
                                            // matched, not the recursoNuevo entry, though both
                                            // carry the same type ID.
                                            oSend.Body = ComponeMailResponsableTipoRecurso(Rep, RecursoRes, RecursoSala, EMAIL_SOLICITANTE);
                                            oSend.SendMail();
                                        }
                                        catch (Exception ex)
                                        {
                                            // The culture is reset before the failure text is
                                            // built so the recorded message is in the default
                                            // language.
                                            IdiomaRecursos();
                                            CapturaErroresCorreosReservas(string.Format(Resources.Resource.NuevoRecursoReservaResponsable, RecursoSala.TIPO_RECURSO.DESC_TIPO_RECURSO, RecursoSala.EMAIL_RESPONSABLE));
                                            LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Resets the shared culture once every new resource has been processed.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                // Any failure outside the per-recipient block ends the whole batch and is recorded
                // as one generic error.
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resources.Resource.NuevosRecursosReservaResponsables);
                LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }                
        }

        /// <summary>
        /// Builds the HTML body for a resource request, loading the resource type by ID for its
        /// description and embedding an encrypted link that lets the responsible manage that
        /// request.
        /// </summary>
        private string ComponeMailResponsableTipoRecurso(RESERVA_REPETICION Rep, RESERVA_TIPO_RECURSO recursoReserva
            ,SALA_TIPO_RECURSO recursoSala, String emailSolicitante)
        {
            // The type is loaded by ID from the reservation's resource record because its
            // description and ID are needed for the body and the token.
            TIPO_RECURSO oTipoRecurso = new TIPO_RECURSO(recursoReserva.ID_TIPO_RECURSO);
            StringBuilder msgEmailBuilder = new StringBuilder();
            msgEmailBuilder.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            msgEmailBuilder.Append("<head>\n");
            msgEmailBuilder.Append("    <title>Untitled Page</title>\n");
            msgEmailBuilder.Append("</head>\n");
            msgEmailBuilder.Append("<body style=\"background-color:white\">\n");
            msgEmailBuilder.Append("    \n");
            msgEmailBuilder.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            msgEmailBuilder.Append("        <tr>\n");
            msgEmailBuilder.Append("            <td align=\"center\">\n");
            msgEmailBuilder.Append("            </td>\n");
            msgEmailBuilder.Append("        </tr>\n");
            msgEmailBuilder.Append("        <tr style=\"background-color:white\">\n");
            msgEmailBuilder.Append("            <td style=\"height: 360px\">\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Header line: localized request text with building and room names.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_SolicitudRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Only the reservation description is HTML-encoded; the other inserted values are
            // written as they are.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(this.DESCRIPCION) + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The requester shown is the emailSolicitante parameter.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_Solicitante + ": " + emailSolicitante + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            // The petitioner line appears only when this reservation's requester and petitioner
            // addresses differ; the check uses the instance fields, not the emailSolicitante
            // parameter.
            if (EMAIL_SOLICITANTE != EMAIL_PETICIONARIO)
            {
                msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                msgEmailBuilder.Append("                                " + Resources.Resource.Email_Peticionario + ": " + EMAIL_PETICIONARIO + "   ");
                msgEmailBuilder.Append("                            </font></font>\n");
                msgEmailBuilder.Append("                </p>\n");
            }

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Date and time use the long date pattern of the culture already set on
            // Resources.Resource.Culture, so the caller must set it before composing.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Shows the description of the resource type loaded above.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_RecursoSolicitado + ": " + oTipoRecurso.DESC_TIPO_RECURSO + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            string Valor = string.Empty;
            string urlAbsoluta = string.Empty;
            // The link is built from the scheme, authority and application path of the current
            // HTTP request, so this method only works inside a web request.
            urlAbsoluta = HttpContext.Current.Request.Url.Scheme + "://"
                   + HttpContext.Current.Request.Url.Authority
                   + HttpContext.Current.Request.ApplicationPath + "/ReservaExt.aspx";
            // Token layout is address;GestionTipoRecurso;ID_RESERVA;ID_REPETICION;ID_TIPO_RECURSO,
            // for example "resp;GestionTipoRecurso;42;7;3" for reservation 42, occurrence 7 and
            // type 3; semicolons inside the address would break this layout.
            Valor = recursoSala.EMAIL_RESPONSABLE + ";GestionTipoRecurso;" + this.ID_RESERVA.ToString() + ";" + Rep.ID_REPETICION.ToString() + ";"
                            + oTipoRecurso.ID_TIPO_RECURSO.ToString();
            // The key directory is looked for under the application base directory first.
            string RutaFicheroClaves = AppDomain.CurrentDomain.BaseDirectory + "Claves";
            if (!Directory.Exists(RutaFicheroClaves))
            {
                // When Claves is absent under the base directory, a fixed directory is used
                // instead.
                RutaFicheroClaves = @"C:\devuser\desarrollo_3\RALVAVEX_GRSalas\Development\RALVAVEX.GRSalas.UI\Claves";

            }
            // The token is encrypted with the key file named by the ficheroClaves setting inside
            // that directory; a missing setting throws and the caller's per-recipient handler
            // records it.
            Valor = Criptography.Cifrar(Valor, string.Format("{0}\\{1}", RutaFicheroClaves, ConfigurationManager.AppSettings["ficheroClaves"].ToString()));

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The link repeats the occurrence ID in clear as Rep next to the encrypted ID token,
            // and its label is the localized click text.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_EnlaceRecurso + "<a href=" + urlAbsoluta + "?Rep=" + Rep.ID_REPETICION.ToString() + "&ID=" + Valor + "> " + Resources.Resource.PulseAqui + "</a>");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            // These closing blockquote tags have no matching opening tags in the body.
            msgEmailBuilder.Append("                    </blockquote>\n");
            msgEmailBuilder.Append("                    <p align=\"justify\">\n");
            msgEmailBuilder.Append("                        <strong></strong>&nbsp;\n");
            msgEmailBuilder.Append("                    </p>\n");
            msgEmailBuilder.Append("                </blockquote>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            // Footer with the localized notice text between asterisks, in small gold text.
            msgEmailBuilder.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            msgEmailBuilder.Append("                        \n");
            msgEmailBuilder.Append("                         ***</strong>\n");
            msgEmailBuilder.Append("                    </span>\n");
            msgEmailBuilder.Append("                </p>\n");
            msgEmailBuilder.Append("            </td>\n");
            msgEmailBuilder.Append("        </tr>\n");
            msgEmailBuilder.Append("    </table>\n");
            msgEmailBuilder.Append("</body>\n");
            msgEmailBuilder.Append("</html>\n");
            // Returns the complete HTML document to use as the message body.
            return msgEmailBuilder.ToString();
        }

        /// <summary>
        /// Same layout and token as ComponeMailResponsableTipoRecurso, but takes an already loaded
        /// TIPO_RECURSO instead of loading it from a reservation resource record.
        /// </summary>
        private string ComponeMailResponsableTipoRecursoRepeticion(RESERVA_REPETICION Rep, TIPO_RECURSO tipoRecurso
            , SALA_TIPO_RECURSO recursoSala, String emailSolicitante)
        {
            StringBuilder msgEmailBuilder = new StringBuilder();
            msgEmailBuilder.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            msgEmailBuilder.Append("<head>\n");
            msgEmailBuilder.Append("    <title>Untitled Page</title>\n");
            msgEmailBuilder.Append("</head>\n");
            msgEmailBuilder.Append("<body style=\"background-color:white\">\n");
            msgEmailBuilder.Append("    \n");
            msgEmailBuilder.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            msgEmailBuilder.Append("        <tr>\n");
            msgEmailBuilder.Append("            <td align=\"center\">\n");
            msgEmailBuilder.Append("            </td>\n");
            msgEmailBuilder.Append("        </tr>\n");
            msgEmailBuilder.Append("        <tr style=\"background-color:white\">\n");
            msgEmailBuilder.Append("            <td style=\"height: 360px\">\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_SolicitudRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The reservation description is HTML-encoded, as in the other compose method.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(this.DESCRIPCION) + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_Solicitante + ": " + emailSolicitante + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            // The petitioner line is added only when this reservation's requester and petitioner
            // fields differ.
            if (EMAIL_SOLICITANTE != EMAIL_PETICIONARIO)
            {
                msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
                msgEmailBuilder.Append("                                " + Resources.Resource.Email_Peticionario + ": " + EMAIL_PETICIONARIO + "   ");
                msgEmailBuilder.Append("                            </font></font>\n");
                msgEmailBuilder.Append("                </p>\n");
            }

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // Date and times depend on the culture the caller set on Resources.Resource.Culture.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The description comes straight from the tipoRecurso argument, with no lookup.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_RecursoSolicitado + ": " + tipoRecurso.DESC_TIPO_RECURSO + "   ");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            string Valor = string.Empty;
            string urlAbsoluta = string.Empty;
            // Needs a current HTTP request to build the absolute ReservaExt.aspx address.
            urlAbsoluta = HttpContext.Current.Request.Url.Scheme + "://"
                   + HttpContext.Current.Request.Url.Authority
                   + HttpContext.Current.Request.ApplicationPath + "/ReservaExt.aspx";
            // Token fields are in the same order as in the other compose method, with the type ID
            // taken from tipoRecurso.
            Valor = recursoSala.EMAIL_RESPONSABLE + ";GestionTipoRecurso;" + this.ID_RESERVA.ToString() + ";" + Rep.ID_REPETICION.ToString() + ";"
                            + tipoRecurso.ID_TIPO_RECURSO.ToString();
            string RutaFicheroClaves = AppDomain.CurrentDomain.BaseDirectory + "Claves";
            if (!Directory.Exists(RutaFicheroClaves))
            {
                // Same fallback key directory as in the other compose method, used when Claves is
                // absent under the base directory.
                RutaFicheroClaves = @"C:\devuser\desarrollo_3\RALVAVEX_GRSalas\Development\RALVAVEX.GRSalas.UI\Claves";

            }
            // Encrypted with the same configured key file, so the page reading the link can handle
            // links from both compose methods alike.
            Valor = Criptography.Cifrar(Valor, string.Format("{0}\\{1}", RutaFicheroClaves, ConfigurationManager.AppSettings["ficheroClaves"].ToString()));

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            msgEmailBuilder.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            // The link carries the occurrence ID in clear and the encrypted token as ID.
            msgEmailBuilder.Append("                                " + Resources.Resource.Email_EnlaceRecurso + "<a href=" + urlAbsoluta + "?Rep=" + Rep.ID_REPETICION.ToString() + "&ID=" + Valor + "> " + Resources.Resource.PulseAqui + "</a>");
            msgEmailBuilder.Append("                            </font></font>\n");
            msgEmailBuilder.Append("                </p>\n");

            msgEmailBuilder.Append("                    </blockquote>\n");
            msgEmailBuilder.Append("                    <p align=\"justify\">\n");
            msgEmailBuilder.Append("                        <strong></strong>&nbsp;\n");
            msgEmailBuilder.Append("                    </p>\n");
            msgEmailBuilder.Append("                </blockquote>\n");

            msgEmailBuilder.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            // Same localized footer as the other body.
            msgEmailBuilder.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            msgEmailBuilder.Append("                        \n");
            msgEmailBuilder.Append("                         ***</strong>\n");
            msgEmailBuilder.Append("                    </span>\n");
            msgEmailBuilder.Append("                </p>\n");
            msgEmailBuilder.Append("            </td>\n");
            msgEmailBuilder.Append("        </tr>\n");
            msgEmailBuilder.Append("    </table>\n");
            msgEmailBuilder.Append("</body>\n");
            msgEmailBuilder.Append("</html>\n");
            return msgEmailBuilder.ToString();
        }

        /// <summary>
        /// Notifies the responsibles of one resource type that it was cancelled on an occurrence,
        /// using the previous reservation's requester for the body; unlike the request senders, it
        /// does not check ESTADO.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoCancelacion(RESERVA ReservaAntigua, RESERVA_TIPO_RECURSO Recurso, RESERVA_REPETICION Rep)
        {
            try
            {
                // The room comes from Rep.RESERVA.SALA, while the subject below uses Rep.SALA.
                foreach (SALA_TIPO_RECURSO RecursoSala in Rep.RESERVA.SALA.SALA_TIPO_RECURSO)
                {
                    // Only room entries for the cancelled type with a non-empty responsible
                    // address get mail.
                    if (RecursoSala.ID_TIPO_RECURSO == Recurso.ID_TIPO_RECURSO && !String.IsNullOrEmpty(RecursoSala.EMAIL_RESPONSABLE))
                    {
                        try
                        {
                            //Forzar carga
                            if (Recurso.TIPO_RECURSO == null)
                            {
                                TIPO_RECURSO TempTr = new TIPO_RECURSO(Recurso.ID_TIPO_RECURSO);
                                // A new TIPO_RECURSO gets only BAJA, DESC_TIPO_RECURSO and
                                // ID_TIPO_RECURSO copied from the loaded one.
                                Recurso.TIPO_RECURSO = new TIPO_RECURSO();
                                Recurso.TIPO_RECURSO.BAJA = TempTr.BAJA;
                                Recurso.TIPO_RECURSO.DESC_TIPO_RECURSO = TempTr.DESC_TIPO_RECURSO;
                                Recurso.TIPO_RECURSO.ID_TIPO_RECURSO = TempTr.ID_TIPO_RECURSO;
                            }

                            // Obtener Idioma
                            PREFERENCIAS oPreferencias = new PREFERENCIAS();
                            // The recipient's language preference is looked up by the
                            // responsible's address, with IdiomaPorDefecto as fallback.
                            oPreferencias.Obtener(RecursoSala.EMAIL_RESPONSABLE);
                            string Cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                            if (oPreferencias != null && oPreferencias.IDIOMA != null)
                            {
                                Cultura = oPreferencias.IDIOMA.CULTURA;
                            }

                            // Must run before the subject and body are built, since both read the
                            // localized cancellation texts and the date pattern.
                            Resources.Resource.Culture = new CultureInfo(Cultura);

                            int port = GetPortSmtp();
                            bool enableSsl = GetEnableSsl();
                            string password = GetEmailPassword();
                            bool useDefaultCredentials = GetUseDefaultCredentials();
                            string mailFrom = GetMailFrom();
                            string smtpServer = GetSmtpServer();
                            int timeoutEmail = GetTimeout();
                            smtpMail oSend = new smtpMail(mailFrom,password, smtpServer, port, enableSsl, useDefaultCredentials, timeoutEmail);
                            oSend.Sender = mailFrom;
                            String user = ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).NOMBRE + " " + ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).APELLIDO1;
                            // From shows the current reservation's petitioner, while the requester
                            // in the body comes from ReservaAntigua.
                            oSend.From = new System.Net.Mail.MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);
                            oSend.To.Add(new System.Net.Mail.MailAddress(RecursoSala.EMAIL_RESPONSABLE));
                            // Uses the localized cancellation subject text, with the same
                            // building, room, long date and zero-padded time layout as the request
                            // mails.
                            oSend.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " + Rep.SALA.DESC_SALA + " " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");
                            // The body comes from ComponeMailResponsableTipoRecursoCancelacion,
                            // fed with the type description and the old reservation's requester
                            // address.
                            oSend.Body = ComponeMailResponsableTipoRecursoCancelacion(Rep, Recurso.TIPO_RECURSO.DESC_TIPO_RECURSO, ReservaAntigua.EMAIL_SOLICITANTE);
                            oSend.SendMail();
                        }
                        catch (Exception ex)
                        {
                            // The culture is reset before the failure text is formatted, and the
                            // loop then moves on to the next room entry.
                            IdiomaRecursos();
                            CapturaErroresCorreosReservas(string.Format(Resources.Resource.CancelacionRecursoReservaResponsable, RecursoSala.TIPO_RECURSO.DESC_TIPO_RECURSO, RecursoSala.EMAIL_RESPONSABLE));
                            LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
                        }
                    }
                }
                // Resets the shared culture after every room entry has been processed.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                // Any failure outside the per-recipient block, such as a null Rep.RESERVA, is
                // recorded as one generic cancellation error.
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resources.Resource.CancelacionRecursosReservaResponsables);
                LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }
    }

}
