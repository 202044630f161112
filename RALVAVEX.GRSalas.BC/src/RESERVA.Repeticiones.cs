/*
 * Manages the repetition rows of a reservation through LINQ to SQL. One method deletes a
 * repetition together with its resource-type and attendee rows inside a transaction, then sends
 * cancellation mails. Others look up single repetitions or resource-type rows, or list repetitions
 * with optional room, date and reservation filters. The rest compose and send notification mails
 * to a room manager. Each method opens its own data context from the "conex" connection string, so
 * entities loaded in one method are not tracked by another. The mail methods read SMTP settings
 * through getter helpers; on failure they call IdiomaRecursos, record the error and log it rather
 * than rethrow.
 */
using Avalora.Email;
using Avalora.ExceptionManagement;
using Avalora.LOG;
using RALVAVEX.DTO;
using RALVAVEX.GRSalas.BC.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Transactions;

namespace RALVAVEX.GRSalas.BC
{

    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {

        /// <summary>
        /// Deletes the repetition named by the two ids of objRepeticion. It queues the child rows
        /// for deletion, decrements the parent reservation's REPETICIONES counter and submits all
        /// of it together, but only if the repetition row exists. Mails are sent after the commit,
        /// from a snapshot mapped before the delete.
        /// </summary>
        public void BorrarRepeticion(RESERVA_REPETICION objRepeticion)
        {
            // The scope is created before the data context, so the context's connection enlists in
            // it. If Complete is not reached, the finally block disposes the scope uncompleted and
            // the work is rolled back.
            TransactionScope oTran = new TransactionScope();
            DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            // Stays null when the parent reservation is not found, which skips every mail below.
            DatoReserva datosMail = null;
            try {               

                var tipoRecursos = from reg in dataContext.RESERVA_REPETICION_TIPO_RECURSO
                                   where reg.ID_RESERVA == objRepeticion.ID_RESERVA && reg.ID_REPETICION == objRepeticion.ID_REPETICION
                                   select reg;

                // Count() runs its own COUNT query, and with zero rows nothing is queued.
                // DeleteAllOnSubmit only queues; no row is removed until SubmitChanges.
                if (tipoRecursos.Count() > 0)
                {
                    dataContext.RESERVA_REPETICION_TIPO_RECURSO.DeleteAllOnSubmit(tipoRecursos);
                }

                // Attendee rows are keyed by the same reservation and repetition pair as the
                // resource-type rows above.
                var asistentes = from reg in dataContext.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE
                                     where reg.ID_RESERVA == objRepeticion.ID_RESERVA && reg.ID_REPETICION == objRepeticion.ID_REPETICION
                                     select reg;

                if (asistentes.Count() > 0)
                {
                    dataContext.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(asistentes);
                }

                var registros = from r in dataContext.RESERVA
                                                         where r.ID_RESERVA == objRepeticion.ID_RESERVA
                                                         select r ;

                // The reservation is mapped to a DatoReserva before anything changes, so the mail
                // data still contains the repetition about to be deleted.
                RESERVA reserva=registros.FirstOrDefault();
                if (reserva != null) {
                    datosMail = new MapeadorReserva().Mapear(reserva);
                    // This counter change is tracked by the same context and written by the
                    // SubmitChanges below together with the deletes. When no repetition row is
                    // found, it is never submitted.
                    reserva.REPETICIONES = reserva.REPETICIONES - 1;
                }

                // Filtering on both key parts limits the match to the one repetition named by
                // objRepeticion.
                var repeticiones = from reg in dataContext.RESERVA_REPETICION
                                             where reg.ID_RESERVA == objRepeticion.ID_RESERVA
                                             && reg.ID_REPETICION==objRepeticion.ID_REPETICION
                                             select reg;

                var repeticion = repeticiones.FirstOrDefault();
                // When the repetition row does not exist, nothing is submitted, no mail is sent
                // and the method returns without error.
                if (repeticion != null)
                {
                    StringWriter sw = new StringWriter();
                    // The generated DELETE and UPDATE statements are captured in sw, and the
                    // LogEntry below records them after the mails.
                    dataContext.Log = sw;
                    dataContext.RESERVA_REPETICION.DeleteOnSubmit(repeticion);
                    // Runs every queued delete and the counter update in one batch. A SQL error
                    // raised here surfaces as the SqlException handled below, and nothing is
                    // committed.
                    dataContext.SubmitChanges();
                    // Complete followed by Dispose commits. Setting oTran to null keeps the
                    // finally block from disposing it again, and the mails below then run outside
                    // the transaction.
                    oTran.Complete();
                    oTran.Dispose();
                    oTran = null;
                   
                    bool responsablesalacorreo = false;
                    // Mail data is used only when the snapshot holds repetitions; the lookup below
                    // expects the deleted repetition to be among them.
                    if (datosMail != null && datosMail.RESERVA_REPETICION.Count>0) {
                        // The room manager gets a separate cancellation only when they have an
                        // address that differs from the requester's, so a requester who is also
                        // the manager is not mailed twice here.
                        responsablesalacorreo = datosMail.EMAIL_SOLICITANTE != datosMail.SALA.EMAIL_RESPONSABLE && !String.IsNullOrEmpty(datosMail.SALA.EMAIL_RESPONSABLE);                       
                        // The deleted repetition is taken from the snapshot, because its state and
                        // date decide which mails follow.
                        DatoReservaRepeticion repeticionBorrada = datosMail.RESERVA_REPETICION.Find(r => r.ID_REPETICION == objRepeticion.ID_REPETICION);
                        // Enviar aviso por mail si la repeicion está aceptada o pendiente
                        if (repeticionBorrada.ESTADO.ToString().ToLower() == "a" || repeticionBorrada.ESTADO.ToString().ToLower() == "p")
                        {
                            EnviaMailSolicitanteCanceladaConDato(datosMail,objRepeticion.ID_REPETICION,false,false);
                            if (responsablesalacorreo)
                            {
                                EnviaMailResponsableSalaCancelacionConDato(datosMail, objRepeticion.ID_REPETICION);
                            }
                        }
                        // A meeting cancel is sent only when the reservation has a convocation id
                        // and the repetition was accepted and dated today or later. Pending or
                        // past repetitions get no calendar cancel.
                        if (datosMail.RESERVA_CONVOCATORIA != null && datosMail.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != string.Empty) {
                            if (repeticionBorrada.ESTADO.ToString().ToLower() == "a" && 
                                 repeticionBorrada.FECHA >= DateTime.Today )
                            {
                                EnviaMailConvocatoriaReunion_RepeticionConDato(datosMail, objRepeticion.ID_REPETICION, smtpReunion.MethodType.CANCEL);
                            }
                        }                        
                        // Resource-type managers are notified under the same accepted and not-past
                        // rule.
                        if (datosMail.RESERVA_REPETICION!=null && datosMail.RESERVA_REPETICION.Count>0) {
                            if (repeticionBorrada.ESTADO.ToString().ToLower() == "a" &&
                                 repeticionBorrada.FECHA >= DateTime.Today)
                            {
                                EnviaMailResponsableTipoRecursoCancelacionConDatoTodos(datosMail, objRepeticion.ID_REPETICION);
                            }
                        }
                    }
                    // Records the captured SQL together with the session user's email, which
                    // requires an HTTP context with a USUARIO stored in session.
                    new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, sw.ToString());
                }

            } catch (SqlException ex) {
                // 547 is SQL Server's constraint-conflict number; it is turned into a
                // BusinessException carrying the resource text for a failed delete.
                if (ex.Number == 547)//FK
                {
                    throw new BusinessException(Resource.Err_547_Borrar);
                }
                // 2627 is SQL Server's unique or primary key violation number.
                if (ex.Number == 2627) //primaryKey
                {
                    throw new BusinessException(Resource.Err_2627);
                }
                // Any other SQL error is wrapped with the method name and its message, keeping the
                // SqlException as the inner exception.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + ex.Message, ex);
            } catch (BusinessException ex)
            {
                // BusinessExceptions from the try body pass through unchanged instead of being
                // wrapped by the general handler below.
                throw ex;
            }catch (Exception ex) {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            } finally
            {
                // oTran is still non-null only when the commit was not reached, so disposing it
                // here abandons the transaction.
                if (oTran != null)
                {
                    oTran.Dispose();
                }
            }                       
        }

        /// <summary>
        /// Static lookup by both key parts; FirstOrDefault returns null when no row matches.
        /// </summary>
        public static RESERVA_REPETICION ObtenerRepeticion(int idReserva, int idRepeticion)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var repeticiones = from registros in dataContext.RESERVA_REPETICION
                                   where registros.ID_RESERVA == idReserva
                                   
                                   && registros.ID_REPETICION==idRepeticion
                                   select registros;
                return repeticiones.FirstOrDefault();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Takes the reservation id from this instance's _ID_RESERVA field, so only repetitions of
        /// the reservation this object represents can be found.
        /// </summary>
        public RESERVA_REPETICION ObtenerRepeticion(int idrepeticion)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var repeticiones = from registros in dataContext.RESERVA_REPETICION
                                   where registros.ID_RESERVA == _ID_RESERVA

                                   && registros.ID_REPETICION == idrepeticion
                                   select registros;
                return repeticiones.FirstOrDefault();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Loads every repetition, ordered by repetition id. ToList materialises the rows before
        /// returning, so the list stays usable after the method ends.
        /// </summary>
        public static List<RESERVA_REPETICION> ListaReservaRepeticion()
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                return (from registros in dataContext.RESERVA_REPETICION select registros).OrderBy(registros => registros.ID_REPETICION).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Returns a deferred query of anonymous rows with Codigo (the room id), IdRepeticion and
        /// Fecha. It runs only when the caller enumerates it, against the context created here.
        /// </summary>
        public static System.Linq.IQueryable ListarReservaRepeticion()
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var registros = dataContext.RESERVA_REPETICION.OrderBy(reg => reg.ID_REPETICION);
                return from repeticion in registros
                       select new { Codigo = repeticion.ID_SALA, IdRepeticion = repeticion.ID_REPETICION, Fecha = repeticion.FECHA };

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static System.Linq.IQueryable ListarReservaRepeticion(int filtroIdSala, DateTime filtroFecha)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // A room id of zero or less turns off the room filter, and a default date turns
                // off the date filter. default(DateTime) equals DateTime.MinValue, so both date
                // checks test the same value. For example, (0, MinValue) returns all repetitions
                // and (5, MinValue) only those of room 5. Otherwise the date must equal FECHA
                // exactly.
                var registros = dataContext.RESERVA_REPETICION.Where(reg => ((filtroIdSala <= 0 || reg.ID_SALA == filtroIdSala) && (filtroFecha == default(System.DateTime) || filtroFecha == DateTime.MinValue || filtroFecha == reg.FECHA))).OrderBy(reg => reg.ID_REPETICION);
                return from repeticion in registros
                       select new { Codigo = repeticion.ID_SALA, IdRepeticion = repeticion.ID_REPETICION, Fecha = repeticion.FECHA };

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Uses the same filters as the IQueryable overload, but returns full entities materialised
        /// in memory.
        /// </summary>
        public static List<RESERVA_REPETICION> ListaReservaRepeticion(int filtroIdSala, DateTime filtroFecha)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                return (from registros in dataContext.RESERVA_REPETICION
                           where ((filtroIdSala <= 0 || registros.ID_SALA == filtroIdSala)
                           && (filtroFecha == default(System.DateTime) || filtroFecha == DateTime.MinValue || filtroFecha == registros.FECHA))
                           select registros).OrderBy(registros => registros.ID_REPETICION).ToList();
               

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// A reservation id of zero or less returns every repetition. Results are sorted by
        /// reservation id, then by repetition id.
        /// </summary>
        public static List<RESERVA_REPETICION> ListaReservaRepeticion(int filtroIdReserva)
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                return (from registros in db.RESERVA_REPETICION
                        where (filtroIdReserva <= 0 || registros.ID_RESERVA == filtroIdReserva)
                        select registros).OrderBy(registros => registros.ID_RESERVA).ThenBy(registros=>registros.ID_REPETICION).ToList();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
        /// <summary>
        /// Sorts by a string at run time through System.Linq.Dynamic.Core. ordenadoPor must name
        /// members of the anonymous row, Codigo, IdRepeticion or Fecha, optionally with a direction
        /// such as "Fecha desc". No ordering is applied before that.
        /// </summary>
        public static System.Linq.IQueryable ListarReservaRepeticion(int filtroIdSala, DateTime filtroFecha, string ordenadoPor)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var registros = dataContext.RESERVA_REPETICION.Where(reg => ((filtroIdSala <= 0 || reg.ID_SALA == filtroIdSala) && (filtroFecha == default(System.DateTime) || filtroFecha == DateTime.MinValue || filtroFecha == reg.FECHA)));
                var repeticiones = from repeticion in registros
                                   select new { Codigo = repeticion.ID_SALA, IdRepeticion = repeticion.ID_REPETICION, Fecha = repeticion.FECHA };

                return repeticiones.OrderBy(ordenadoPor, new object[] { "Codigo,Descripcion" });

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Scoped to this instance's _ID_RESERVA, like the instance ObtenerRepeticion. Matches one
        /// resource type of one repetition, or returns null.
        /// </summary>
        public RESERVA_REPETICION_TIPO_RECURSO ObtenerRepeticionTipoRecurso(int idRepeticion, int idTipoRecurso)
        {
            try
            {
                DataLinqDataContext dataContext = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var tiporecursorepeticiones = from registros in dataContext.RESERVA_REPETICION_TIPO_RECURSO
                                              where registros.ID_RESERVA == _ID_RESERVA
                                              
                                              && registros.ID_REPETICION == idRepeticion
                                              && registros.ID_TIPO_RECURSO == idTipoRecurso
                                              select registros;
                return tiporecursorepeticiones.FirstOrDefault();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Sends a reservation notice built from a Graph service DTO, whose date and times are
        /// strings instead of RESERVA_REPETICION fields. The mail goes to EMAIL_SOLICITANTE and
        /// shows EMAIL_PETICIONARIO as From, with the configured account as Sender.
        /// </summary>
        public void EnviaMailResponsableSala365(RALVAVEX.GraphService.dto.ReservasDTO RESERVA365, string DESC_SALA, string CUENTA_OFFICE)
        {


            try
            {
                int SMTP_PORT = GetPortSmtp();
                bool SMTP_SSL = GetEnableSsl();
                string SMTP_PASSWORD = GetEmailPassword();
                bool SMTP_AUTENTICACION = GetUseDefaultCredentials();
                string SMTP_FROM = GetMailFrom();
                string SMTP_SERVER = GetSmtpServer();
                int timeout = GetTimeout();
                string buzonResponsableSala = GetBuzonResponsableSala();


                // All the SMTP settings read above are handed to the smtpMail constructor.
                smtpMail s = new smtpMail(SMTP_FROM, SMTP_PASSWORD, SMTP_SERVER, SMTP_PORT, SMTP_SSL, SMTP_AUTENTICACION, timeout);

                s.Sender = SMTP_FROM;

                s.From = new System.Net.Mail.MailAddress(EMAIL_PETICIONARIO, NOMBRE_PETICIONARIO);

                s.To.Add(new System.Net.Mail.MailAddress(EMAIL_SOLICITANTE));

                // Configuración de cultura en el mail
                System.Globalization.CultureInfo ci_Esp = System.Globalization.CultureInfo.CreateSpecificCulture("es-ES");

                

                

                // Min_Ini must parse as a date under the current culture, and Hora_Ini and
                // Hora_Fin must have at least five characters; their first five give a time such
                // as "09:30". Otherwise the exception is caught below and logged instead of the
                // mail being sent.
                string Fecha_hora_Reserva = System.DateTime.Parse(RESERVA365.Min_Ini).ToString(ci_Esp.DateTimeFormat.LongDatePattern) + " " + RESERVA365.Hora_Ini.Substring(0,5) + " - " + RESERVA365.Hora_Fin.Substring(0, 5);

                s.Subject = "Reserva de sala: " + DESC_SALA + ". " + Fecha_hora_Reserva;
                s.Body = ComponeMailResponsableSala365(RESERVA365, EMAIL_SOLICITANTE, DESC_SALA, CUENTA_OFFICE);

                s.SendMail();
            }
            catch (Exception ex)
            {
                // Called before reading Resource, so the recorded error text is in the language
                // IdiomaRecursos sets.
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resource.NuevaReservaResponsableSala);
                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }

           
        }

        /// <summary>
        /// Sends the request for one repetition to the room manager in that manager's preferred
        /// language. Nothing is sent when the room has no manager address.
        /// </summary>
        public void EnviaMailResponsableSala(RESERVA_REPETICION Rep)
        {
            
            try
            {
                if (SALA.EMAIL_RESPONSABLE != null && SALA.EMAIL_RESPONSABLE != string.Empty)
                {
                    PREFERENCIAS preferencias = new PREFERENCIAS();
                    preferencias.Obtener(SALA.EMAIL_RESPONSABLE);
                    // The application's default language applies when the manager has no stored
                    // preference.
                    string cultura = ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
                    if (preferencias != null && preferencias.IDIOMA != null)
                    {
                        cultura = preferencias.IDIOMA.CULTURA;
                    }

                    // The texts of this request are in the manager's language until the mail is
                    // sent; then the session's language is put back.
                    Resources.Resource.Culture = new System.Globalization.CultureInfo(cultura);

                    int SMTP_PORT = GetPortSmtp();
                    bool SMTP_SSL = GetEnableSsl();
                    string SMTP_PASSWORD = GetEmailPassword();
                    bool SMTP_AUTENTICACION = GetUseDefaultCredentials();
                    string SMTP_FROM = GetMailFrom();
                    string SMTP_SERVER = GetSmtpServer();
                    int timeout = GetTimeout();                                        
                    string buzonResponsableSala = GetBuzonResponsableSala();

                    smtpMail s = new smtpMail(SMTP_FROM, SMTP_PASSWORD, SMTP_SERVER, SMTP_PORT, SMTP_SSL, SMTP_AUTENTICACION, timeout);

                    s.Sender = SMTP_FROM;

                    // The mail appears to come from the peticionario, while the configured SMTP
                    // account is the Sender.
                    s.From = new System.Net.Mail.MailAddress(EMAIL_PETICIONARIO, NOMBRE_PETICIONARIO);

                    s.To.Add(new System.Net.Mail.MailAddress(SALA.EMAIL_RESPONSABLE));

                    // si el solicitante es distinto al peticionario añadimos como destinatario normal
                    if (EMAIL_PETICIONARIO != EMAIL_SOLICITANTE)
                    {
                        s.To.Add(new System.Net.Mail.MailAddress(EMAIL_SOLICITANTE));
                    }

                   
                    // Hay un buzón genérico para que llegue correo cuando en la sala no hay email
                    if (!string.IsNullOrEmpty(buzonResponsableSala))
                    {
                        s.Bcc.Add(new System.Net.Mail.MailAddress(buzonResponsableSala));
                    }

                    // Hours and minutes are zero-padded from the TimeSpan fields, so HORA_INI 9h5m
                    // and HORA_FIN 10h0m give "09:05 - 10:00". The date uses the long pattern of
                    // Resource.Culture, which is the manager's language set above.
                    s.Subject = Resource.Email_SolicitudReserva + ": " + SALA.EDIFICIO.DESC_EDIFICIO + " " + SALA.DESC_SALA + " " 
                        + Rep.FECHA.ToString(Resource.Culture.DateTimeFormat.LongDatePattern) + " " + Rep.HORA_INI.Hours.ToString("00") + ":" 
                        + Rep.HORA_INI.Minutes.ToString("00") + " - " + Rep.HORA_FIN.Hours.ToString("00") + ":" 
                        + Rep.HORA_FIN.Minutes.ToString("00");
                    s.Body = ComponeMailResponsableSala(Rep, EMAIL_SOLICITANTE);
                    s.SendMail();
                }
                // Runs on both the sent and not-sent paths, and the catch calls it too, so the
                // language switch does not carry into the rest of the request.
                IdiomaRecursos();
            }
            catch (Exception ex)
            {
                IdiomaRecursos();
                CapturaErroresCorreosReservas(Resource.NuevaReservaResponsableSala);
                new LogEntry(LogType.Error, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)System.Web.HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, ex.Message);
            }
        }

        /// <summary>
        /// Builds the HTML body for the Graph-based notice. Each inserted value is HTML-encoded
        /// first, so markup inside descriptions or names shows as plain text.
        /// </summary>
        private string ComponeMailResponsableSala365(RALVAVEX.GraphService.dto.ReservasDTO RESERVA365, string emailSolicitante, string DESC_SALA, string CUENTA_OFFICE)
        {
            // style0 opens and style1 closes one styled paragraph, and every body line is wrapped
            // between them.
            string style0 = "<p align='justify' style='text-align: left'><font color='#00245D' style='font-weight: bolder;'><font face='Tahoma' size='3'>";
            string style1 = ".</font></font></p>";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<div style='border: 1px solid  #00245D;border-top:20px solid #00245D'>");
            sb.Append(style0 + "Reserva de sala: " + System.Net.WebUtility.HtmlEncode(DESC_SALA)  + style1);
            sb.Append(style0 + "Descripción de la reserva: " + System.Net.WebUtility.HtmlEncode(RESERVA365.Descripcion) + style1);
            sb.Append(style0 + "Solicitante: " + System.Net.WebUtility.HtmlEncode(emailSolicitante) + style1);
            sb.Append(style0 + "Usuario Pc Sala: " + System.Net.WebUtility.HtmlEncode(RESERVA365.LoginCuenta) + style1);
            sb.Append(style0 + "Password Pc Sala: " + System.Net.WebUtility.HtmlEncode(RESERVA365.PassCuenta2) + style1);

            // Configuración de cultura en el mail
            System.Globalization.CultureInfo ci_Esp = System.Globalization.CultureInfo.CreateSpecificCulture("es-ES");
            

            // Uses the same date and time formatting as EnviaMailResponsableSala365, with the same
            // parsing and length requirements.
            string Fecha_hora_Reserva = System.DateTime.Parse(RESERVA365.Min_Ini).ToString(ci_Esp.DateTimeFormat.LongDatePattern) + " " + RESERVA365.Hora_Ini.Substring(0, 5) + " - " + RESERVA365.Hora_Fin.Substring(0, 5);
            
            sb.Append(style0 + "Fecha/Hora de Reserva: " + System.Net.WebUtility.HtmlEncode(Fecha_hora_Reserva) + style1);
            
            sb.Append("</div>");

            sb.Append("<div>&nbsp;</div>");
            // This fixed footer is not taken from Resource, so it stays in Spanish whatever the
            // recipient's language.
            sb.Append("<div style='color:red'><font face='Tahoma' size='3'><b>*** ESTE MENSAJE HA SIDO ENVIADO POR UN PROCESO DEL SISTEMA. POR FAVOR NO CONTESTE A ESTE MENSAJE</b></font></div>");
            return sb.ToString();
        }
    }

}
