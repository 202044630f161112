/*
 * Saves an edited occurrence of a repeating room reservation, then sends the mails its changes
 * call for. GuardarRepeticion loads the stored occurrence and its reservation and keeps a mapped
 * snapshot of the old reservation. It works out which attendees (by email) and resource types (by
 * id) were added, removed or kept. Inside one TransactionScope it rewrites the occurrence, its
 * resource and attendee rows and the reservation's date span. Only after that scope completes does
 * it reload the occurrence in a new context and choose a mail path from flags set earlier; the
 * three private helpers route those mails.
 */
#pragma warning disable 1591

namespace RALVAVEX.GRSalas.BC
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

    using System.Transactions;
    using System.Configuration;
    using RALVAVEX.GRSalas.BC.Resources;
    using System.Data.SqlClient;
    using Avalora.ExceptionManagement;
    using static Avalora.Email.smtpReunion;
    using System.IO;

	public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
	{
        /// <summary>
        /// Writes objRepeticion over the stored occurrence matched by ID_RESERVA and ID_REPETICION.
        /// The data work and the mail work are split by the commit, so a failure while mailing
        /// cannot roll back data that is already saved.
        /// </summary>
        public void GuardarRepeticion(RESERVA_REPETICION objRepeticion)
        {
            // Created before the try so the finally block can reach it. Connections the data
            // contexts open while the scope is active enlist in it, so both SubmitChanges calls
            // commit or roll back together.
            TransactionScope transaction = new TransactionScope();
            // At most one of lCambioSinAprobador, lAprobada, lCancelada and lCambioConAprobador is
            // set, because they are assigned in exclusive branches. When none is set, the fallback
            // block further down runs.
            bool lConAprobador = false;
            bool lAprobada = false;
            bool lCancelada = false;
            bool lRecursos = false;
            bool lConvocatoria = false;
            bool lCambioSinAprobador = false;
            bool lCambioConAprobador = false;
            List<RESERVA_REPETICION_TIPO_RECURSO> recursosEliminados = null;
            List<RESERVA_REPETICION_TIPO_RECURSO> lstRecNuevos = null;
            // The attendee lists and this list start empty rather than null.
            // Controla_Cambios_RepeticionConDato reads their Count even when no diff branch fills
            // them.
            List<DatoReservaRepeticionTipoRecurso> lstDatosRecEliminados = new List<DatoReservaRepeticionTipoRecurso>();
            List<RESERVA_REPETICION_TIPO_RECURSO> lstRecMantenidos = null;
            List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstAsistentesExistentes = new List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>();
            List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstAsistentesNew = new List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>();
            List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstAsistentesDel = new List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE>();
            // Snapshot of the reservation as it was before the save. The mails that describe the
            // old state read from it after the stored rows have been overwritten.
            DatoReserva reservaAntigua = null;

            try
            {
                // When validation fails, the method returns without saving or mailing anything.
                if (ValidarRepeticion(objRepeticion))
                {
                    DataLinqDataContext context = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                    // First throws when no stored occurrence matches. The general catch then wraps
                    // that exception with the method name.
                    var RvaRepeticionBBDD = context.RESERVA_REPETICION.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA && registros.ID_REPETICION == objRepeticion.ID_REPETICION).First();
                    var RvaBBDD = context.RESERVA.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA).First();
                    MapeadorReserva mapRes = new MapeadorReserva();

                    reservaAntigua = mapRes.Mapear(RvaBBDD);

                    // An approver is involved only when the room has a responsible email and it
                    // differs from the requester's. Case and surrounding spaces are ignored in the
                    // comparison, so the same address typed in another case still counts as no
                    // approver.
                    lConAprobador = !string.IsNullOrEmpty(objRepeticion.SALA.EMAIL_RESPONSABLE) && objRepeticion.SALA.EMAIL_RESPONSABLE.Trim().ToLower() != objRepeticion.RESERVA.EMAIL_SOLICITANTE.Trim().ToLower();
                    lstRecNuevos = new List<RESERVA_REPETICION_TIPO_RECURSO>();
                    lstRecMantenidos = new List<RESERVA_REPETICION_TIPO_RECURSO>();
                    recursosEliminados = new List<RESERVA_REPETICION_TIPO_RECURSO>();

                    // Only a change of room, date, start time or end time counts as a
                    // rescheduling. Attendee or resource edits alone skip this block and set none
                    // of the four mail flags.
                    if (RvaRepeticionBBDD.ID_SALA != objRepeticion.ID_SALA ||
                        RvaRepeticionBBDD.FECHA != objRepeticion.FECHA ||
                        RvaRepeticionBBDD.HORA_INI != objRepeticion.HORA_INI ||
                        RvaRepeticionBBDD.HORA_FIN != objRepeticion.HORA_FIN)
                    {

                        // With no approver, the change needs no approval. After the commit the
                        // requester is sent a cancellation of the old data and a notice of the new
                        // data.
                        if (!lConAprobador)
                        {
                            lCambioSinAprobador = true;
                        }
                        else
                        {
                            // Any rescheduling of a room that has an approver puts the occurrence
                            // back into state 'P' before it is saved.
                            objRepeticion.ESTADO = 'P';

                            if (RvaRepeticionBBDD.ESTADO.ToString().ToLower() == "a" && objRepeticion.ESTADO.ToString().ToLower() == "a")
                            {
                                lAprobada = true;
                            }
                            else if (RvaRepeticionBBDD.ESTADO.ToString().ToLower() == "c" && objRepeticion.ESTADO.ToString().ToLower() == "c")
                            {
                                lCancelada = true;
                            }
                            else
                            {
                                lCambioConAprobador = true;
                            }
                        }
                    }

                    // The attendee diff compares EMAIL_ASISTENTE values with an exact,
                    // case-sensitive match. For example, stored {a, b} and incoming {b, c} give
                    // Del {a}, New {c} and Existentes {b}.
                    if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null && RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null)
                    {
                        if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0 && RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0)
                        {

                            lstAsistentesDel = RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(
                            asistentesBBDD => !(objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Select(
                            nuevosAsistentes => nuevosAsistentes.EMAIL_ASISTENTE).Contains(asistentesBBDD.EMAIL_ASISTENTE))
                            ).ToList();

                            lstAsistentesNew = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(
                            nuevosAsistentes => !(RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Select(
                            asistentesBBDD => asistentesBBDD.EMAIL_ASISTENTE).Contains(nuevosAsistentes.EMAIL_ASISTENTE))
                            ).ToList();
                            // Except removes the very instances placed in lstAsistentesNew,
                            // because they were taken from the same incoming collection.
                            lstAsistentesExistentes = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Except(lstAsistentesNew).ToList();

                        }
                        else
                        {
                            // If one side has attendees and the other has none, everything on the
                            // non-empty side is treated as removed or as new. If both sides are
                            // empty, all three lists stay empty.
                            if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count <= 0 && RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0)
                            {
                                lstAsistentesDel = RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.ToList();
                            }
                            if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0 && RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count <= 0)
                            {
                                lstAsistentesNew = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.ToList();
                            }
                        }
                    }
                    else
                    {
                        // Reached when either attendee collection is null. Dropping the
                        // convocation from the incoming reservation marks every stored attendee
                        // for removal. Otherwise, any incoming attendees are all treated as new.
                        if (RvaRepeticionBBDD.RESERVA.RESERVA_CONVOCATORIA != null && objRepeticion.RESERVA.RESERVA_CONVOCATORIA == null)
                        {
                            if (RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null && RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0)
                            {
                                lstAsistentesDel = RvaRepeticionBBDD.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.ToList();
                            }
                        }
                        else
                        {
                            if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null && objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0)
                            {
                                lstAsistentesNew = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.ToList();
                            }
                        }
                    }

                    // The resource diffs match on ID_TIPO_RECURSO. For example, stored {1, 2} and
                    // incoming {2, 3} give nuevos {3}, eliminados {1} and mantenidos {2}.
                    lstRecNuevos = objRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Where(nuevosRecursos =>
                    !(RvaRepeticionBBDD.RESERVA_REPETICION_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO).Contains(nuevosRecursos.ID_TIPO_RECURSO))).ToList();

				    recursosEliminados = RvaRepeticionBBDD.RESERVA_REPETICION_TIPO_RECURSO.Where(recursosBBDD =>
					    !(objRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Select(nuevosRecursos => nuevosRecursos.ID_TIPO_RECURSO).Contains(recursosBBDD.ID_TIPO_RECURSO))).ToList();

				    lstRecMantenidos = objRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Where(nuevosRecursos =>
					    (RvaRepeticionBBDD.RESERVA_REPETICION_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO).Contains(nuevosRecursos.ID_TIPO_RECURSO))).ToList();

                    // Each kept resource is rebuilt from the old snapshot as a detached entity
                    // with a copied TIPO_RECURSO. The copy is appended to both the new list and
                    // the removed list. Continuing the example, nuevos becomes {3, 2} and
                    // eliminados becomes {1, 2}, so a kept resource's responsible gets both a
                    // cancellation mail and a new-request mail.
                    if (lstRecMantenidos.Count > 0)
                    {
                        for (int i = 0; i < lstRecMantenidos.Count; i++)
                        {
                            // The occurrence is looked up in the old snapshot by its ID_REPETICION.
                            foreach (DatoReservaRepeticionTipoRecurso objRecurso in reservaAntigua.RESERVA_REPETICION.Find(r => r.ID_REPETICION == objRepeticion.ID_REPETICION).RESERVA_REPETICION_TIPO_RECURSO)
                            {
                                if (objRecurso.ID_TIPO_RECURSO == lstRecMantenidos[i].ID_TIPO_RECURSO)
                                {
                                    TIPO_RECURSO ptTipoRec = new TIPO_RECURSO();
                                    RESERVA_REPETICION_TIPO_RECURSO objRecursos = new RESERVA_REPETICION_TIPO_RECURSO();
                                    objRecursos.ID_RESERVA = objRecurso.ID_RESERVA;
                                    objRecursos.ID_TIPO_RECURSO = objRecurso.ID_TIPO_RECURSO;
                                    ptTipoRec.BAJA = objRecurso.TIPO_RECURSO.BAJA;
                                    ptTipoRec.DESC_TIPO_RECURSO = objRecurso.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                    ptTipoRec.ID_TIPO_RECURSO = objRecurso.TIPO_RECURSO.ID_TIPO_RECURSO;
                                    ptTipoRec.DESC_TIPO_RECURSO = objRecurso.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                    objRecursos.TIPO_RECURSO = ptTipoRec;
                                    lstRecNuevos.Add(objRecursos);
                                    recursosEliminados.Add(objRecursos);
                                }
                            }
                        }
                    }

                    // The removed resources are converted to plain data objects here, while they
                    // are still readable. The stored rows are deleted before the mails go out, and
                    // this context is disposed by then.
                    if (recursosEliminados.Count > 0)
                    {
                        MapeadorReservaRepeticionTipoRecurso mapTpoRec = new MapeadorReservaRepeticionTipoRecurso();
                        foreach (var recurso in recursosEliminados)
                        {
                            lstDatosRecEliminados.Add(mapTpoRec.cargaReservaRepeticionTipoRecurso(recurso));
                        }
                    }

                    RvaRepeticionBBDD.ID_RESERVA = objRepeticion.ID_RESERVA;
                    // Single throws unless exactly one room has the incoming ID_SALA. Assigning
                    // the association, rather than the key, keeps the entity graph of this context
                    // consistent.
                    RvaRepeticionBBDD.SALA = context.SALA.Single(s => s.ID_SALA == objRepeticion.ID_SALA);
                    RvaRepeticionBBDD.FECHA = objRepeticion.FECHA;
                    RvaRepeticionBBDD.HORA_FIN = objRepeticion.HORA_FIN;
                    RvaRepeticionBBDD.HORA_INI = objRepeticion.HORA_INI;
                    RvaRepeticionBBDD.ESTADO = objRepeticion.ESTADO;

					// The occurrence's resource rows are replaced, not patched. All stored rows
					// are queued for deletion, and every incoming resource is queued for insertion
					// under the occurrence's keys.
					var reservaRepeticionTipoRecurso = context.RESERVA_REPETICION_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA && registros.ID_REPETICION == objRepeticion.ID_REPETICION);
					context.RESERVA_REPETICION_TIPO_RECURSO.DeleteAllOnSubmit(reservaRepeticionTipoRecurso);

                    if (objRepeticion.RESERVA_REPETICION_TIPO_RECURSO != null)
                    {
                        for (int i = 0; i <= objRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Count - 1; i++)
                        {
                            RESERVA_REPETICION_TIPO_RECURSO objRecurso = new RESERVA_REPETICION_TIPO_RECURSO();

                            objRecurso.ID_RESERVA = objRepeticion.ID_RESERVA;
                            objRecurso.ID_REPETICION = objRepeticion.ID_REPETICION;
                            objRecurso.ID_TIPO_RECURSO = objRepeticion.RESERVA_REPETICION_TIPO_RECURSO[i].ID_TIPO_RECURSO;

                            context.RESERVA_REPETICION_TIPO_RECURSO.InsertOnSubmit(objRecurso);
                        }
                        // This records whether the occurrence ends up with any resource. The flag
                        // is then passed on to the mail helpers.
                        lRecursos = objRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Count > 0;
                    }

                    // Makes sure the reservation has a convocation row, creating one with a new
                    // GUID string as its id. The attendee rows inserted below belong to the same
                    // reservation.
                    if (context.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA).Count() == 0)
                    {
                        RESERVA_CONVOCATORIA objConvocatoria = new RESERVA_CONVOCATORIA();
                        objConvocatoria.ID_CONVOCATORIA = Guid.NewGuid().ToString();
                        objConvocatoria.ID_RESERVA = objRepeticion.ID_RESERVA;
                        context.RESERVA_CONVOCATORIA.InsertOnSubmit(objConvocatoria);
                    }

					// Attendees are replaced the same way as resources: all stored rows for the
					// occurrence are deleted, and the incoming email and name pairs are inserted.
					var reservaRepeticionConvocatoriaAsistente = context.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA && registros.ID_REPETICION == objRepeticion.ID_REPETICION);
					context.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(reservaRepeticionConvocatoriaAsistente);

                    if (objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null)
                    {
						for (int i = 0; i <= objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count - 1; i++)
						{
							RESERVA_REPETICION_CONVOCATORIA_ASISTENTE objAsistente = new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE();

							objAsistente.ID_RESERVA = objRepeticion.ID_RESERVA;
							objAsistente.ID_REPETICION = objRepeticion.ID_REPETICION;
							objAsistente.EMAIL_ASISTENTE = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE[i].EMAIL_ASISTENTE;
							objAsistente.NOMBRE_ASISTENTE = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE[i].NOMBRE_ASISTENTE;

							context.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.InsertOnSubmit(objAsistente);
						}
						lConvocatoria = objRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0;
                    }

                    var clsStringWriter = new StringWriter();
                    // Collects the SQL text that LINQ to SQL emits during SubmitChanges into an
                    // in-memory writer.
                    context.Log = clsStringWriter;

                    context.SubmitChanges();

                    // After the first submit, the reservation's span is recomputed from all of its
                    // occurrences. FECHA_INI becomes the earliest FECHA and FECHA_FIN the latest.
                    // Occurrences on days 3, 10 and 17 give FECHA_INI on day 3 and FECHA_FIN on
                    // day 17, and a second submit inside the same scope saves this.
                    var lstRepeticion = context.RESERVA_REPETICION.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA).ToList();

                    if (lstRepeticion != null)
                    {
                        var fechaInferior = lstRepeticion.OrderBy(f => f.FECHA).FirstOrDefault().FECHA;
                        var fechaSuperior = lstRepeticion.OrderByDescending(f => f.FECHA).FirstOrDefault().FECHA;

                        lstRepeticion.FirstOrDefault().RESERVA.FECHA_INI = fechaInferior;
                        lstRepeticion.FirstOrDefault().RESERVA.FECHA_FIN = fechaSuperior;

                        context.SubmitChanges();
                    }
                   
                    // Complete followed by Dispose commits the transaction. Setting the variable
                    // to null stops the finally block from disposing it a second time.
                    transaction.Complete();
                    transaction.Dispose(); 
                    transaction = null;
					context.Dispose();

					// A fresh context reloads the occurrence, so every mail below reads the
					// committed values and not entities cached by the disposed context.
					context = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
					RvaRepeticionBBDD = context.RESERVA_REPETICION.Where(registros => registros.ID_RESERVA == objRepeticion.ID_RESERVA && registros.ID_REPETICION == objRepeticion.ID_REPETICION).First();

					// A rescheduling without an approver. Modifica_Reserva_Repeticiondato takes
					// its no-approver branch here, so the requester gets a cancellation of the old
					// data and a notice of the new data. Attendee and resource mails follow.
					if (lCambioSinAprobador)
                    {
                        Modifica_Reserva_Repeticiondato(RvaRepeticionBBDD, reservaAntigua, objRepeticion.ID_REPETICION, lConAprobador, true, lConvocatoria, lRecursos);
                        Controla_Cambios_RepeticionConDato(lstAsistentesExistentes, lstAsistentesNew, lstAsistentesDel, lstRecNuevos, lstDatosRecEliminados, RvaRepeticionBBDD, true, reservaAntigua);
                    }
                    // Mails the room responsible with the incoming occurrence.
                    if (lCancelada)
                    {
                        EnviaMailResponsableSala(objRepeticion);
                    }
                    if (lAprobada)
                    {
                        Modifica_Reserva_Repeticion(RvaRepeticionBBDD, lConAprobador, true, lConvocatoria, lRecursos);
                        Controla_Cambios_RepeticionConDato(lstAsistentesExistentes, lstAsistentesNew, lstAsistentesDel, lstRecNuevos, lstDatosRecEliminados, RvaRepeticionBBDD, false, reservaAntigua);
                    }
                    // A rescheduling that needs approval mails only the room responsible, using
                    // the incoming object. Attendee and resource mails are not sent on this path.
                    if (lCambioConAprobador)
                    {
                        Modifica_Reserva_Repeticion(objRepeticion, lConAprobador, false, lConvocatoria, lRecursos);
                    }


                    // Fallback for saves that changed none of room, date or times on their mail
                    // path. If the requester's email on this reservation differs from the
                    // snapshot, the old requester is sent a cancellation, unless the occurrence
                    // was already in state 'c'. The current requester is then sent the occurrence
                    // reloaded through ListaReservaTipoRecurso's sibling query,
                    // ListaReservaRepeticion. Attendee and resource mails are sent in every case.
                    if (!lCambioSinAprobador && !lCancelada && !lAprobada && !lCambioConAprobador)
                    {
                        if (reservaAntigua != null)
                        {
                            if (this.EMAIL_SOLICITANTE != reservaAntigua.EMAIL_SOLICITANTE)
                            {
                                if (reservaAntigua.RESERVA_REPETICION.Find(r => r.ID_REPETICION == objRepeticion.ID_REPETICION).ESTADO.ToString().ToLower() != "c")
                                {
                                    EnviaMailSolicitanteCanceladaConDato(reservaAntigua, objRepeticion.ID_REPETICION, false, false);
                                }
                                EnviaMailSolicitante(ListaReservaRepeticion(this.ID_RESERVA).Find(r => r.ID_REPETICION == objRepeticion.ID_REPETICION));
                            }
                        }
                        Controla_Cambios_RepeticionConDato(lstAsistentesExistentes, lstAsistentesNew, lstAsistentesDel, lstRecNuevos, lstDatosRecEliminados, RvaRepeticionBBDD, true, reservaAntigua);
                    }
                    context.Dispose();

                }

            }
            catch (SqlException ex)
            {
                // SQL Server error 547 is a constraint conflict, 2627 is a unique or primary key
                // violation, and 2601 is a duplicate key in a unique index. Each one becomes a
                // BusinessException with its own resource message. Any other SQL error is wrapped
                // with the method name and the driver message.
                if (ex.Number == 547)
                {
                    throw new BusinessException(Resource.Err_547_Grabar);
                }
                else if (ex.Number == 2627)
                {
                    throw new BusinessException(Resource.Err_2627);
                }
                else if (ex.Number == 2601)
                {
                    throw new BusinessException(Resource.Err_2601_Mail);
                }
                else
                {
                    throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + ex.Message, ex);
                }
            }
            catch (BusinessException be)
            {
                // Lets business errors raised by the validation or mail helpers pass through
                // without being wrapped by the general catch below.
                throw be;
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // Still set only when Complete was not reached. Disposing an uncompleted scope
                // rolls back both submits.
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        
        }

        /// <summary>
        /// Sends the mails that follow from the attendee and resource diffs. Only the attendee
        /// mails depend on lAprobada: removed attendees get a CANCEL built from the old snapshot,
        /// new attendees get a REQUEST, and existing attendees get a REQUEST only when there are no
        /// new ones. Resource mails go out regardless of the flag: one cancellation covering all
        /// removed resources, then one mail per new resource.
        /// </summary>
        private void Controla_Cambios_RepeticionConDato(List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstCnvExistentes, List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstCnvNew, List<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> lstCnvDel, List<RESERVA_REPETICION_TIPO_RECURSO> lstRecursosNuevos, List<DatoReservaRepeticionTipoRecurso> lstRecursosEliminadosAntiguo, RESERVA_REPETICION RVA_Repeticion, bool lAprobada, DatoReserva reservaAntigua)
        {
            try
            {
                if (lAprobada)
                {
                    if (lstCnvDel.Count > 0)
                    {
                        EnviaMailConvocatoriaReunion_RepeticionConDato(reservaAntigua, RVA_Repeticion.ID_REPETICION, lstCnvDel, MethodType.CANCEL);
                    }
                    if (lstCnvNew.Count > 0)
                    {
                        EnviaMailConvocatoriaReunion_Repeticion(RVA_Repeticion, lstCnvNew, MethodType.REQUEST);
                    }
                    // When attendees were only removed, or nothing changed for them, the attendees
                    // who remain are sent the request again.
                    if (lstCnvExistentes.Count > 0 && lstCnvNew.Count == 0)
                    {
                        EnviaMailConvocatoriaReunion_Repeticion(RVA_Repeticion, lstCnvExistentes, MethodType.REQUEST);
                    }
                }
                if (lstRecursosEliminadosAntiguo.Count > 0)
                {
                    EnviaMailResponsableTipoRecursoCancelacionConDatoRepeticion(reservaAntigua, RVA_Repeticion.ID_REPETICION, lstRecursosEliminadosAntiguo);
                }
				if (lstRecursosNuevos.Count > 0)
				{
					for (int i = 0; i <= lstRecursosNuevos.Count - 1; i++)
					{
                        EnviaMailResponsableTipoRecursoRepeticion(lstRecursosNuevos[i], RVA_Repeticion);
					}
				}
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Returns the reservation's resource rows of one type. ToList runs the query before
        /// returning, so the caller gets a materialised list and not a deferred query.
        /// </summary>
        public static List<RESERVA_TIPO_RECURSO> ListaReservaTipoRecurso(int ID_RESERVA, int ID_Tipo_REC)
        {
            try
            {
                DataLinqDataContext context = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                return context.RESERVA_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == ID_RESERVA && registros.ID_TIPO_RECURSO == ID_Tipo_REC).ToList();
            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Sends one mail about the occurrence: to the room responsible when there is an approver,
        /// otherwise to the requester.
        /// </summary>
        private void Modifica_Reserva_Repeticion(RESERVA_REPETICION RvaRep, bool lConAprobador, bool lAprobada, bool lConvocatoria, bool lRecursos)
        {
            try
            {
                if (lConAprobador)
                {
                    this.EnviaMailResponsableSala(RvaRep);
                }
                else
                {
                    this.EnviaMailSolicitante(RvaRep);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// The approver branch mails the room responsible and, when lAprobada is set, also sends
        /// the requester a cancellation of the old occurrence. The no-approver branch always sends
        /// the cancellation from the snapshot first, then the notice of the saved occurrence.
        /// </summary>
        private void Modifica_Reserva_Repeticiondato(RESERVA_REPETICION RvaRep, DatoReserva reservaAntigua, int idRepeticion,  bool lConAprobador, bool lAprobada, bool lConvocatoria, bool lRecursos)
        {
            try
            {
                if (lConAprobador)
                {
                    this.EnviaMailResponsableSala(RvaRep);
                    if (lAprobada)
                    {
                        EnviaMailSolicitanteCanceladaConDato(reservaAntigua, idRepeticion, false, false);
                    }
                }
                else
                {
                    EnviaMailSolicitanteCanceladaConDato(reservaAntigua, idRepeticion, false, false);
                    this.EnviaMailSolicitante(RvaRep);
                }

            }
            catch (Exception ex)
            {
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }
	}
}
#pragma warning restore 1591
