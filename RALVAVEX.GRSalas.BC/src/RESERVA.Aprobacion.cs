using System;
using System.Collections.Generic;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using System.Configuration;
using System.Data.Linq;
using Avalora.ExceptionManagement;

using Avalora.Criptography;
using Avalora.Email;

using System.Linq.Expressions;
using System.Reflection;
using System.Web;
using Avalora.LOG;
using System.Transactions;
using System.Data.Linq.Mapping;
using System.IO;
using System.Data.SqlClient;
using System.Linq.Dynamic.Core;

namespace RALVAVEX.GRSalas.BC
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;


	public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
	{
        /// <summary>
        /// Acepta reservas desde correo electronico.Guarda el log,update estado,envia Mail
        /// </summary>
        /// <param name="rep"></param>
        /// <exception cref="BusinessException">Excepción es capturada y lanzada a la capa de frontal.</exception>
        /// <exception cref="Exception">Excepción es capturada y lanzada a la capa de frontal.</exception>
        public void AceptaReservaExternamente(RESERVA_REPETICION rep)
        {
            USUARIO usuarioTemp = null;//si el usuario es interno e hipotetica reserva de un externo en sesión, pongo sesion de usuario de back en session como temporal mientras sacamos datos del que reserva
            // The scope is created outside the try so the finally block can always reach it and
            // dispose it.
            TransactionScope scope = new TransactionScope();
            try
            {
                DataLinqDataContext db =
                    new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Miramos si la reserva no ha sido borrada.
                IQueryable<RESERVA_REPETICION> qrr = from registros in db.RESERVA_REPETICION
                                                     where registros.ID_RESERVA == this.ID_RESERVA &
                                                     registros.ID_REPETICION == rep.ID_REPETICION &
                                                     registros.FECHA >= DateTime.Today &
                                                     registros.ESTADO == 'P'
                                                     select registros;


                // Only a pending ('P') date of today or later for this booking and repetition
                // qualifies. If none matches, nothing is changed, logged or mailed.
                if (qrr.Count() > 0)
                {
                    // The state goes from pending 'P' to accepted 'A' on the tracked row. The
                    // query is evaluated again for the requester's e-mail on the next line.
                    qrr.First().ESTADO = 'A';
                    string peticionario = qrr.First().RESERVA.EMAIL_PETICIONARIO;
                    // With no user in the session (the approver followed the link in the mail), the
                    // one who accepts is the room manager, whom that link names.
                    USUARIO aprobador = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"] ?? new USUARIO { EMAIL = qrr.First().SALA.EMAIL_RESPONSABLE };

                    StringWriter log = new StringWriter();
                    // The log is attached only now, so it captures just the UPDATE sent by
                    // SubmitChanges. That SQL text becomes the detail of the audit entry.
                    db.Log = log;

                    db.SubmitChanges();

                    // The caller's copy is updated too, so the in-memory object matches the saved
                    // state without being reloaded.
                    rep.ESTADO = 'A';

                    // Completing and disposing the scope here commits the state change before any
                    // mail goes out. Setting it to null stops the finally block from disposing it
                    // a second time.
                    scope.Complete();
                    scope.Dispose();
                    scope = null;

                    //GUARDO EN EL LOG
                    LogEntry logEntry = new LogEntry(LogType.Access, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, "Aceptar Reserva Externa", aprobador.EMAIL, db.Log.ToString());

                    // The session user is saved before it is swapped for the requester, so the
                    // finally block can put it back.
                    if (HttpContext.Current.Session["USUARIO_SESION"] != null)
                    {
                        usuarioTemp = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
                    }
                    USUARIO u = aprobador;
                    // The operations log identifies the user as "Name Surname1 Surname2 (email)",
                    // for example "Ana Ruiz Gil (ana@x)".
                    string usuario = u.NOMBRE + " " + u.APELLIDO1 + " " + u.APELLIDO2 + " (" + u.EMAIL + ")";
                    //lanzando la insercion en el log de operaciones
                    LogOperacionesSalas log_operaciones = new LogOperacionesSalas();
                    // true marks the entry as an acceptance. The cancel methods pass false.
                    log_operaciones.GuardarDatosLOG(rep.ID_RESERVA, rep.ID_REPETICION, true, rep.FECHA, usuario);

                    // The requester is looked up by e-mail. ID_USUARIO 0 means no matching user,
                    // and then the approver stays in place.
                    USUARIO uTemp = new USUARIO(peticionario); // cargo datos de usuario que ha reservado de forma externa
                    if (uTemp == null || uTemp.ID_USUARIO == 0)
                    { // si no hay, no modifico el usuario de sesion
                        uTemp = aprobador;
                    }
                    // The requester is put in the session so the mail methods below read the
                    // requester's data. The previous session user is kept in usuarioTemp and
                    // restored in the finally block.
                    HttpContext.Current.Session.Add("USUARIO_SESION", uTemp);

                    // Mails are sent after the commit. If sending fails, the exception is wrapped
                    // and rethrown, but the date stays accepted in the database.
                    this.EnviaMailSolicitanteAprobada(rep);

                    //si hay convocados se envia el email de comunicacion de reunion
                    if (rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count() > 0)
                        EnviaMailConvocatoriaReunion_Repeticion(rep, smtpReunion.MethodType.REQUEST);

                    // The resource managers are notified only when the date has resource types
                    // attached.
                    if (rep.RESERVA_REPETICION_TIPO_RECURSO.Count > 0)
                    {
                        EnviaMailResponsableTipoRecurso(rep);
                    }

                    //restauro usuario en sesion
                    HttpContext.Current.Session.Remove("USUARIO_SESION");

                }
            }
            #region bloqueCatch
            catch (SqlException sqlExc)
            {
                // SQL Server error numbers are turned into business messages: 547 is a constraint
                // conflict, and 2627 and 2601 are duplicate key errors. Any other SqlException is
                // wrapped with the method name.
                if (sqlExc.Number == 547)
                {
                    throw new BusinessException(Resources.Resource.Err_547_Grabar);
                }
                else if (sqlExc.Number == 2627)
                {
                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                else if (sqlExc.Number == 2601)
                {
                    throw new BusinessException(Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlExc.Message, sqlExc);
                }
            }

            catch (BusinessException busExc)
            {
                // BusinessException is rethrown here so the generic catch below does not wrap it
                // into a plain Exception.
                throw busExc;
            }
            catch (Exception exc)
            {
                // The original exception is kept as InnerException.
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", exc);
            }
            finally
            {
                // reajustar valor de usuario de sesion si se ha cambiado externamente
                if (usuarioTemp != null)
                {
                    // This runs on success and on failure, so the session always gets its previous
                    // user back, even if a mail send throws.
                    HttpContext.Current.Session.Add("USUARIO_SESION", usuarioTemp);
                }
                // The scope is still non-null only when the commit path was not reached. Disposing
                // it without Complete rolls back the pending state change.
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
            #endregion
        }



		/// <summary>
		/// Acepta reservas desde aplicación web.Guarda el log,update estado,envia Mail
		/// </summary>
		/// <param name="rep"></param>
		/// <exception cref="BusinessException">Excepción es capturada y lanzada a la capa de frontal.</exception>
		/// <exception cref="Exception">Excepción es capturada y lanzada a la capa de frontal.</exception>
		public void AceptaReserva(RESERVA_REPETICION rep)
        {
            // Same pattern as the external acceptance, but the session user is never swapped here.
            TransactionScope scope = new TransactionScope();
            try
            {
                DataLinqDataContext db =
                    new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Miramos si la reserva no ha sido borrada.
                IQueryable<RESERVA_REPETICION> qrr = from registros in db.RESERVA_REPETICION
                                                     where registros.ID_RESERVA == this.ID_RESERVA &
                                                     registros.ID_REPETICION == rep.ID_REPETICION &
                                                     registros.FECHA >= DateTime.Today &
                                                     registros.ESTADO == 'P'
                                                     select registros;
				// If no pending future date matches, the state is not changed and no mails are
				// sent.
				if (qrr.Count() > 0)
				{
					qrr.First().ESTADO = 'A';
					StringWriter log = new StringWriter();
					db.Log = log;

					db.SubmitChanges();

					rep.ESTADO = 'A';

					// The scope is committed and released before the notifications, so a mail
					// failure does not undo the acceptance.
					scope.Complete();
					scope.Dispose();
					scope = null;

					//GUARDO EN EL LOG
					LogEntry logEntry = new LogEntry(LogType.Access, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());

					// The mails go out under the signed-in web user's session, with no user swap.
					this.EnviaMailSolicitanteAprobada(rep);


					//si hay convocados se envia el email de comunicacion de reunion
					if (rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count() > 0)
						EnviaMailConvocatoriaReunion_Repeticion(rep, smtpReunion.MethodType.REQUEST);


					if (rep.RESERVA_REPETICION_TIPO_RECURSO.Count > 0)
					{
						EnviaMailResponsableTipoRecurso(rep);
					}
					//lanzando la insercion en el log de operaciones
					USUARIO u = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
					string usuario = u.NOMBRE + " " + u.APELLIDO1 + " " + u.APELLIDO2 + " (" + u.EMAIL + ")";
					LogOperacionesSalas log_operaciones = new LogOperacionesSalas();
					log_operaciones.GuardarDatosLOG(rep.ID_RESERVA, rep.ID_REPETICION, true, rep.FECHA, usuario);
				}
            }

            #region bloqueCatch
            catch (SqlException sqlExc)
            {
                if (sqlExc.Number == 547)
                {
                    throw new BusinessException(Resources.Resource.Err_547_Grabar);
                }
                else if (sqlExc.Number == 2627)
                {
                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                else if (sqlExc.Number == 2601)
                {
                    throw new BusinessException(Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlExc.Message, sqlExc);
                }
            }

            catch (BusinessException busExc)
            {
				throw busExc;
            }
            catch (Exception exc)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", exc);
            }
            finally
            {
                // The scope is non-null only when the commit was not reached, and disposing it
                // rolls back.
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
            #endregion
        }


		/// <summary>
		/// Cancela reservas desde correo electrónico.Guarda el log,update estado,envia Mail
		/// </summary>
		/// <param name="rep"></param>
		/// <exception cref="BusinessException">Excepción es capturada y lanzada a la capa de frontal.</exception>
		/// <exception cref="Exception">Excepción es capturada y lanzada a la capa de frontal.</exception>
		public void CancelaReservaExternamente(RESERVA_REPETICION rep)

        {
            // The scope is created before the try so the finally block can dispose it.
            TransactionScope scope = new TransactionScope();
            USUARIO usuarioTemp = null;
            try
            {
                DataLinqDataContext db =
                    new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Miramos si la reserva no ha sido borrada.
                List<RESERVA_REPETICION> registros = (from registros2 in db.RESERVA_REPETICION
                                                      where registros2.ID_RESERVA == this._ID_RESERVA &
                                                      registros2.ID_REPETICION == rep.ID_REPETICION &
                                                      registros2.FECHA >= DateTime.Today &
                                                      registros2.ESTADO == 'P'
                                                      select registros2).ToList();
                // If no pending date of today or later matches, nothing is cancelled and no mails
                // are sent.
                if (registros.Count() > 0)
                {
                    // Every matching row is set to cancelled 'C', not only the first one.
                    for (int i = 0; i < registros.Count(); i++)
                    {
                        registros[i].ESTADO = 'C';
                    }
                    // The room manager's e-mail is read before the commit, while the data context
                    // is still in use.
                    string email_responsable = registros.First().SALA.EMAIL_RESPONSABLE;
                    // With no user in the session (the manager followed the link in the mail), the
                    // one who denies is the room manager, whom that link names.
                    USUARIO aprobador = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"] ?? new USUARIO { EMAIL = email_responsable };
                    registros.First().Equals(rep);

                    StringWriter log = new StringWriter();
                    db.Log = log;

                    db.SubmitChanges();

                    // The commit comes before the mails, so the cancellation is kept even if
                    // notifying fails.
                    scope.Complete();
                    scope.Dispose();
                    scope = null;

                    //GUARDO EN EL LOG
                    LogEntry logEntry = new LogEntry(LogType.Access, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, "Denegar Reserva Externa", aprobador.EMAIL, db.Log.ToString());

                    // The current session user is saved so the finally block can restore it.
                    if (HttpContext.Current.Session["USUARIO_SESION"] != null)
                    {
                        usuarioTemp = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
                    }

                    // The room manager is put in the session while the cancellation mails are
                    // built. ID_USUARIO 0 means no match, and then the approver is kept.
                    USUARIO uTemp = new USUARIO(email_responsable); // cargo datos del responsable de la sala
                    if (uTemp == null || uTemp.ID_USUARIO == 0)
                    { // si no hay, no modifico el usuario de sesion
                        uTemp = aprobador;
                    }
                    HttpContext.Current.Session.Add("USUARIO_SESION", uTemp);

                    this.EnviaMailResponsableSalaCancelacion(rep.RESERVA, rep);
                    // true is passed to EnviaMailSolicitanteCancelada as its third argument.
                    EnviaMailSolicitanteCancelada(this, rep, true);

                    //lanzando la insercion en el log de operaciones
                    USUARIO u = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
                    string usuario = u.NOMBRE + " " + u.APELLIDO1 + " " + u.APELLIDO2 + " (" + u.EMAIL + ")";
                    LogOperacionesSalas log_operaciones = new LogOperacionesSalas();
                    // false marks the operations log entry as a cancellation.
                    log_operaciones.GuardarDatosLOG(rep.ID_RESERVA, rep.ID_REPETICION, false, rep.FECHA, usuario);

                    // restauro el usuario de sesion
                    HttpContext.Current.Session.Remove("USUARIO_SESION");

                }
            }


            #region bloqueCatch
            catch (SqlException sqlExc)
            {
                if (sqlExc.Number == 547)
                {
                    throw new BusinessException(Resources.Resource.Err_547_Grabar);
                }
                else if (sqlExc.Number == 2627)
                {
                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                else if (sqlExc.Number == 2601)
                {
                    throw new BusinessException(Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlExc.Message, sqlExc);
                }
            }

            catch (BusinessException busExc)
            {
                throw busExc;
            }
            catch (Exception exc)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", exc);
            }
            finally
            {
                // reajustar valor de usuario de sesion si se ha cambiado externamente
                if (usuarioTemp != null)
                {
                    // The session user is restored on every path, including when a mail or log
                    // call throws.
                    HttpContext.Current.Session.Add("USUARIO_SESION", usuarioTemp);
                }
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
            #endregion
        }

        /// <summary>
        /// Cancela reservas desde la aplicación frontal.Guarda el log,update estado,envia Mail
        /// </summary>
        /// <param name="rep"></param>
        /// <exception cref="BusinessException">Excepción es capturada y lanzada a la capa de frontal.</exception>
        /// <exception cref="Exception">Excepción es capturada y lanzada a la capa de frontal.</exception>
        public void CancelaReserva(RESERVA_REPETICION rep)
        {
            // The scope is created before the try so the finally block can dispose it.
            TransactionScope scope = new TransactionScope();
            try
            {
                DataLinqDataContext db =
                    new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // Miramos si la reserva no ha sido borrada.
                IQueryable<RESERVA_REPETICION> qrr = from registros in db.RESERVA_REPETICION
                                                     where registros.ID_RESERVA == this._ID_RESERVA &
                                                     registros.ID_REPETICION == rep.ID_REPETICION &
                                                     registros.FECHA >= DateTime.Today &
                                                     registros.ESTADO == 'P'
                                                     select registros;
                // Only the first matching pending date is set to 'C'.
                if (qrr.Count() > 0)
                {
                    qrr.First().ESTADO = 'C';
                    StringWriter log = new StringWriter();
                    db.Log = log;

                    db.SubmitChanges();

                    // The cancellation is committed and the scope released before the
                    // notifications.
                    scope.Complete();
                    scope.Dispose();
                    scope = null;

                    //GUARDO EN EL LOG
                    LogEntry logEntry = new LogEntry(LogType.Access, ConfigurationManager.AppSettings["AplicacionNombre"].ToString(), MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, db.Log.ToString());


                    // The room manager is notified first, then the requester.
                    this.EnviaMailResponsableSalaCancelacion(rep.RESERVA, rep);
                    EnviaMailSolicitanteCancelada(this, rep, true);


                    //lanzando la insercion en el log de operaciones
                    USUARIO uLogCancel = (USUARIO)HttpContext.Current.Session["USUARIO_SESION"];
                    string usuarioLogCancel = uLogCancel.NOMBRE + " " + uLogCancel.APELLIDO1 + " " + uLogCancel.APELLIDO2 + " (" + uLogCancel.EMAIL + ")";
                    LogOperacionesSalas log_operacionesCancel = new LogOperacionesSalas();
                    log_operacionesCancel.GuardarDatosLOG(rep.ID_RESERVA, rep.ID_REPETICION, false, rep.FECHA, usuarioLogCancel);
                }
            }

            #region bloqueCatch
            catch (SqlException sqlExc)
            {
                if (sqlExc.Number == 547)
                {
                    throw new BusinessException(Resources.Resource.Err_547_Grabar);
                }
                else if (sqlExc.Number == 2627)
                {
                    throw new BusinessException(Resources.Resource.Err_2627);
                }
                else if (sqlExc.Number == 2601)
                {
                    throw new BusinessException(Resources.Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlExc.Message, sqlExc);
                }
            }

            catch (BusinessException busExc)
            {
				throw busExc;				
            }
            catch (Exception exc)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", exc);
            }
            finally
            {
                // Disposing an uncompleted scope rolls back the state change.
                if (scope != null)
                {
                    scope.Dispose();
                }
            }
            #endregion

        }

        private void RellenaPropiedad(object Valores, object ObjetoRellenar)
        {
            Type tip = Valores.GetType();
            PropertyInfo[] propiedades = tip.GetProperties();

        }

        /// <summary>
        /// Devuelve el OffSet de la sala en ese momento
        /// </summary>
        /// <param name="sala"></param>
        /// <returns>OffSetSalaEnMinutos</returns>
        public double SacarHoraTimeZone(SALA sala)
        {
            // The data context is disposed when the offset has been read.
            using (DataLinqDataContext db =
                new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()))
            {

                // Sacamos el Time Zone establecido en el edificio de la sala.
                var req = from edificio in db.EDIFICIO
                          join zona in db.TIME_ZONE
                          on edificio.ID_TIME_ZONE equals zona.ID_TIME_ZONE
                          where edificio.ID_EDIFICIO == sala.ID_EDIFICIO
                          select zona;

                // Only the first time zone linked to the building of the room is used.
                TIME_ZONE tz = req.FirstOrDefault();
                // The offset is worked out from the stored VTIMEZONE text. Per the summary it is
                // in minutes, for example 60 for a zone one hour ahead.
                return smtpReunion.SacarOffSetTo(tz.VTIMEZONE);
            }

        }


    }
}
