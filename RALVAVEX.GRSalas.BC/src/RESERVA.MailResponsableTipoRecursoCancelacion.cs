/*
 * Sends HTML cancellation notices about resource types on a booking repetition to the addresses
 * configured as responsible for those types, and in one path also to the room's own responsible.
 * Each public sender finds a repetition, pairs resource-type ids from the booking with the room's
 * SALA_TIPO_RECURSO entries, and handles every match the same way. For each match it loads the
 * recipient's preferences, switches the shared Resources.Resource.Culture to that recipient's
 * culture, reads the SMTP settings, then builds the subject and body and sends. The culture has to
 * be set before the subject and body are built, because both read localized strings and the
 * culture's long date pattern. Each failed send is recorded through CapturaErroresCorreosReservas
 * and a LogEntry, and the loop goes on. IdiomaRecursos runs after the work, or after an outer
 * failure, so the shared culture is not left on the last recipient's language.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Linq;
using System.Configuration;
using System.Linq;
using Avalora.Criptography;
using System.Text;
using System.Net.Mail;
using Avalora.Email;
using System.Web;
using System.Xml.Serialization;
using System.Xml.Xsl;
using System.Reflection;
using Avalora.LOG;
using RALVAVEX.DTO;
using System.Globalization;

namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        #region email responsables tipos de recurso

        /// <summary>
        /// Notifies each resource-type responsible of the room when the repetition idRepeticion of
        /// ReservaAntigua is cancelled. Only repetitions dated today or later with at least one
        /// resource type produce mail, and only types whose room entry has a non-empty
        /// EMAIL_RESPONSABLE.
        /// </summary>
        public static void EnviaMailResponsableTipoRecursoCancelacionConDatoTodos(DatoReserva ReservaAntigua, int idRepeticion)
        {
            // The outer try covers everything outside a single send. That includes dereferencing
            // Rep.SALA and its collections while scanning, and any exception thrown by an inner
            // catch block while it records a failure.
            try
            {
                // RESERVA_REPETICION is scanned in order. When no repetition has idRepeticion, the
                // loop ends with no mail and no failure record, and IdiomaRecursos still runs
                // afterwards.
                foreach (DatoReservaRepeticion Rep in ReservaAntigua.RESERVA_REPETICION)
                {
                    // Only the repetition with the requested id is processed; the break further
                    // down stops the scan once it has been found.
                    if (Rep.ID_REPETICION == idRepeticion)
                    {
                        // Both conditions must hold: a repetition with no resource types, or one
                        // dated before today, sends nothing. ESTADO is not checked in this
                        // overload. A repetition dated today passes whatever its HORA_INI and
                        // HORA_FIN are, because DateTime.Today has a midnight time part.
                        if (Rep.RESERVA_REPETICION_TIPO_RECURSO.Count() > 0 && Rep.FECHA >= DateTime.Today)
                        {
                            // Every resource type on the repetition is considered, not a chosen
                            // subset. For example, suppose the repetition has types 3 and 5, and
                            // the room lists 3 with an address and 5 with an empty one. That gives
                            // exactly one mail, to type 3's responsible.
                            foreach (DatoReservaRepeticionTipoRecurso RepTipoRec in Rep.RESERVA_REPETICION_TIPO_RECURSO)
                            {
                                // The room's configuration is walked in full for each repetition
                                // type, so the work grows with the product of the two counts.
                                foreach (DatoSalaTipoRecurso tipoRecurso in Rep.SALA.SALA_TIPO_RECURSO)
                                {
                                    // A resource type on the repetition is matched to the room's
                                    // configuration by ID_TIPO_RECURSO. One mail goes out per
                                    // matching pair, so a type listed twice on the room sends two
                                    // mails.
                                    if (tipoRecurso.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && !String.IsNullOrEmpty(tipoRecurso.EMAIL_RESPONSABLE))
                                    {
                                        // Each send has its own try so that one failing recipient
                                        // does not stop the notices to the rest.
                                        try
                                        {
                                            // A new PREFERENCIAS object is made for each
                                            // recipient, so a language loaded for an earlier
                                            // recipient never carries over to the next one.
                                            PREFERENCIAS preferencia = new PREFERENCIAS();
                                            preferencia.Obtener(tipoRecurso.EMAIL_RESPONSABLE);

                                            // The configured default culture applies unless the
                                            // recipient has a stored language. This indexer throws
                                            // when IdiomaPorDefecto is missing, and the outer
                                            // handler catches it.
                                            string Idioma = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();

                                            // Only IDIOMA decides here. When it is still null
                                            // after Obtener, Idioma keeps the configured default.
                                            if (preferencia != null && preferencia.IDIOMA != null)
                                            {
                                                // CULTURA is passed to the CultureInfo constructor
                                                // below. A name the runtime does not recognise makes
                                                // that constructor throw, which ends this
                                                // recipient's attempt in the inner catch.
                                                Idioma = preferencia.IDIOMA.CULTURA;
                                            }

                                            //Recursos
                                            Resources.Resource.Culture = new CultureInfo(Idioma);

                                            //Obtenemos los datos del Email
                                            int currentSMTPServerPort = GetPortSmtp();
                                            // These getters feed the smtpMail constructor in the
                                            // order it expects: sender account, password, server,
                                            // port, SSL flag, default-credentials flag and
                                            // timeout. The mail-from value is used again as
                                            // Sender.
                                            bool currentSMTPEnableSSL = GetEnableSsl();
                                            string currentSMTPServerPassword = GetEmailPassword();
                                            bool currentSMTPUseDefaultCredentials = GetUseDefaultCredentials();
                                            string currentSMTPMailFrom = GetMailFrom();
                                            string currentSMTPServer = GetSmtpServer();
                                            int currentSMTPTimeOut = GetTimeout();

                                            // SMTP settings are read again for each message, so a
                                            // change to them applies from the next recipient on.
                                            smtpMail mail = new smtpMail(currentSMTPMailFrom, currentSMTPServerPassword, currentSMTPServer, currentSMTPServerPort, currentSMTPEnableSSL,
                                                                         currentSMTPUseDefaultCredentials, currentSMTPTimeOut);
                                            // The envelope sender is the configured account, while
                                            // From shows the requester's address and name, so the
                                            // mail appears to come from the person who booked.
                                            mail.Sender = currentSMTPMailFrom;
                                            // MailAddress checks its arguments. An
                                            // EMAIL_PETICIONARIO that is null, empty or malformed
                                            // throws here, inside the inner try, so every
                                            // recipient of the call would be recorded as a
                                            // failure.
                                            mail.From = new MailAddress(ReservaAntigua.EMAIL_PETICIONARIO, ReservaAntigua.NOMBRE_PETICIONARIO);

                                            // The address already passed the non-empty test above,
                                            // but a malformed one still throws in MailAddress and
                                            // is handled by the catch below.
                                            mail.To.Add(new MailAddress(tipoRecurso.EMAIL_RESPONSABLE));

                                            // Subject example: "<text>: Building Room Monday, 3
                                            // March 2025 09:05 - 10:30". Hours and minutes are
                                            // zero-padded to two digits, and the date uses the
                                            // long pattern of the recipient's culture.
                                            mail.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                                                                        Rep.SALA.DESC_SALA + " " + 
                                                                                                        Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                                                                        Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                                                                        Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                            // The body lists only the cancelled type's
                                            // description; the rest comes from the repetition
                                            // found by idRepeticion.
                                            mail.Body = ComponeMailResponsableTipoRecursoCancelacionConDato(ReservaAntigua, idRepeticion, RepTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO);

                                            // Any exception from SendMail is handled by the catch
                                            // below, the same as a failure in any earlier step of
                                            // this attempt.
                                            mail.SendMail();
                                        }
                                        catch (Exception exMail)
                                        {
                                            // IdiomaRecursos runs before the failure text is read,
                                            // so the record uses the default language and not the
                                            // culture set for the recipient that failed.
                                            IdiomaRecursos();
                                            // The resource text is a format string filled with the
                                            // type description and the responsible's address, in
                                            // that order.
                                            CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionRecursoReservaResponsable, RepTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO, tipoRecurso.EMAIL_RESPONSABLE));

                                            // The entry carries the AplicacionNombre setting, the
                                            // declaring type and method found by reflection, the
                                            // session user's EMAIL and the exception message. It
                                            // reads HttpContext.Current.Session, so it expects to
                                            // run during a web request with a USUARIO_SESION
                                            // entry.
                                            new LogEntry(LogType.Error,
                                                         ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                                         MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                                                         MethodInfo.GetCurrentMethod().Name,
                                                         ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                                                         exMail.Message);
                                        }
                                    }

                                }
                            }
                        }
                        // Leaves the loop after the matching repetition whether or not any mail
                        // was sent.
                        break;
                    }
                }
                // This is reached after the scan whether or not any mail was sent, so the shared
                // culture is put back on the normal path as well as after failures.
                IdiomaRecursos();
            }
            catch (Exception exMail)
            {
                // Outer failure (missing setting, null navigation property). The shared resource
                // culture is restored before the generic message is read, because a recipient's
                // culture may still be set.
                IdiomaRecursos();

                // Unlike the per-recipient record, this message takes no arguments, since the
                // failing step may not belong to any single recipient.
                CapturaErroresCorreosReservas(Resources.Resource.CancelacionRecursosReservaResponsables);

                new LogEntry(LogType.Error,
                             ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                             MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                             MethodInfo.GetCurrentMethod().Name,
                             ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                             exMail.Message);
             }
        }

        /// <summary>
        /// Sends notices for the resource types in recursosBorrados on repetition idRepeticion.
        /// Cancelled repetitions (ESTADO "c", compared case-insensitively), past dates and a null
        /// list send nothing.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoCancelacionConDato(DatoReserva ReservaAntigua, int idRepeticion, List<DatoReservaTipoRecurso> recursosBorrados)
        {
            // The method body reads booking data only from ReservaAntigua and recursosBorrados,
            // never from this instance's fields.
            try
            {
                foreach (DatoReservaRepeticion Rep in ReservaAntigua.RESERVA_REPETICION)
                {
                    // Matching uses ID_REPETICION only. The break below stops the scan at the
                    // first match, so a later repetition with the same id is never visited.
                    if (Rep.ID_REPETICION == idRepeticion)
                    {
                        // ESTADO is compared as lower-case text, so both "C" and "c" count as
                        // cancelled.
                        if (Rep.ESTADO.ToString().ToLower() != "c" && Rep.FECHA >= DateTime.Today && recursosBorrados != null)
                        {
                            // The removed list drives the outer loop. A type listed twice in
                            // recursosBorrados produces two mails to the same responsible, and an
                            // empty list sends nothing.
                            foreach (DatoReservaTipoRecurso recursoBorrado in recursosBorrados)
                            {
                                // The repetition's collection is counted again for every removed
                                // resource. When the repetition has no resource types, none of the
                                // removed resources produce mail.
                                if (Rep.RESERVA_REPETICION_TIPO_RECURSO.Count() > 0)
                                {
                                    foreach (DatoReservaRepeticionTipoRecurso RepTipoRec in Rep.RESERVA_REPETICION_TIPO_RECURSO)
                                    {
                                        // Example: removed type 7, repetition types 7 and 9, and
                                        // the room lists 7 with an address. Only the combination
                                        // where all three ids are 7 passes the test below, so one
                                        // mail is sent.
                                        foreach (DatoSalaTipoRecurso tipoRecurso in Rep.SALA.SALA_TIPO_RECURSO)
                                        {
                                            // A mail is sent only when the removed type is still
                                            // on the repetition and the room defines a responsible
                                            // for it. All three ids must agree.
                                            if (recursoBorrado.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && tipoRecurso.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && !String.IsNullOrEmpty(tipoRecurso.EMAIL_RESPONSABLE))
                                            {
                                                try
                                                {
                                                    PREFERENCIAS preferencia = new PREFERENCIAS();
                                                    preferencia.Obtener(tipoRecurso.EMAIL_RESPONSABLE);

                                                    // This setting is read inside the inner try, so a
                                                    // missing IdiomaPorDefecto fails and is recorded per
                                                    // recipient, and the loop moves on to the next
                                                    // match.
                                                    string Idioma = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();

                                                    if (preferencia != null && preferencia.IDIOMA != null)
                                                    {
                                                        Idioma = preferencia.IDIOMA.CULTURA;
                                                    }

                                                    //Recursos
                                                    Resources.Resource.Culture = new CultureInfo(Idioma);

                                                    //Obtenemos los datos del Email
                                                    int currentSMTPServerPort = GetPortSmtp();
                                                    bool currentSMTPEnableSSL = GetEnableSsl();
                                                    string currentSMTPServerPassword = GetEmailPassword();
                                                    bool currentSMTPUseDefaultCredentials = GetUseDefaultCredentials();
                                                    string currentSMTPMailFrom = GetMailFrom();
                                                    string currentSMTPServer = GetSmtpServer();
                                                    int currentSMTPTimeOut = GetTimeout();

                                                    smtpMail mail = new smtpMail(currentSMTPMailFrom, currentSMTPServerPassword, currentSMTPServer, currentSMTPServerPort, currentSMTPEnableSSL,
                                                                                 currentSMTPUseDefaultCredentials, currentSMTPTimeOut);
                                                    mail.Sender = currentSMTPMailFrom;
                                                    // From is the requester taken from ReservaAntigua
                                                    // for every message; only the To address changes
                                                    // between messages.
                                                    mail.From = new MailAddress(ReservaAntigua.EMAIL_PETICIONARIO, ReservaAntigua.NOMBRE_PETICIONARIO);

                                                    mail.To.Add(new MailAddress(tipoRecurso.EMAIL_RESPONSABLE));

                                                    // The subject is built after Culture is set because
                                                    // it reads the localized label and the culture's
                                                    // LongDatePattern. TimeSpan.Hours is the hour part,
                                                    // from 0 to 23, so a HORA_FIN of one full day prints
                                                    // as 00:00.
                                                    mail.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                                                                                              Rep.SALA.DESC_SALA + " " +
                                                                                                                              Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                                                                                              Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                                                                                              Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                                    // The body names the removed entry's type, taken
                                                    // from recursoBorrado rather than from the matching
                                                    // repetition row.
                                                    mail.Body = ComponeMailResponsableTipoRecursoCancelacionConDato(ReservaAntigua, idRepeticion, recursoBorrado.TIPO_RECURSO.DESC_TIPO_RECURSO);

                                                    mail.SendMail();
                                                }
                                                catch (Exception exMail)
                                                {
                                                    // The failure record uses the repetition's own type
                                                    // description, which is the same type as the removed
                                                    // one because the ids matched.
                                                    IdiomaRecursos();
                                                    CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionRecursoReservaResponsable, RepTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO, tipoRecurso.EMAIL_RESPONSABLE));

                                                    new LogEntry(LogType.Error,
                                                                 ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                                                 MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                                                                 MethodInfo.GetCurrentMethod().Name,
                                                                 ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                                                                 exMail.Message);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The break sits outside the status, date and null checks, so a cancelled
                        // or past repetition also ends the scan, with no mail sent.
                        break;
                    }
                }
                IdiomaRecursos();
            }
            catch (Exception exMail)
            {
                IdiomaRecursos();

                CapturaErroresCorreosReservas(Resources.Resource.CancelacionRecursosReservaResponsables);

                new LogEntry(LogType.Error,
                             ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                             MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                             MethodInfo.GetCurrentMethod().Name,
                             ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                             exMail.Message);
            }
        }

        /// <summary>
        /// Same as the list-based overload but takes repetition-level resource rows and has no date
        /// check, so past repetitions that are not cancelled are notified too.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoCancelacionConDatoRepeticion(DatoReserva ReservaAntigua, int idRepeticion, List<DatoReservaRepeticionTipoRecurso> recursosBorrados)
        {
            try
            {
                foreach (DatoReservaRepeticion Rep in ReservaAntigua.RESERVA_REPETICION)
                {
                    if (Rep.ID_REPETICION == idRepeticion)
                    {
                        // Unlike the other overloads there is no FECHA >= today condition here.
                        if (Rep.ESTADO.ToString().ToLower() != "c" && recursosBorrados != null)
                        {
                            // Matching compares ID_TIPO_RECURSO values, not object references, so
                            // a removed row pairs with any repetition row of the same type.
                            foreach (DatoReservaRepeticionTipoRecurso recursoBorrado in recursosBorrados)
                            {
                                if (Rep.RESERVA_REPETICION_TIPO_RECURSO.Count() > 0)
                                {
                                    foreach (DatoReservaRepeticionTipoRecurso RepTipoRec in Rep.RESERVA_REPETICION_TIPO_RECURSO)
                                    {
                                        foreach (DatoSalaTipoRecurso tipoRecurso in Rep.SALA.SALA_TIPO_RECURSO)
                                        {
                                            // Example: removed rows for types 2 and 4, repetition
                                            // rows 2, 4 and 6, and the room lists 2 and 4 with
                                            // addresses and 6 without. Two mails go out, one per
                                            // removed type, and type 6 is never mailed.
                                            if (recursoBorrado.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && tipoRecurso.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && !String.IsNullOrEmpty(tipoRecurso.EMAIL_RESPONSABLE))
                                            {
                                                try
                                                {
                                                    PREFERENCIAS preferencia = new PREFERENCIAS();
                                                    preferencia.Obtener(tipoRecurso.EMAIL_RESPONSABLE);

                                                    // A missing IdiomaPorDefecto throws inside this
                                                    // inner try. It is recorded against this recipient,
                                                    // and the remaining matches are still tried.
                                                    string Idioma = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();

                                                    if (preferencia != null && preferencia.IDIOMA != null)
                                                    {
                                                        Idioma = preferencia.IDIOMA.CULTURA;
                                                    }

                                                    //Recursos
                                                    Resources.Resource.Culture = new CultureInfo(Idioma);

                                                    //Obtenemos los datos del Email
                                                    int currentSMTPServerPort = GetPortSmtp();
                                                    bool currentSMTPEnableSSL = GetEnableSsl();
                                                    string currentSMTPServerPassword = GetEmailPassword();
                                                    bool currentSMTPUseDefaultCredentials = GetUseDefaultCredentials();
                                                    string currentSMTPMailFrom = GetMailFrom();
                                                    string currentSMTPServer = GetSmtpServer();
                                                    int currentSMTPTimeOut = GetTimeout();

                                                    smtpMail mail = new smtpMail(currentSMTPMailFrom, currentSMTPServerPassword, currentSMTPServer, currentSMTPServerPort, currentSMTPEnableSSL,
                                                                                 currentSMTPUseDefaultCredentials, currentSMTPTimeOut);
                                                    mail.Sender = currentSMTPMailFrom;
                                                    mail.From = new MailAddress(ReservaAntigua.EMAIL_PETICIONARIO, ReservaAntigua.NOMBRE_PETICIONARIO);

                                                    mail.To.Add(new MailAddress(tipoRecurso.EMAIL_RESPONSABLE));

                                                    // Past repetitions can reach this point in this
                                                    // overload, so the subject's date may be earlier
                                                    // than today.
                                                    mail.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                                                                                              Rep.SALA.DESC_SALA + " " +
                                                                                                                              Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                                                                                              Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                                                                                              Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                                    mail.Body = ComponeMailResponsableTipoRecursoCancelacionConDato(ReservaAntigua, idRepeticion, recursoBorrado.TIPO_RECURSO.DESC_TIPO_RECURSO);

                                                    mail.SendMail();
                                                }
                                                catch (Exception exMail)
                                                {
                                                    IdiomaRecursos();
                                                    // Here the record is formatted with the removed
                                                    // row's TIPO_RECURSO, so it names the same type as
                                                    // the mail body.
                                                    CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionRecursoReservaResponsable, recursoBorrado.TIPO_RECURSO.DESC_TIPO_RECURSO, tipoRecurso.EMAIL_RESPONSABLE));

                                                    new LogEntry(LogType.Error,
                                                                 ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                                                 MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                                                                 MethodInfo.GetCurrentMethod().Name,
                                                                 ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                                                                 exMail.Message);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                IdiomaRecursos();
            }
            catch (Exception exMail)
            {
                IdiomaRecursos();

                CapturaErroresCorreosReservas(Resources.Resource.CancelacionRecursosReservaResponsables);

                new LogEntry(LogType.Error,
                             ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                             MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                             MethodInfo.GetCurrentMethod().Name,
                             ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                             exMail.Message);
            }
        }

        /// <summary>
        /// Works on entity objects, not DTOs. It first sends one mail per removed resource to the
        /// room's general responsible, then one mail per resource type still on the repetition to
        /// that type's responsible. Sender data and the subject building come from this instance
        /// rather than from ReservaAntigua.
        /// </summary>
        public void EnviaMailResponsableTipoRecursoCancelacion(RESERVA ReservaAntigua, RESERVA_REPETICION Rep, List<RESERVA_TIPO_RECURSO> recursosBorrados)
        {
            try
            {
                // When recursosBorrados is null, neither pass runs, so the responsibles of the
                // types still on the repetition get no notice either.
                if (recursosBorrados != null)
                {
                    // Example: two removed resources give two separate mails to
                    // Rep.SALA.EMAIL_RESPONSABLE, each naming one resource. This pass does no id
                    // matching against the room's configuration.
                    foreach (RESERVA_TIPO_RECURSO recursoBorrado in recursosBorrados)
                    {
                        try
                        {
                            PREFERENCIAS preferencia = new PREFERENCIAS();
                            // The room-level responsible receives the mail here, with no check
                            // that EMAIL_RESPONSABLE is non-empty. An empty or invalid address
                            // fails in MailAddress and is handled by this iteration's catch.
                            preferencia.Obtener(Rep.SALA.EMAIL_RESPONSABLE);

                            string Idioma = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();

                            if (preferencia != null && preferencia.IDIOMA != null)
                            {
                                Idioma = preferencia.IDIOMA.CULTURA;
                            }

                            //Recursos
                            Resources.Resource.Culture = new CultureInfo(Idioma);

                            //Obtenemos los datos del Email
                            int currentSMTPServerPort = GetPortSmtp();
                            bool currentSMTPEnableSSL = GetEnableSsl();
                            string currentSMTPServerPassword = GetEmailPassword();
                            bool currentSMTPUseDefaultCredentials = GetUseDefaultCredentials();
                            string currentSMTPMailFrom = GetMailFrom();
                            string currentSMTPServer = GetSmtpServer();
                            int currentSMTPTimeOut = GetTimeout();

                            smtpMail mail = new smtpMail(currentSMTPMailFrom, currentSMTPServerPassword, currentSMTPServer, currentSMTPServerPort, currentSMTPEnableSSL,
                                                         currentSMTPUseDefaultCredentials, currentSMTPTimeOut);
                            mail.Sender = currentSMTPMailFrom;
                            // From uses this instance's requester, while the body below gets
                            // ReservaAntigua.EMAIL_SOLICITANTE, so the two can show different
                            // people when the instances differ.
                            mail.From = new MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);

                            // The room's EMAIL_RESPONSABLE is the only recipient, and the same
                            // address receives one message for each removed resource.
                            mail.To.Add(new MailAddress(Rep.SALA.EMAIL_RESPONSABLE));

                            // Culture was just set from the room responsible's preferences, so the
                            // date follows that person's long date pattern. For example, HORA_INI
                            // 14h0m and HORA_FIN 15h30m print as 14:00 - 15:30.
                            mail.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + Rep.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                                                                        Rep.SALA.DESC_SALA + " " +
                                                                                                        Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                                                                        Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                                                                        Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                            // The body names the removed resource.
                            mail.Body = ComponeMailResponsableTipoRecursoCancelacion(Rep, recursoBorrado.TIPO_RECURSO.DESC_TIPO_RECURSO, ReservaAntigua.EMAIL_SOLICITANTE);

                            mail.SendMail();
                        }
                        catch (Exception exMail)
                        {
                            // The culture is reset before formatting the failure text, so the
                            // record is written in the default language rather than the
                            // recipient's.
                            IdiomaRecursos();

                            // Rep.SALA.EMAIL_RESPONSABLE is formatted as it stands, so when the
                            // address is empty the record shows an empty recipient.
                            CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionRecursoReservaResponsable, recursoBorrado.TIPO_RECURSO.DESC_TIPO_RECURSO, Rep.SALA.EMAIL_RESPONSABLE));

                            new LogEntry(LogType.Error,
                                         ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                         MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                                         MethodInfo.GetCurrentMethod().Name,
                                         ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                                         exMail.Message);
                        }
                    }

                    // Second pass: responsibles of the resource types that remain on the
                    // repetition are notified as well. This runs whenever recursosBorrados is not
                    // null, even when it is empty.
                    if (Rep.RESERVA_REPETICION_TIPO_RECURSO.Count() > 0)
                    {
                        // Unlike the first pass, the removed list plays no part here. Every type
                        // still on Rep whose room entry has a responsible address is mailed, once
                        // for each matching room entry.
                        foreach (RESERVA_REPETICION_TIPO_RECURSO RepTipoRec in Rep.RESERVA_REPETICION_TIPO_RECURSO)
                        {
                            foreach (SALA_TIPO_RECURSO tipoRecurso in Rep.SALA.SALA_TIPO_RECURSO)
                            {
                                if (tipoRecurso.ID_TIPO_RECURSO == RepTipoRec.ID_TIPO_RECURSO && !String.IsNullOrEmpty(tipoRecurso.EMAIL_RESPONSABLE))
                                {
                                    try
                                    {
                                        PREFERENCIAS preferencia = new PREFERENCIAS();
                                        preferencia.Obtener(tipoRecurso.EMAIL_RESPONSABLE);

                                        string Idioma = System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();

                                        if (preferencia != null && preferencia.IDIOMA != null)
                                        {
                                            Idioma = preferencia.IDIOMA.CULTURA;
                                        }

                                        //Recursos
                                        Resources.Resource.Culture = new CultureInfo(Idioma);

                                        //Obtenemos los datos del Email
                                        int currentSMTPServerPort = GetPortSmtp();
                                        bool currentSMTPEnableSSL = GetEnableSsl();
                                        string currentSMTPServerPassword = GetEmailPassword();
                                        bool currentSMTPUseDefaultCredentials = GetUseDefaultCredentials();
                                        string currentSMTPMailFrom = GetMailFrom();
                                        string currentSMTPServer = GetSmtpServer();
                                        int currentSMTPTimeOut = GetTimeout();

                                        smtpMail mail = new smtpMail(currentSMTPMailFrom, currentSMTPServerPassword, currentSMTPServer, currentSMTPServerPort, currentSMTPEnableSSL,
                                                                     currentSMTPUseDefaultCredentials, currentSMTPTimeOut);
                                        mail.Sender = currentSMTPMailFrom;
                                        mail.From = new MailAddress(this.EMAIL_PETICIONARIO, this.NOMBRE_PETICIONARIO);

                                        mail.To.Add(new MailAddress(tipoRecurso.EMAIL_RESPONSABLE));

                                        // The building and room in this subject come from this
                                        // instance's SALA, while the date and times come from Rep.
                                        mail.Subject = Resources.Resource.Email_CancelacionRecursoEnSala + ": " + this.SALA.EDIFICIO.DESC_EDIFICIO + " " +
                                                                                                                  this.SALA.DESC_SALA + " " +
                                                        Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                        Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                        Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00");

                                        // The body names the remaining type, from RepTipoRec, not
                                        // a removed resource. It uses the same composer and
                                        // requester address as the first pass.
                                        mail.Body = ComponeMailResponsableTipoRecursoCancelacion(Rep, RepTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO, ReservaAntigua.EMAIL_SOLICITANTE);

                                        mail.SendMail();
                                    }
                                    catch (Exception exMail)
                                    {
                                        IdiomaRecursos();

                                        CapturaErroresCorreosReservas(String.Format(Resources.Resource.CancelacionRecursoReservaResponsable, RepTipoRec.TIPO_RECURSO.DESC_TIPO_RECURSO, tipoRecurso.EMAIL_RESPONSABLE));

                                        new LogEntry(LogType.Error,
                                                     ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                                                     MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                                                     MethodInfo.GetCurrentMethod().Name,
                                                     ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                                                     exMail.Message);
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after both passes. When recursosBorrados was null, this and the null test
                // are the only steps executed.
                IdiomaRecursos();
            }
            catch (Exception exMail)
            {
                IdiomaRecursos();

                CapturaErroresCorreosReservas(Resources.Resource.CancelacionRecursosReservaResponsables);

                new LogEntry(LogType.Error,
                             ConfigurationManager.AppSettings["AplicacionNombre"].ToString(),
                             MethodInfo.GetCurrentMethod().ReflectedType.FullName,
                             MethodInfo.GetCurrentMethod().Name,
                             ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL,
                             exMail.Message);
            }
        }

        /// <summary>
        /// Builds the HTML body in the current Resource.Culture: room, description, requester, the
        /// petitioner if that is a different person, the date and time range, and the cancelled
        /// resource. Database texts are HTML-encoded. Resource strings and the formatted date are
        /// inserted as they are.
        /// </summary>
        private string ComponeMailResponsableTipoRecursoCancelacion(RESERVA_REPETICION Rep, string DescRecurso, string emailSolicitante)
        {
            // The Append calls run in the same order as the rendered lines, so a new field goes in
            // as a new paragraph block at the matching place in the sequence.
            StringBuilder buf = new StringBuilder();

            buf.Append("<html xmlns=\"http://www.w3.org/1999/xhtml\" >\n");
            buf.Append("<head>\n");
            // The document title is a fixed string, not a resource, so it does not follow the
            // recipient's culture.
            buf.Append("    <title>Untitled Page</title>\n");
            buf.Append("</head>\n");
            buf.Append("<body style=\"background-color:white\">\n");
            buf.Append("    \n");
            // The outer table is centred at 75 percent width on a dark background. Its first row
            // is an empty cell, and the white second row holds all the content.
            buf.Append("    <table align=\"center\" border=\"0\" cellpadding=\"1\" cellspacing=\"1\" style=\"background-color:#00245D;width:75% \">\n");
            buf.Append("        <tr>\n");
            buf.Append("            <td align=\"center\">\n");
            buf.Append("            </td>\n");
            buf.Append("        </tr>\n");
            buf.Append("        <tr style=\"background-color:white\">\n");
            buf.Append("            <td style=\"height: 360px\">\n");
            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");
            
            // The heading adds UBICACION after the building and room, which the subject line
            // leaves out. Each database value is encoded on its own and joined with single spaces.
            buf.Append("                                " + Resources.Resource.Email_CancelacionRecursoEnSala + ": " + HttpUtility.HtmlEncode(Rep.SALA.EDIFICIO.DESC_EDIFICIO) + " " +
                                                                                                                     HttpUtility.HtmlEncode(Rep.SALA.DESC_SALA) + " " +
                                                                                                                     HttpUtility.HtmlEncode(Rep.SALA.UBICACION) + "   ");

            buf.Append("                            </font></font>\n");
            buf.Append("                </p>\n");
            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");

            // DESCRIPCION comes from this instance, not from Rep.
            buf.Append("                                " + Resources.Resource.Email_Descripcion + ": " + HttpUtility.HtmlEncode(DESCRIPCION)  + "   ");

            buf.Append("                            </font></font>\n");
            buf.Append("                </p>\n");
            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");

            // The requester shown is the emailSolicitante argument, which the callers pass from
            // ReservaAntigua, not this instance's EMAIL_SOLICITANTE used in the test below.
            buf.Append("                                " + Resources.Resource.Email_Solicitante + ": " + HttpUtility.HtmlEncode(emailSolicitante) + "   ");

            buf.Append("                            </font></font>\n");
            buf.Append("                </p>\n");

            // The petitioner line appears only when this instance's requester and petitioner
            // addresses differ, compared as exact, case-sensitive strings.
            if (this.EMAIL_SOLICITANTE != this.EMAIL_PETICIONARIO)
            {
                buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
                buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");

                // The petitioner shown also comes from this instance, the same field that From is
                // built from in the calling method.
                buf.Append("                                " + Resources.Resource.Email_Peticionario + ": " + HttpUtility.HtmlEncode(this.EMAIL_PETICIONARIO) + "   ");

                buf.Append("                            </font></font>\n");
                buf.Append("                </p>\n");
            }

            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");

            // Same date and time format as the callers' subjects, so both match for a given
            // Culture. For example, HORA_INI 8h and HORA_FIN 9h45m print as 08:00 - 09:45.
            buf.Append("                                " + Resources.Resource.Email_FechaHoraReserva + ": " + Rep.FECHA.ToString(Resources.Resource.Culture.DateTimeFormat.LongDatePattern) + " " +
                                                                                                                Rep.HORA_INI.Hours.ToString("00") + ":" + Rep.HORA_INI.Minutes.ToString("00") + " - " +
                                                                                                                Rep.HORA_FIN.Hours.ToString("00") + ":" + Rep.HORA_FIN.Minutes.ToString("00") + "   ");

            buf.Append("                            </font></font>\n");
            buf.Append("                </p>\n");
            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            buf.Append("                            <font color=\"#00245D\" style=\"font-weight: bolder;\"><font face=\"Tahoma\" size=\"3\">\n");

            // DescRecurso is the one content value that changes between messages of a single call;
            // the room, description, requester and time stay the same.
            buf.Append("                                " + Resources.Resource.Email_RecursoCancelado + ": " + HttpUtility.HtmlEncode(DescRecurso)  + "   ");

            buf.Append("                            </font></font>\n");
            buf.Append("                </p>\n");
            buf.Append("                    </blockquote>\n");
            buf.Append("                    <p align=\"justify\">\n");
            buf.Append("                        <strong></strong>&nbsp;\n");
            buf.Append("                    </p>\n");
            buf.Append("                </blockquote>\n");
            buf.Append("                <p align=\"justify\" style=\"text-align: left\">\n");
            // The footer text from MailMensajePie is wrapped in triple asterisks inside a small
            // bold span and is read in the current culture like the other labels.
            buf.Append("                    <span style=\"font-size: 8pt; color: #BFA13E; font-family: Arial\"><strong>***" + Resources.Resource.MailMensajePie + " \n");
            buf.Append("                        \n");
            buf.Append("                         ***</strong>\n");
            buf.Append("                    </span>\n");
            buf.Append("                </p>\n");
            buf.Append("            </td>\n");
            buf.Append("        </tr>\n");
            buf.Append("    </table>\n");
            buf.Append("</body>\n");
            buf.Append("</html>\n");

            // Returns the whole HTML document as one string, which the caller assigns to mail.Body
            // before sending.
            return buf.ToString();
        }

        
        #endregion email responsables tipos de recurso
    }
}
