/*
 * Sends meeting-invitation emails for single occurrences of recurring bookings, and builds the
 * plain-text body those emails carry. Each sender follows the same steps. It takes the culture
 * from the requester's preferences, or from the IdiomaPorDefecto app setting, and assigns it to
 * the static Resource.Culture so the subject and body resource strings are localized. It then
 * configures an smtpMail from the Get* settings helpers, adds recipients, attaches the calendar
 * invitation built by getConvocatoriaRepeticion or getConvocatoriaRepeticionConDato, sends, and
 * calls IdiomaRecursos. Methods taking a RESERVA_REPETICION read the live entity, while the
 * ConDato methods read a DatoReserva snapshot. Failures go to CapturaErroresCorreosReservas and a
 * LogEntry, and need an HTTP session holding "USUARIO_SESION".
 */
using RALVAVEX.GraphService;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.Linq;
using System.Reflection;
using System.Transactions;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.Script.Serialization;
using Avalora.Email;
using Avalora.LOG;
using static Avalora.Email.smtpReunion;
using System.Net.Mail;
using RALVAVEX.GRSalas.BC.Resources;

namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Sends one email per eligible occurrence of the snapshot booking, addressed only to the
        /// attendees in nuevosAsistentes. The requester is not added. For example, a booking with
        /// three future, non-cancelled occurrences and two new attendees produces three mails, each
        /// with the same two recipients and a different occurrence's invitation.
        /// </summary>
        public void EnviaMailConvocatoriaReunionConDato(DatoReserva reservaAntigua, smtpReunion.MethodType metodoConvocatoria, List<DatoReservaConvocatoriaAsistente> nuevosAsistentes)
        {
            // Each occurrence has its own try, so a failed send for one date is reported and the
            // loop moves on to the next date.
            foreach (DatoReservaRepeticion item in reservaAntigua.RESERVA_REPETICION)
            {
                try
                {
                    // An occurrence qualifies only if its ESTADO is not "c" in any letter case,
                    // its date is today or later, and the booking has a convocatoria with an ID.
                    // Occurrences that do not qualify produce no mail and no error.
                    if (item.ESTADO.ToString().ToLower() != "c" && item.FECHA >= DateTime.Today && reservaAntigua.RESERVA_CONVOCATORIA != null && reservaAntigua.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                    {
                        // The requester's preferences are loaded again for every occurrence. If no
                        // language is stored, the IdiomaPorDefecto setting is used, and that
                        // setting must exist because ToString is called on it.
                        PREFERENCIAS preferencias = new PREFERENCIAS();
                        preferencias.Obtener(reservaAntigua.EMAIL_SOLICITANTE);

                        string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                        if (preferencias != null && preferencias.IDIOMA != null)
                            cultura = preferencias.IDIOMA.CULTURA;

                        // This choice holds for the subject and the body, so it has to be set
                        // before those strings are built; the session's language is put back after
                        // the loop.
                        RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                        // SMTP settings are read again for each mail. A fresh smtpMail per
                        // occurrence keeps recipients and invitations from piling up across
                        // iterations.
                        int puertoSmtp = GetPortSmtp();
                        bool habilitarSsl = GetEnableSsl();
                        string passwordEmail = GetEmailPassword();
                        bool credencialesPorDefecto = GetUseDefaultCredentials();
                        string mailFrom = GetMailFrom();
                        string servidorSmtp = GetSmtpServer();
                        int timeout = GetTimeout();

                        smtpMail mail = new smtpMail(mailFrom, passwordEmail, servidorSmtp, puertoSmtp, habilitarSsl, credencialesPorDefecto, timeout);
                        mail.Sender = mailFrom;
                        mail.From = new MailAddress(mailFrom);

                        // The recipients come from the caller's list, not from the booking. An
                        // empty list leaves the To list empty, and the mail is still sent.
                        foreach (DatoReservaConvocatoriaAsistente asistente in nuevosAsistentes)
                        {
                            mail.To.Add(new MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                        }

                        // The subject is the localized meeting-invitation label plus the
                        // description. For CANCEL the localized cancelled label is put in front,
                        // giving "<Cancelada>: <Email_ConvocatoriaReunion>: <DESCRIPCION> ".
                        string asunto = BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + reservaAntigua.DESCRIPCION + " ";
                        if (metodoConvocatoria == smtpReunion.MethodType.CANCEL)
                            asunto = BC.Resources.Resource.Cancelada + ": " + BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + reservaAntigua.DESCRIPCION + " ";

                        mail.Subject = asunto;
                        mail.Body = ComponeMailConvocatoriaReunionConDato(reservaAntigua);
                        // The invitation is built for this occurrence's ID_REPETICION and receives
                        // the mail, so it has to be assigned after the recipients and subject are
                        // set.
                        mail.Convocatoria = getConvocatoriaRepeticionConDato(reservaAntigua, item.ID_REPETICION, mail, metodoConvocatoria);
                        mail.SendMail();
                    }
                }
                catch (Exception ex)
                {
                    // IdiomaRecursos runs before the message is formatted, so the long date
                    // pattern comes from whatever Resource.Culture holds after that call. The
                    // hours are shown as two digits with minutes dropped: 9:30 to 11:15 gives "09"
                    // and "11".
                    IdiomaRecursos();
                    CapturaErroresCorreosReservas(string.Format(Resource.CancelacionConvocatoriaReserva, item.FECHA.ToString(BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern), item.HORA_INI.Hours.ToString("00"), item.HORA_FIN.Hours.ToString("00")));

                    // The log entry needs a USUARIO in the current session. Without an HTTP
                    // context or that session key, this line throws out of the catch block.
                    var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
                    new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
                }
            }
            // This runs once after every occurrence has been handled, whether each send worked or
            // failed.
            IdiomaRecursos();
        }

        /// <summary>
        /// Sends the invitation for one live occurrence to the requester and to that occurrence's
        /// attendees. The subject depends on metodoConvocatoria. Nothing is sent when the booking
        /// has no convocatoria ID.
        /// </summary>
        public static void EnviaMailConvocatoriaReunion_Repeticion(RESERVA_REPETICION obj, smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                // Unlike the snapshot senders, this method does not check the occurrence's state
                // or date, so past or cancelled occurrences are still mailed.
                if (obj.RESERVA.RESERVA_CONVOCATORIA != null && obj.RESERVA.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                {
                    PREFERENCIAS preferencias = new PREFERENCIAS();
                    preferencias.Obtener(obj.RESERVA.EMAIL_SOLICITANTE);

                    string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (preferencias != null && preferencias.IDIOMA != null)
                        cultura = preferencias.IDIOMA.CULTURA;

                    RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                    int puertoSmtp = GetPortSmtp();
                    bool habilitarSsl = GetEnableSsl();
                    string passwordEmail = GetEmailPassword();
                    bool credencialesPorDefecto = GetUseDefaultCredentials();
                    string mailFrom = GetMailFrom();
                    string servidorSmtp = GetSmtpServer();
                    int timeout = GetTimeout();

                    smtpMail mail = new smtpMail(mailFrom, passwordEmail, servidorSmtp, puertoSmtp, habilitarSsl, credencialesPorDefecto, timeout);
                    mail.Sender = mailFrom;
                    mail.From = new MailAddress(mailFrom);
                    // The requester is always the first recipient, whether or not they appear
                    // among the attendees.
                    mail.To.Add(new MailAddress(obj.RESERVA.EMAIL_SOLICITANTE, obj.RESERVA.NOMBRE_SOLICITANTE));

                    foreach (RESERVA_REPETICION_CONVOCATORIA_ASISTENTE asistente in obj.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE)
                    {
                        // This skips an attendee whose email equals the requester's exactly. The
                        // check is ordinal and case-sensitive, so two addresses that differ only
                        // in letter case both become recipients.
                        if (asistente.EMAIL_ASISTENTE != obj.RESERVA.EMAIL_SOLICITANTE)
                        {
                            mail.To.Add(new System.Net.Mail.MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                        }
                    }

                    string asunto = BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + obj.RESERVA.DESCRIPCION + " ";
                    if (metodoConvocatoria == smtpReunion.MethodType.CANCEL)
                        asunto = BC.Resources.Resource.Cancelada + ": " + BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + obj.RESERVA.DESCRIPCION + " ";

                    mail.Subject = asunto;
                    // The body is composed by the booking entity's own instance composer, which
                    // reads the live RESERVA rather than a snapshot.
                    mail.Body = obj.RESERVA.ComponeMailConvocatoriaReunion(obj.RESERVA);
                    mail.Convocatoria = obj.RESERVA.getConvocatoriaRepeticion(obj.RESERVA, obj, mail, metodoConvocatoria);
                    mail.SendMail();
                }
                // Inside the try, this runs whether or not the convocatoria branch was taken.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                IdiomaRecursos();
                // The error text uses NuevaConvocatoriaReserva, formatted with the occurrence's
                // long date and two-digit start and end hours.
                CapturaErroresCorreosReservas(string.Format(Resource.NuevaConvocatoriaReserva, obj.FECHA.ToString(BC.Resources.Resource.Culture.DateTimeFormat.LongDatePattern), obj.HORA_INI.Hours.ToString("00"), obj.HORA_FIN.Hours.ToString("00")));

                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
            }
        }

        /// <summary>
        /// Finds the occurrence whose ID matches idRepeticion in the snapshot and sends it to the
        /// requester and its attendees. Only the first match is handled, and an unknown ID sends
        /// nothing.
        /// </summary>
        public static void EnviaMailConvocatoriaReunion_RepeticionConDato(DatoReserva reservaAntigua, Int32 idRepeticion, smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                // The outer try catches failures outside the send itself, such as a null
                // RESERVA_REPETICION collection. Those are reported with a general message that
                // has no date.
                foreach (DatoReservaRepeticion item in reservaAntigua.RESERVA_REPETICION)
                {
                    if (item.ID_REPETICION == idRepeticion)
                    {
                        // Besides the state, date and convocatoria checks, this occurrence must
                        // have at least one attendee. Otherwise it is skipped quietly and the loop
                        // ends at the break below.
                        if (item.ESTADO.ToString().ToLower() != "c" && item.FECHA >= DateTime.Today && item.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null && item.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0 && reservaAntigua.RESERVA_CONVOCATORIA != null && reservaAntigua.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                        {
                            try
                            {
                                PREFERENCIAS preferencias = new PREFERENCIAS();
                                preferencias.Obtener(reservaAntigua.EMAIL_SOLICITANTE);

                                string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                if (preferencias != null && preferencias.IDIOMA != null)
                                    cultura = preferencias.IDIOMA.CULTURA;

                                RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                                int puertoSmtp = GetPortSmtp();
                                bool habilitarSsl = GetEnableSsl();
                                string passwordEmail = GetEmailPassword();
                                bool credencialesPorDefecto = GetUseDefaultCredentials();
                                string mailFrom = GetMailFrom();
                                string servidorSmtp = GetSmtpServer();
                                int timeout = GetTimeout();

                                smtpMail mail = new smtpMail(mailFrom, passwordEmail, servidorSmtp, puertoSmtp, habilitarSsl, credencialesPorDefecto, timeout);
                                mail.Sender = mailFrom;
                                mail.From = new MailAddress(mailFrom);
                                // The requester and the attendees of this occurrence are the
                                // recipients. The skip test below is the same exact,
                                // case-sensitive match used by the live sender.
                                mail.To.Add(new MailAddress(reservaAntigua.EMAIL_SOLICITANTE, reservaAntigua.NOMBRE_SOLICITANTE));

                                foreach (DatoReservaRepeticionConvocatoriaAsistente asistente in item.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE)
                                {
                                    if (asistente.EMAIL_ASISTENTE != reservaAntigua.EMAIL_SOLICITANTE)
                                    {
                                        mail.To.Add(new MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                                    }
                                }

                                string asunto = string.Empty;
                                string cuerpo = string.Empty;
                                // The subject here always carries the cancelled prefix, whatever
                                // metodoConvocatoria is. The invitation still receives
                                // metodoConvocatoria unchanged.
                                asunto = BC.Resources.Resource.Cancelada + ": " + BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + reservaAntigua.DESCRIPCION + " ";
                                cuerpo = ComponeMailConvocatoriaReunionConDato(reservaAntigua);

                                mail.Subject = asunto;
                                mail.Body = cuerpo;
                                mail.Convocatoria = getConvocatoriaRepeticionConDato(reservaAntigua, idRepeticion, mail, metodoConvocatoria);
                                mail.SendMail();
                                // The ID was found and handled, so the loop stops here.
                                break;
                            }
                            catch (Exception ex)
                            {
                                IdiomaRecursos();
                                // IdiomaRecursos runs first here too, and it runs again after the
                                // loop.
                                CapturaErroresCorreosReservas(string.Format(Resource.CancelacionConvocatoriaReserva, item.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern), item.HORA_INI.Hours.ToString("00"), item.HORA_FIN.Hours.ToString("00")));

                                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
                                break;
                            }
                        }
                        // This break is reached when the matching occurrence fails the eligibility
                        // check, so no later occurrence is examined.
                        break;
                    }
                }
                // Runs after a successful send, a skipped occurrence, a caught send error, or an
                // ID that was not found.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                IdiomaRecursos();
                // The general CancelaciónConvocatoriasReserva message is used because the failing
                // occurrence may not be known at this point.
                CapturaErroresCorreosReservas(Resource.CancelaciónConvocatoriasReserva);

                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
            }
        }

        /// <summary>
        /// Sends the invitation for one live occurrence to the requester and the occurrence's
        /// stored attendees. The subject is chosen by metodoConvocatoria, as in the overload
        /// without the list.
        /// </summary>
        public static void EnviaMailConvocatoriaReunion_Repeticion(RESERVA_REPETICION obj, List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstAsistentes, smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                // The culture is only changed inside this branch, so the IdiomaRecursos call and
                // the return sit inside it as well. When the booking has no convocatoria ID, the
                // method ends without sending anything.
                if (obj.RESERVA.RESERVA_CONVOCATORIA != null && obj.RESERVA.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null)
                {
                    PREFERENCIAS preferencias = new PREFERENCIAS();
                    preferencias.Obtener(obj.RESERVA.EMAIL_SOLICITANTE);

                    string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (preferencias != null && preferencias.IDIOMA != null)
                        cultura = preferencias.IDIOMA.CULTURA;

                    RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                    int puertoSmtp = GetPortSmtp();
                    bool habilitarSsl = GetEnableSsl();
                    string passwordEmail = GetEmailPassword();
                    bool credencialesPorDefecto = GetUseDefaultCredentials();
                    string mailFrom = GetMailFrom();
                    string servidorSmtp = GetSmtpServer();
                    int timeout = GetTimeout();

                    smtpMail mail = new smtpMail(mailFrom, passwordEmail, servidorSmtp, puertoSmtp, habilitarSsl, credencialesPorDefecto, timeout);
                    mail.Sender = mailFrom;
                    mail.From = new MailAddress(mailFrom);
                    mail.To.Add(new MailAddress(obj.RESERVA.EMAIL_SOLICITANTE, obj.RESERVA.NOMBRE_SOLICITANTE));

                    // The recipients come from the entity's own attendee collection, with the
                    // requester's exact address skipped.
                    foreach (RESERVA_REPETICION_CONVOCATORIA_ASISTENTE asistente in obj.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE)
                    {
                        if (asistente.EMAIL_ASISTENTE != obj.RESERVA.EMAIL_SOLICITANTE)
                        {
                            mail.To.Add(new System.Net.Mail.MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                        }
                    }

                    string asunto = BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + obj.RESERVA.DESCRIPCION + " ";
                    if (metodoConvocatoria == smtpReunion.MethodType.CANCEL)
                        asunto = BC.Resources.Resource.Cancelada + ": " + BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + obj.RESERVA.DESCRIPCION + " ";

                    mail.Subject = asunto;
                    mail.Body = obj.RESERVA.ComponeMailConvocatoriaReunion(obj.RESERVA);
                    mail.Convocatoria = obj.RESERVA.getConvocatoriaRepeticion(obj.RESERVA, obj, mail, metodoConvocatoria);
                    mail.SendMail();
                    IdiomaRecursos();

                    return;
                }
            }
            catch (Exception ex)
            {
                IdiomaRecursos();
                // The error text uses NuevaConvocatoriaReserva with the occurrence's long date and
                // two-digit hours, after IdiomaRecursos has run.
                CapturaErroresCorreosReservas(string.Format(Resource.NuevaConvocatoriaReserva, obj.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern), obj.HORA_INI.Hours.ToString("00"), obj.HORA_FIN.Hours.ToString("00")));

                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                LogEntry log = new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
            }

        }

        /// <summary>
        /// Sends the invitation for the occurrence matching idRepeticion in the snapshot, addressed
        /// to the requester and the attendees in lstAsistentes. Only the first matching occurrence
        /// is handled.
        /// </summary>
        public static void EnviaMailConvocatoriaReunion_RepeticionConDato(DatoReserva reservaAntigua, Int32 idRepeticion, List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstAsistentes, smtpReunion.MethodType metodoConvocatoria)
        {
            try
            {
                foreach (DatoReservaRepeticion item in reservaAntigua.RESERVA_REPETICION)
                {
                    if (item.ID_REPETICION == idRepeticion)
                    {
                        // The eligibility test here is looser than in the other snapshot senders.
                        // It checks only the convocatoria ID and a date of today or later, with no
                        // ESTADO check and no attendee-count check.
                        if (reservaAntigua.RESERVA_CONVOCATORIA != null && reservaAntigua.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != null && item.FECHA >= DateTime.Today)
                        {
                            try
                            {
                                PREFERENCIAS preferencias = new PREFERENCIAS();
                                preferencias.Obtener(reservaAntigua.EMAIL_SOLICITANTE);

                                string cultura = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                                if (preferencias != null && preferencias.IDIOMA != null)
                                    cultura = preferencias.IDIOMA.CULTURA;

                                RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                                int puertoSmtp = GetPortSmtp();
                                bool habilitarSsl = GetEnableSsl();
                                string passwordEmail = GetEmailPassword();
                                bool credencialesPorDefecto = GetUseDefaultCredentials();
                                string mailFrom = GetMailFrom();
                                string servidorSmtp = GetSmtpServer();
                                int timeout = GetTimeout();

                                smtpMail mail = new smtpMail(mailFrom, passwordEmail, servidorSmtp, puertoSmtp, habilitarSsl, credencialesPorDefecto, timeout);
                                mail.Sender = mailFrom;
                                mail.From = new MailAddress(mailFrom);
                                mail.To.Add(new MailAddress(reservaAntigua.EMAIL_SOLICITANTE, reservaAntigua.NOMBRE_SOLICITANTE));

                                // The caller's list replaces the occurrence's stored attendees.
                                // Any entry whose email equals the requester's exactly is skipped,
                                // so the requester does not appear twice.
                                foreach (RESERVA_REPETICION_CONVOCATORIA_ASISTENTE asistente in lstAsistentes)
                                {
                                    if (asistente.EMAIL_ASISTENTE != reservaAntigua.EMAIL_SOLICITANTE)
                                    {
                                        mail.To.Add(new MailAddress(asistente.EMAIL_ASISTENTE, asistente.NOMBRE_ASISTENTE));
                                    }
                                }

                                // Unlike the overload without a list, this subject follows
                                // metodoConvocatoria and gets the cancelled prefix only for
                                // CANCEL.
                                string asunto = BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + reservaAntigua.DESCRIPCION + " ";
                                if (metodoConvocatoria == smtpReunion.MethodType.CANCEL)
                                    asunto = BC.Resources.Resource.Cancelada + ": " + BC.Resources.Resource.Email_ConvocatoriaReunion + ": " + reservaAntigua.DESCRIPCION + " ";

                                mail.Subject = asunto;
                                mail.Body = ComponeMailConvocatoriaReunionConDato(reservaAntigua);
                                // The invitation is built for idRepeticion, which is the same
                                // occurrence matched above.
                                mail.Convocatoria = getConvocatoriaRepeticionConDato(reservaAntigua, idRepeticion, mail, metodoConvocatoria);
                                mail.SendMail();
                                break;
                            }
                            catch (Exception ex)
                            {
                                IdiomaRecursos();
                                CapturaErroresCorreosReservas(string.Format(Resource.CancelacionConvocatoriaReserva, item.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern), item.HORA_INI.Hours.ToString("00"), item.HORA_FIN.Hours.ToString("00")));

                                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
                                break;
                            }
                        }
                        // This exits when the matching occurrence is in the past or the booking
                        // has no convocatoria, so nothing is sent.
                        break;
                    }
                }
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                IdiomaRecursos();
                // Failures outside the inner try, for example while iterating the occurrences, are
                // reported with the general message.
                CapturaErroresCorreosReservas(BC.Resources.Resource.CancelaciónConvocatoriasReserva);
               
                var userSession = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];

                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, userSession.EMAIL, ex.Message);
            }
        }

        /// <summary>
        /// Builds the plain-text body from a live booking with three parts: the heading with the
        /// description, the organizer, and the subject taken from OBSERVACIONES. Parts are joined
        /// with " \r\n ", and each part after the first starts with an extra space.
        /// </summary>
        private string ComponeMailConvocatoriaReunion(RESERVA Reserva)
        {
            string MailBody = Resource.Email_ConvocatoriaReunion + ":  " + Reserva.DESCRIPCION + " \r\n ";
            string NombreOrganizador = string.Empty;
            // Both emails are lowercased and trimmed before comparing, so they must not be null.
            // When they match, the requester's name and email are shown, otherwise the
            // applicant's. For example, "Ana " and "ana" compare equal, so the requester entry is
            // used.
            if (Reserva.EMAIL_PETICIONARIO.ToLower().Trim() == Reserva.EMAIL_SOLICITANTE.ToLower().Trim())
                NombreOrganizador = string.Format("{0} ({1})", Reserva.NOMBRE_PETICIONARIO, Reserva.EMAIL_PETICIONARIO);
            else
                NombreOrganizador = string.Format("{0} ({1})", Reserva.NOMBRE_SOLICITANTE, Reserva.EMAIL_SOLICITANTE);

            
            MailBody += " " + Resource.Email_Organizador + ": " + NombreOrganizador.Trim() + " \r\n ";

            if (string.IsNullOrEmpty(Reserva.OBSERVACIONES))
            {
                // An empty or null OBSERVACIONES gives the fixed text "Sin asunto", which is not
                // taken from the resources and so is not localized.
                MailBody += " " + Resource.Asunto + ": Sin asunto \r\n ";
            }
            else
            {
                // Each "\n" is replaced with nine spaces so the observations stay on one body
                // line. A "\r\n" pair leaves its "\r" in place, so "a\r\nb" becomes "a\r" followed
                // by nine spaces and "b".
                MailBody += " " + Resource.Asunto + ":" + Reserva.OBSERVACIONES.Replace("\n", "         ") + " \r\n ";
            }

            return MailBody;
        }

        /// <summary>
        /// A static version of the body composer that reads a DatoReserva snapshot. It applies the
        /// same organizer choice, the same "Sin asunto" fallback and the same newline replacement,
        /// and it is used by the ConDato senders.
        /// </summary>
        public static string ComponeMailConvocatoriaReunionConDato(DatoReserva ReservaAntigua)
        {
            string MailBody = Resource.Email_ConvocatoriaReunion + ":  " + ReservaAntigua.DESCRIPCION + " \r\n ";
            string NombreOrganizador = string.Empty;
            

            // As in the live version, neither email may be null. Matching addresses, ignoring case
            // and surrounding spaces, select the requester's name and email as the organizer.
            if (ReservaAntigua.EMAIL_PETICIONARIO.ToLower().Trim() == ReservaAntigua.EMAIL_SOLICITANTE.ToLower().Trim())
                NombreOrganizador = string.Format("{0} ({1})", ReservaAntigua.NOMBRE_PETICIONARIO, ReservaAntigua.EMAIL_PETICIONARIO);
            else
                NombreOrganizador = string.Format("{0} ({1})", ReservaAntigua.NOMBRE_SOLICITANTE, ReservaAntigua.EMAIL_SOLICITANTE);
                        
            MailBody += " " + Resource.Email_Organizador + ": " + NombreOrganizador.Trim() + " \r\n ";

            if (string.IsNullOrEmpty(ReservaAntigua.OBSERVACIONES))
            {
                MailBody += " " + Resource.Asunto + ": Sin asunto \r\n ";
            }
            else
            {
                // Newlines in the snapshot's observations become nine spaces each, which keeps the
                // subject on one line of the body.
                MailBody += " " + Resource.Asunto + ":" + ReservaAntigua.OBSERVACIONES.Replace("\n", "         ") + " \r\n ";
            }

            return MailBody;
        }
    }
}
