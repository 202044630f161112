/*
 * Sends the email notices that follow creating, editing or deleting a room reservation, and
 * deletes a reservation together with its related rows. Edits are handled by reloading the current
 * repetitions and pairing them with the earlier ones by list position, then routing each change
 * through the Notifica_ helpers. Each notice goes to the requester, the room responsible, the
 * resource-type responsibles or the meeting attendees, depending on whether the room has an
 * approver and whether the booking is approved. The ConDato variants read DatoReserva snapshots
 * taken before the data changes, so mails can still be built after rows are gone. Borrar deletes
 * inside a transaction, commits, and then mails from its snapshot; the listing methods read
 * reservations from the database or, filtered by active room names, through a Graph client.
 */
using Avalora.Criptography;
using Avalora.Email;
using Avalora.ExceptionManagement;
using Avalora.LOG;
using RALVAVEX.GraphService;
using RALVAVEX.GRSalas.BC.Resources;
using RALVAVEX.GraphService.dto;
using RALVAVEX.DTO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Transactions;
using System.Web;


namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA
    {
        #region incluyeMetodosPrivados


        /// <summary>
        /// For each repetition of Rva, sends the requester notice first, then, as the flags allow,
        /// the resource-type responsible notice and a meeting REQUEST; no room-responsible mail is
        /// sent here. A failing send stops the loop, so later repetitions get nothing, and the
        /// error is rethrown wrapped.
        /// </summary>
        private void Inserta_Reserva_Sin_Aprobador(RESERVA Rva, bool lConvocatoria, bool lRepeticion, bool lTipoRecurso)
        {
            try
            {
                foreach (RESERVA_REPETICION registro in Rva.RESERVA_REPETICION)
                {

                    EnviaMailSolicitante(registro);
                    if (lTipoRecurso)
                    {
                        EnviaMailResponsableTipoRecurso(registro);
                    }
                    if (lConvocatoria)
                    {
                        EnviaMailConvocatoriaReunion_Repeticion(registro, smtpReunion.MethodType.REQUEST);
                    }

                }
            }
            catch (Exception ex)
            {
                // Each method in this class wraps failures in the same way:
                // Resource.Err_Fallo_Metodo plus the method's own name, with the original
                // exception kept as InnerException.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// Does nothing unless lAprobada is true. The old snapshot reservaAntigua drives the
        /// cancellations and the current object drives the requests. Only the two removal lists are
        /// null-checked, so lstCnvNew, lstCnvExistentes and lstRecNew must be non-null lists.
        /// </summary>
        private void Controla_CambiosConDato(List<DatoReservaConvocatoriaAsistente> lstCnvDel, List<RESERVA_CONVOCATORIA_ASISTENTE> lstCnvNew, List<RESERVA_CONVOCATORIA_ASISTENTE> lstCnvExistentes, List<RESERVA_TIPO_RECURSO> lstRecNew, List<DatoReservaTipoRecurso> lstRecDel, DatoReserva reservaAntigua,  bool lAprobada)
        {
            try
            {
                if (lAprobada)
                {
                    if (lstCnvDel != null && lstCnvDel.Count > 0)
                    {
                        // Removed attendees get a CANCEL built from the old snapshot, since they
                        // are no longer among the current reservation's attendees.
                        EnviaMailConvocatoriaReunionConDato(reservaAntigua, smtpReunion.MethodType.CANCEL, lstCnvDel);
                    }
                    if (lstCnvNew.Count > 0)
                    {
                        EnviaMailConvocatoriaReunion(this, smtpReunion.MethodType.REQUEST, lstCnvNew);
                    }
                    // Existing attendees are re-sent the REQUEST only when nobody was added. With
                    // 3 existing and 0 new, the 3 are mailed; with 3 existing and 1 new, only the
                    // new one is.
                    if (lstCnvExistentes.Count > 0 && lstCnvNew.Count == 0)
                    {
                        EnviaMailConvocatoriaReunion(this, smtpReunion.MethodType.REQUEST, lstCnvExistentes);
                    }
                    if (lstRecDel != null && lstRecDel.Count > 0)
                    {
                        // One cancellation goes out per old repetition, identified by
                        // ID_REPETICION and listing the removed resource types.
                        foreach (DatoReservaRepeticion registro in reservaAntigua.RESERVA_REPETICION)
                        {
                            EnviaMailResponsableTipoRecursoCancelacionConDato(reservaAntigua, registro.ID_REPETICION, lstRecDel);
                        }
                    }
                    if (lstRecNew.Count > 0)
                    {
                        // Added resource types are announced once per current repetition.
                        foreach (RESERVA_REPETICION registro in this.RESERVA_REPETICION)
                        {
                            EnviaMailResponsableTipoRecursoNuevos(registro, lstRecNew);
                        }
                    }   
                    
                }


            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// ReservasAct is reloaded from the database for Rva.ID_RESERVA and compared with
        /// RvaOldRep, the repetitions held before the edit. Cancellations are built from OldRva and
        /// new notices from ReservasAct.
        /// </summary>
        private void Modifica_Reserva(RESERVA Rva, RESERVA OldRva, List<RESERVA_REPETICION> RvaOldRep, bool lTipoRecurso, bool lConAprobador, bool lAprobada)
        {
            try
            {
                List<RESERVA_REPETICION> ReservasAct = ListaReservaRepeticion(Rva.ID_RESERVA);
                // Repetitions are matched by list position, old against new. With old [d1,d2] and
                // new [d1,d3,d4], index 1 differs, so d2 is cancelled and d3 announced, then index
                // 2 is announced as new. Extra new rows always get a notice.
                if (ReservasAct.Count() > RvaOldRep.Count())
                {
                    //comparar una a una si las fechas son diferentes notificar.
                    
                    int iCont = 0;
                    for (iCont = 0; iCont < RvaOldRep.Count(); iCont++)
                    {
                        // A changed date at the same index counts as a cancellation plus a new
                        // booking, while matching dates send nothing.
                        if (ReservasAct[iCont].FECHA != RvaOldRep[iCont].FECHA)
                        {
                            Notifica_Del_Repeticiones(lConAprobador, OldRva, RvaOldRep, iCont, lAprobada);
                            Notifica_New_Repetciones(lConAprobador, ReservasAct, iCont);
                        }
                    }
                    // iCont equals RvaOldRep.Count after the loop above, so only the surplus
                    // trailing new rows are announced here.
                    for (int i = iCont; i < ReservasAct.Count(); i++)
                    {
                        Notifica_New_Repetciones(lConAprobador, ReservasAct, i);
                    }
                    
                }
                else
                {
                    // Shorter case, for example old [d1,d2,d3] and new [d1,d4]: index 1 differs,
                    // so d2 is cancelled and d4 announced, and the loop below then cancels d3 at
                    // index 2.
                    if (ReservasAct.Count < RvaOldRep.Count)
                    {
                        //comparar una a una si las fechas son diferentes notificar.
                        int iCont = 0;
                        for (iCont = 0; iCont < ReservasAct.Count(); iCont++)
                        {
                            if (ReservasAct[iCont].FECHA != RvaOldRep[iCont].FECHA)
                            {
                                Notifica_Del_Repeticiones(lConAprobador, OldRva, RvaOldRep, iCont, lAprobada);
                                Notifica_New_Repetciones(lConAprobador, ReservasAct, iCont);
                            }
                        }
                        // iCont equals ReservasAct.Count here, so each old row past the end of the
                        // new list is cancelled.
                        for (int i = iCont; i < RvaOldRep.Count(); i++)
                        {
                            Notifica_Del_Repeticiones(lConAprobador, OldRva, RvaOldRep, i, lAprobada);
                        }
                    }
                    else
                    {
                        //Número de registros iguales.
                        for (int i = 0; i < RvaOldRep.Count(); i++)
                        {
                            // With equal counts, every position is cancelled and re-announced even
                            // when its date is unchanged. These sends index
                            // OldRva.RESERVA_REPETICION rather than RvaOldRep, so it needs at
                            // least RvaOldRep.Count items or the indexing throws.
                            if (lConAprobador)
                            {
                                // With an approver, the room responsible gets the cancellation and
                                // the new request, and the requester hears of the cancellation
                                // only if the booking was approved.
                                this.EnviaMailResponsableSalaCancelacion(OldRva, OldRva.RESERVA_REPETICION[i]);
                                this.EnviaMailResponsableSala(ReservasAct[i]);
                                if (lAprobada)
                                {
                                    EnviaMailSolicitanteCancelada(OldRva, OldRva.RESERVA_REPETICION[i], false);
                                }
                            }
                            else
                            {
                                // Without an approver, the requester receives both the
                                // cancellation and the new confirmation.
                                EnviaMailSolicitanteCancelada(OldRva, OldRva.RESERVA_REPETICION[i], false);
                                this.EnviaMailSolicitante(ReservasAct[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// Uses the same positional comparison as Modifica_Reserva, but the old side is a
        /// DatoReserva snapshot. Cancellations go by ID_REPETICION through
        /// Notifica_Del_RepeticionesConDato, which skips repetitions already cancelled.
        /// </summary>
        private void Modifica_ReservaConDato(RESERVA Rva, DatoReserva OldRva, bool lTipoRecurso, bool lConAprobador, bool lAprobada)
        {
            try
            {
                List<RESERVA_REPETICION> ReservasAct = ListaReservaRepeticion(Rva.ID_RESERVA);
                if (ReservasAct.Count() > OldRva.RESERVA_REPETICION.Count())
                {
                    //comparar una a una si las fechas son diferentes notificar.
                    
                    int iCont = 0;
                    for (iCont = 0; iCont < OldRva.RESERVA_REPETICION.Count(); iCont++)
                    {
                        if (ReservasAct[iCont].FECHA != OldRva.RESERVA_REPETICION[iCont].FECHA)
                        {
                            Notifica_Del_RepeticionesConDato(lConAprobador, OldRva, OldRva.RESERVA_REPETICION[iCont].ID_REPETICION, lAprobada);
                            Notifica_New_Repetciones(lConAprobador, ReservasAct, iCont);
                        }
                    }
                    for (int i = iCont; i < ReservasAct.Count(); i++)
                    {
                        Notifica_New_Repetciones(lConAprobador, ReservasAct, i);
                    }
                    
                }
                else
                {
                    if (ReservasAct.Count < OldRva.RESERVA_REPETICION.Count)
                    {
                        //comparar una a una si las fechas son diferentes notificar.
                        int iCont = 0;
                        for (iCont = 0; iCont < ReservasAct.Count(); iCont++)
                        {
                            if (ReservasAct[iCont].FECHA != OldRva.RESERVA_REPETICION[iCont].FECHA)
                            {
                                Notifica_Del_RepeticionesConDato(lConAprobador,OldRva,OldRva.RESERVA_REPETICION[iCont].ID_REPETICION, lAprobada);
                                Notifica_New_Repetciones(lConAprobador, ReservasAct, iCont);
                            }
                        }
                        for (int i = iCont; i < OldRva.RESERVA_REPETICION.Count(); i++)
                        {
                            Notifica_Del_RepeticionesConDato(lConAprobador, OldRva, OldRva.RESERVA_REPETICION[i].ID_REPETICION, lAprobada);
                        }
                    }
                    else
                    {
                        //Número de registros iguales.
                        for (int i = 0; i < OldRva.RESERVA_REPETICION.Count(); i++)
                        {
                            // Here the equal-count branch reuses the helpers. An old repetition in
                            // state 'c' therefore gets no cancellation, but its position is still
                            // announced as new.
                            Notifica_Del_RepeticionesConDato(lConAprobador, OldRva, OldRva.RESERVA_REPETICION[i].ID_REPETICION, lAprobada);

                            Notifica_New_Repetciones(lConAprobador, ReservasAct, i);
                        }

                    }
  
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }


        }

        /// <summary>
        /// Chooses who hears of a new or changed repetition: the room responsible when the room
        /// needs approval, otherwise the requester. iContNew must be a valid index into
        /// ReservasAct.
        /// </summary>
        private void Notifica_New_Repetciones( bool lConAprobador, List<RESERVA_REPETICION> ReservasAct, int iContNew)
        {
            try
            {
                if (lConAprobador)
                {
                    EnviaMailResponsableSala(ReservasAct[iContNew]);
                }
                else
                {
                    EnviaMailSolicitante(ReservasAct[iContNew]);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }

        }

        /// <summary>
        /// Sends the cancellation for RvaOldRep[i]. With an approver, the room responsible is
        /// always told and the requester only when lAprobada is true; without one, only the
        /// requester is told.
        /// </summary>
        private void Notifica_Del_Repeticiones(bool lConAprobador, RESERVA OldRva, List<RESERVA_REPETICION> RvaOldRep, int i, bool  lAprobada)
        {
            try
            {
                if (lConAprobador)
                {
                    EnviaMailResponsableSalaCancelacion(OldRva, RvaOldRep[i]);
                    if (lAprobada)
                    {
                        EnviaMailSolicitanteCancelada(OldRva, RvaOldRep[i], false);
                    }
                }
                else
                {
                    EnviaMailSolicitanteCancelada(OldRva, RvaOldRep[i], false);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
        /// <summary>
        /// Finds the repetition with idRepeticion in the snapshot by linear search, sends at most
        /// one round of mails, then breaks. If no repetition has that ID, nothing is sent and no
        /// error is raised.
        /// </summary>
        private void Notifica_Del_RepeticionesConDato(bool lConAprobador, DatoReserva OldRva, int idRepeticion, bool lAprobada)
        {
            try
            {
                foreach (DatoReservaRepeticion objRepeticiones in OldRva.RESERVA_REPETICION)
                {
                    if (objRepeticiones.ID_REPETICION == idRepeticion)
                    {
                        // ESTADO is lowered before comparing, so both 'C' and 'c' match.
                        if (objRepeticiones.ESTADO.ToString().ToLower() == "c") // esta cancelada no se envían mensajes
                        {
                            break;
                        }
                        if (lConAprobador)
                        {
                            EnviaMailResponsableSalaCancelacionConDato(OldRva, idRepeticion);
                            if (lAprobada)
                            {
                                EnviaMailSolicitanteCanceladaConDato(OldRva, idRepeticion, false, false);
                            }
                            break;
                        }
                        else
                        {
                            EnviaMailSolicitanteCanceladaConDato(OldRva, idRepeticion, false,false);
                            break;

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        #endregion

        #region Métodos públicos
        /// <summary>
        /// Works on the row whose ID_RESERVA equals this object's. If no row matches, nothing is
        /// deleted or mailed, and the scope is disposed without Complete.
        /// </summary>
        public void Borrar()
        {

            // The scope is created before the context, so the context's connection enlists in it.
            // If anything throws before Complete, the finally block disposes the scope and the
            // deletes roll back.
            TransactionScope tran = new TransactionScope();
            DataLinqDataContext dctx = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
            try
            {
                RESERVA ReservaBorrar = dctx.RESERVA.Where(registros => registros.ID_RESERVA == ID_RESERVA).FirstOrDefault();
                if (ReservaBorrar != null)
                {
                    //Recogemos el objeto DatoReserva para evitar errores bens
                    DatoReserva oldObj = new MapeadorReserva().Mapear(ReservaBorrar);

                    // The DatoReserva snapshot above is taken before any delete so that the mails
                    // below can still read repetitions, rooms and the convocation. Each Count()
                    // runs its own query, and a zero count skips queueing. Child tables are queued
                    // first and RESERVA last, all sent in the single SubmitChanges; a row still
                    // referenced makes SQL Server raise error 547.
                    var recursos = dctx.RESERVA_REPETICION_TIPO_RECURSO.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (recursos.Count() > 0)
                        dctx.RESERVA_REPETICION_TIPO_RECURSO.DeleteAllOnSubmit(recursos);

                    var asistentes = dctx.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (asistentes.Count() > 0)
                        dctx.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(asistentes);

                    var repes = dctx.RESERVA_REPETICION.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (repes.Count() > 0)
                        dctx.RESERVA_REPETICION.DeleteAllOnSubmit(repes);

                    var tipoRecursos = dctx.RESERVA_TIPO_RECURSO.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (tipoRecursos.Count() > 0)
                        dctx.RESERVA_TIPO_RECURSO.DeleteAllOnSubmit(tipoRecursos);

                    var convMiembros = dctx.RESERVA_CONVOCATORIA_ASISTENTE.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (convMiembros.Count() > 0)
                        dctx.RESERVA_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(convMiembros);

                    var convocatorias = dctx.RESERVA_CONVOCATORIA.Where(reg => reg.ID_RESERVA == ID_RESERVA);
                    if (convocatorias.Count() > 0)
                        dctx.RESERVA_CONVOCATORIA.DeleteAllOnSubmit(convocatorias);

                    //Se guarda la traza del Log de Lining
                    StringWriter traza = new StringWriter();
                    // Log is attached just before SubmitChanges, so the captured text holds the
                    // delete SQL, which is then passed into the security LogEntry.
                    dctx.Log = traza;

                    //El borrado/Cancelado del objeto Reserva implica el borrado/cancelado en cascada de diversas tablas relacionadas: RESERVA_REPETICION, REPETICION_TIPO_RECURSO, RESERVA_CONVOCATORIA_MIEMBRO...
                    dctx.RESERVA.DeleteOnSubmit(ReservaBorrar);                    
                    dctx.SubmitChanges();
                    // The transaction commits here, before any mail is sent. Setting tran to null
                    // keeps the finally block from disposing it again. A mail failure after this
                    // point is still rethrown, but it no longer undoes the delete.
                    tran.Complete();
                    tran.Dispose();
                    // The LogEntry below reads the user's email from the session key
                    // USUARIO_SESION. It needs a current HTTP context holding that value, or it
                    // throws after the commit.
                    tran = null;

                    //Se realiza el log a nivel de seguridad obteniendo ciertos parámetros(Lining)
                    LogEntry newlog = new LogEntry(Avalora.LOG.LogType.Security, ConfigurationManager.AppSettings["AplicacionNombre"].ToString()
                        , MethodBase.GetCurrentMethod().ReflectedType.FullName, MethodBase.GetCurrentMethod().Name, ((USUARIO)HttpContext.Current.Session["USUARIO_SESION"]).EMAIL, dctx.Log.ToString());
                    bool lSalaconAprobador = false;
                    if (oldObj != null && oldObj.RESERVA_REPETICION.Count > 0 && oldObj.RESERVA_REPETICION.Count > 0)
                    {
                        foreach (DatoReservaRepeticion registro in oldObj.RESERVA_REPETICION)
                        {
                            // A room counts as having an approver when its responsible email is
                            // set and differs from the requester's. If the requester is the room's
                            // own responsible, or the room has none, the value is false. It is
                            // recomputed per repetition because each repetition carries its own
                            // SALA.
                            lSalaconAprobador = (oldObj.EMAIL_SOLICITANTE != registro.SALA.EMAIL_RESPONSABLE && !string.IsNullOrEmpty(registro.SALA.EMAIL_RESPONSABLE));
                            // Only approved ('a') or pending ('p') repetitions get cancellation
                            // mails; any other state is skipped.
                            if (registro.ESTADO.ToString().ToLower() == "a" || registro.ESTADO.ToString().ToLower() =="p")
                            {
                                EnviaMailSolicitanteCanceladaConDato(oldObj, registro.ID_REPETICION, false,false);
                                if (lSalaconAprobador)
                                {
                                    EnviaMailResponsableSalaCancelacionConDato(oldObj, registro.ID_REPETICION);
                                }
                            }
                        }
                    }

                    // Meeting CANCELs go out only when a convocation with a non-empty ID exists,
                    // and only for approved repetitions dated today or later. A repetition dated
                    // yesterday, or a pending one, gets none.
                    if (oldObj.RESERVA_CONVOCATORIA != null && oldObj.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != string.Empty && oldObj.RESERVA_REPETICION != null && oldObj.RESERVA_REPETICION.Count > 0)
                    {
                        foreach (DatoReservaRepeticion registro in oldObj.RESERVA_REPETICION)
                        {
                            if (registro.ESTADO.ToString().ToLower() == "a" && registro.FECHA >= DateTime.Today )
                            {
                                EnviaMailConvocatoriaReunion_RepeticionConDato(oldObj, registro.ID_REPETICION, smtpReunion.MethodType.CANCEL);
                            }
                        }
                    }

                    // Resource-type responsibles are told of each approved repetition dated today
                    // or later, using the same rule as the meeting cancel.
                    if (oldObj.RESERVA_REPETICION != null && oldObj.RESERVA_REPETICION.Count > 0)
                    {
                        foreach (DatoReservaRepeticion registro in oldObj.RESERVA_REPETICION)
                        {
                            if (registro.ESTADO.ToString().ToLower() == "a" && registro.FECHA >= DateTime.Today)
                            {
                                EnviaMailResponsableTipoRecursoCancelacionConDatoTodos(oldObj, registro.ID_REPETICION);
                            }
                        }
                    }

                }
            }
            catch (SqlException sqlex)
            {
                // SQL Server uses 547 for a constraint conflict, such as a row still referenced by
                // a foreign key, and 2627 for a unique or primary key violation. Both become a
                // BusinessException carrying a resource text; any other SQL error is wrapped
                // together with its message.
                if (sqlex.Number == 547)
                    throw new BusinessException(Resource.Err_547_Borrar);

                if (sqlex.Number == 2627)
                    throw new BusinessException(Resource.Err_2627);

                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + sqlex.Message, sqlex);

            }
            catch (BusinessException be)
            {
                // BusinessException is rethrown as it is, so the general catch below does not wrap
                // it.
                throw be;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // tran is still non-null only when Complete was not reached, so disposing it here
                // rolls the deletes back.
                if (tran != null)
                {
                    tran.Dispose();
                }
            }
        }




        /// <summary>
        /// Sends Borrar's per-repetition cancellations for a single repetition of a snapshot. The
        /// requester and, with an approver, the room responsible are told for states 'a' or 'p',
        /// and meeting and resource-type notices go out for 'a'. The requester mail gets true as
        /// its last argument, and neither the meeting nor the resource notices check
        /// today-or-later. Resource notices also need RESERVA_TIPO_RECURSO to be non-null. An
        /// unknown ID sends nothing.
        /// </summary>
        public static void envioCorreosCancelacionesReservaRepeticionConDato(DatoReserva reservaAntigua, int idRepeticion)
        {
            try
            {
                
                foreach (DatoReservaRepeticion objRepeticiones in reservaAntigua.RESERVA_REPETICION)
                {
                    bool lSalaconAprobador = false;

                    if (objRepeticiones.ID_REPETICION == idRepeticion)
                    {
                        lSalaconAprobador = (reservaAntigua.EMAIL_SOLICITANTE != objRepeticiones.SALA.EMAIL_RESPONSABLE && !string.IsNullOrEmpty(objRepeticiones.SALA.EMAIL_RESPONSABLE));
                        if (objRepeticiones.ESTADO.ToString().ToLower() == "a" || objRepeticiones.ESTADO.ToString().ToLower() == "p")
                        {
                            EnviaMailSolicitanteCanceladaConDato(reservaAntigua, idRepeticion, false, true);
                            
                            if (lSalaconAprobador)
                            {
                                EnviaMailResponsableSalaCancelacionConDato(reservaAntigua, idRepeticion);
                            }
                        }

                        if (reservaAntigua.RESERVA_CONVOCATORIA != null && reservaAntigua.RESERVA_CONVOCATORIA.ID_CONVOCATORIA != string.Empty && reservaAntigua.RESERVA_REPETICION != null && reservaAntigua.RESERVA_REPETICION.Count > 0)
                        {
                            if (objRepeticiones.ESTADO.ToString().ToLower() == "a")
                            {
                                EnviaMailConvocatoriaReunion_RepeticionConDato(reservaAntigua, idRepeticion, smtpReunion.MethodType.CANCEL);
                            }
                        }

                        if (reservaAntigua.RESERVA_TIPO_RECURSO != null && reservaAntigua.RESERVA_REPETICION != null && reservaAntigua.RESERVA_REPETICION.Count > 0)
                        {
                            if (objRepeticiones.ESTADO.ToString().ToLower() == "a")
                            {
                                EnviaMailResponsableTipoRecursoCancelacionConDatoTodos(reservaAntigua, idRepeticion);
                            }
                        }

                        // The search ends at the first matching ID.
                        break;
                    };
                }
                
                

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }


        /// <summary>
        /// Loads every reservation ordered by FECHA_INI. ToList runs the query here, so database
        /// errors are wrapped by this catch.
        /// </summary>
        public static List<RESERVA> Lista()
        {
            try
            {
                DataLinqDataContext dctx = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                return dctx.RESERVA.OrderBy(registros => registros.FECHA_INI).ToList();

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Projects ID_RESERVA as Codigo and FECHA_INI as FechaInicio, ordered by ID. Nothing runs
        /// here: the query executes when the caller enumerates it, so errors at that point fall
        /// outside this catch.
        /// </summary>
        public static IQueryable Listar()
        {
            try
            {
                DataLinqDataContext dctx = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                return dctx.RESERVA.OrderBy(registros => registros.ID_RESERVA).Select(registros => new
                {
                    Codigo = registros.ID_RESERVA,
                    FechaInicio = registros.FECHA_INI
                });
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Fetches a user's reservations through the Graph client and keeps those whose room is
        /// among the active room names. It logs the names and the count through the same client and
        /// returns the filtered list.
        /// </summary>
        public static List<ReservasDTO> Listar_MisReservas365(string filtroEmailUsuario, string ordenadoPor, ConfiguracionGraphDTO configuracionGraph)
        {
            try
            {
                ClienteGraph graph = new ClienteGraph(configuracionGraph);
                // GetAwaiter().GetResult() blocks until the call completes and rethrows its
                // exception unwrapped, and the catch below then wraps it.
                List<ReservasDTO> reservas = graph.Listar_MisReservas365(filtroEmailUsuario).GetAwaiter().GetResult().ReservasDTO;

                List<string> _salas = SALA.ListarSalas365DESC();

                string nombreSalas = "";
                for (int i = 0; i < _salas.Count; i++)
                {
                    // Builds a semicolon-terminated list for the log, so ["A","B"] gives "A;B;".
                    nombreSalas += _salas[i] + ";";
                }

                graph.AppendLog("Nombres salas activas:" + nombreSalas);


                // NombreSala is upper-cased before the exact Contains check, so "Sala 1" becomes
                // "SALA 1" and matches only if the room list holds it in upper case. A null
                // NombreSala throws when the filter runs.
                IEnumerable<ReservasDTO> _reservasFiltradas = reservas
                    .Where(reserva => _salas.Contains(reserva.NombreSala.ToUpper()));

               
                List<ReservasDTO> _misReservas = _reservasFiltradas.ToList();
                graph.AppendLog("Num Reservas seleccionadas:" + _misReservas.Count.ToString());

                // The filter is lazy, so this evaluates it again and returns a new list rather
                // than _misReservas.
                return _reservasFiltradas.ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        #endregion
    }
}
