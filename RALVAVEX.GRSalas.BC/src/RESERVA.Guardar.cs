/*
 * Saves a reservation inside one TransactionScope, either updating the stored record and all of
 * its child rows or inserting a new one, and then runs the notification helpers that match what
 * changed. Guardar first runs Validar on a data context opened on the conex connection string. It
 * then decides whether the room has a responsible approver other than the requester. On update it
 * snapshots the stored reservation, diffs attendees by email and resources by type id, rebuilds
 * every child row by delete-then-insert, and sets flags describing the change. The transaction is
 * committed before any helper runs, and the flags, diff lists and snapshot choose which helpers
 * run. SQL errors are translated into business messages from the resources.
 */
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC.Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Reflection;
using System.Data.Linq;
using System.ComponentModel;
using System.Configuration;

namespace RALVAVEX.GRSalas.BC
{
    #region RESERVA LINQ
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// Takes the values on this instance as the request. It updates when a RESERVA with the
        /// same ID_RESERVA exists and inserts otherwise. It also writes back into this instance:
        /// new convocation ids, pending states and hours on requested repetitions, and on insert
        /// the saved collections. The helpers called after the commit therefore see saved values.
        /// If Validar returns false, nothing is saved and no helper runs.
        /// </summary>
        public void Guardar()
        {
            // Created before the data context so that the context's connection enlists in it. It
            // commits only through Complete further down; the finally block disposes it without
            // Complete, and so rolls it back, on any failure before that point.
            TransactionScope transaccion = new System.Transactions.TransactionScope();

            // todaslasRepeticionesModificadas is set only when there is no approver and the room,
            // dates or hours changed. ReservaConAprobador marks a room whose responsible differs
            // from the requester. The creation flag marks an approver-path change where the stored
            // and requested first repetition states are both c.
            bool todaslasRepeticionesModificadas = false;
            bool ReservaConAprobador = false;
            bool todaslasRepeticionesModificadasCreacionReserva = false;

            // Set only on the approver path when something changed. The resources flag is set when
            // the stored and requested first states are both a. The attendees flag is set in any
            // other case that is not both c.
            bool SecambiaronLosRecursosDesdeUnaReservaAprobadaVigenteYEmailDiferente = false;
            bool SecambiaronAsistentesDesdeUnaReservaAprobadaVigenteYEmailDiferente = false;

            // Set only on insert: the first when the room needs no approval, the second when it
            // does, so exactly one of them is true after an insert.
            bool TodaslasRepeticionesCreadasDesdeEmisorASalaReservaAprobable = false;
            bool TodaslasRepeticionesModificadasDesdeEmisorASalaAprobada = false;

            // These diff lists stay null on insert. They are replaced by empty lists as soon as a
            // stored record is found, so the update path can call Count and Add on them.
            List<RESERVA_CONVOCATORIA_ASISTENTE> listaAsistentesNuevos = null;
            List<RESERVA_CONVOCATORIA_ASISTENTE> listaAsistentesQuitados = null;

            // Mapped attendee rows handed to the change helper. They hold the removed attendees,
            // every original attendee when anything changed, and the previous requester when the
            // requester email changed.
            List<DatoReservaConvocatoriaAsistente> ListaMapeadoConvocatoriaAsistenteModificacion = new List<DatoReservaConvocatoriaAsistente>();

            List<RESERVA_CONVOCATORIA_ASISTENTE> listaAsistentesOriginales = null;
            List<RESERVA_TIPO_RECURSO> listaRecursosNuevos = null;

            // Mapped rows built from listaRecursosQuitados, which on a change also holds snapshot
            // copies of every kept resource.
            List<DatoReservaTipoRecurso> ListaTipoRecursoMapeada = new List<DatoReservaTipoRecurso>();
            List<RESERVA_TIPO_RECURSO> listaRecursosQuitados = null;

            // Snapshot of the stored reservation taken before any entity is altered; it stays null
            // on insert.
            DatoReserva reservaAntigua = null;

            try
            {
                // Opened inside the scope, so Validar, the reads and SubmitChanges below all run
                // under the same transaction.
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

                // All saving and every helper call run only when Validar accepts the request with
                // this context. On false the method returns, and finally disposes the uncommitted
                // scope.
                if (Validar(true, db))
                {
                    // Approval is needed when this instance's SALA has a responsible email that,
                    // trimmed and lowercased, differs from the requester's. Example: responsible "
                    // A@x " and requester "a@x" compare equal, so no approval is needed. An empty
                    // responsible also means none.
                    ReservaConAprobador = !string.IsNullOrEmpty(SALA.EMAIL_RESPONSABLE) && !(SALA.EMAIL_RESPONSABLE.Trim().ToLower() == EMAIL_SOLICITANTE.Trim().ToLower());

                    // The stored row decides the path: found means update, null means insert.
                    RESERVA Registro = db.RESERVA.Where(registros => registros.ID_RESERVA == ID_RESERVA).FirstOrDefault();

                    if (Registro != null)
                    {
                        // Mapped before any property of Registro is overwritten, so later helpers
                        // can read the old values after the deletes and reassignments below.
                        reservaAntigua = new MapeadorReserva().Mapear(Registro);

                        listaAsistentesOriginales = new List<RESERVA_CONVOCATORIA_ASISTENTE>();
                        listaRecursosNuevos = new List<RESERVA_TIPO_RECURSO>();
                        listaAsistentesQuitados = new List<RESERVA_CONVOCATORIA_ASISTENTE>();

                        listaAsistentesNuevos = new List<RESERVA_CONVOCATORIA_ASISTENTE>();
                        ListaTipoRecursoMapeada = new List<DatoReservaTipoRecurso>();
                        listaRecursosQuitados = new List<RESERVA_TIPO_RECURSO>();

                        // Loaded by the stored room id, so comparing its ID_SALA with the
                        // requested one detects a room move.
                        SALA sala = db.SALA.Where(registros => registros.ID_SALA == Registro.ID_SALA).FirstOrDefault();

                        var blnCambioUnaPropiedadOCalnceladaODesbloqueada = false;
                        // Without an approver, a change of room, dates or hours counts as a
                        // modification. With one, the requester email is compared as well. So with
                        // no approver, an email-only change leaves both flags false, and the last
                        // helper block handles it.
                        if (!ReservaConAprobador)
                        {
                            blnCambioUnaPropiedadOCalnceladaODesbloqueada = sala.ID_SALA != ID_SALA
                             || Registro.FECHA_INI != FECHA_INI || Registro.FECHA_FIN != FECHA_FIN
                             || Registro.HORA_INI != HORA_INI || Registro.HORA_FIN != HORA_FIN;
                            todaslasRepeticionesModificadas = blnCambioUnaPropiedadOCalnceladaODesbloqueada;
                        }
                        else
                        {
                            blnCambioUnaPropiedadOCalnceladaODesbloqueada = sala.ID_SALA != ID_SALA
                             || Registro.FECHA_INI != FECHA_INI || Registro.FECHA_FIN != FECHA_FIN
                             || Registro.HORA_INI != HORA_INI || Registro.HORA_FIN != HORA_FIN || Registro.EMAIL_SOLICITANTE != EMAIL_SOLICITANTE;
                        }

                        #region TABLA RESERVA_CONVOCATORIA_ASISTENTE DIFERENCIA DE PROPIEDADES
                        // Attendees are matched by exact EMAIL_ASISTENTE string. Example: stored
                        // {a@x, b@x} and requested {b@x, c@x} give removed {a@x} and new {c@x}.
                        // When only one side has attendees, that whole side becomes removed or
                        // new.
                        if (this.RESERVA_CONVOCATORIA != null && Registro.RESERVA_CONVOCATORIA != null)
                        {
                            if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                            {
                                if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                                {
                                    listaAsistentesQuitados = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Where(asistentesBBDD => !this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(nuevosAsistentes => nuevosAsistentes.EMAIL_ASISTENTE).Contains(asistentesBBDD.EMAIL_ASISTENTE)).ToList();
                                    listaAsistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Where(nuevosAsistentes => !Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(asistentesBBDD => asistentesBBDD.EMAIL_ASISTENTE).Contains(nuevosAsistentes.EMAIL_ASISTENTE)).ToList();
                                }
                                else
                                {
                                    if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count <= 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                                    {
                                        listaAsistentesQuitados = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                    }

                                    if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count <= 0)
                                    {
                                        listaAsistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The stored record has a convocation and the request has none, so
                            // every stored attendee counts as removed.
                            if (Registro.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA == null)
                            {
                                if (Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null && (Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0))
                                {
                                    listaAsistentesQuitados = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                }
                            }
                            else
                            {
                                // Reached when the stored record has no convocation, or neither
                                // side has one; any requested attendees all count as new.
                                if (this.RESERVA_CONVOCATORIA != null)
                                {
                                    if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                                    {
                                        if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                                        {
                                            listaAsistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        #region TABLA RESERVA_CONVOCATORIA_ASISTENTE VALORES REPETIDOS BBDD Y NUEVOS
                        // Captured before the stored attendee rows are queued for deletion below,
                        // and passed to the change helper as the original attendees.
                        if (Registro.RESERVA_CONVOCATORIA != null && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                        {
                            listaAsistentesOriginales = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(asistentesBBDD => asistentesBBDD).ToList();

                            if (listaAsistentesOriginales.Count > 0)
                            {
                                // On a room, date or hour change, or on any attendee difference,
                                // every stored attendee is appended after those the diff already
                                // found. Example: stored {a@x, b@x} and requested {b@x} give
                                // removed {a@x}, so the list becomes {a@x, a@x, b@x}.
                                if (blnCambioUnaPropiedadOCalnceladaODesbloqueada || listaAsistentesQuitados.Count() > 0 || listaAsistentesNuevos.Count() > 0)
                                {
                                    for (int i = 0; i < listaAsistentesOriginales.Count; i++)
                                    {
                                        // ASISTENTES REPETIDOS EN ASISTENTES DE BBDD Y NUEVOS en la solicitud
                                        listaAsistentesQuitados.Add(listaAsistentesOriginales[i]);
                                    }
                                }
                            }
                        }

                        // One mapper instance turns each removed entity into the data row used by
                        // the change helper.
                        if (listaAsistentesQuitados.Count > 0)
                        {
                            MapeadorReservaConvocatoriaAsistente mapeadorAsistente = new MapeadorReservaConvocatoriaAsistente();
                            foreach (RESERVA_CONVOCATORIA_ASISTENTE asistente in listaAsistentesQuitados)
                            {
                                ListaMapeadoConvocatoriaAsistenteModificacion.Add(mapeadorAsistente.cargaReservaConvocatoriaAsistente(asistente));
                            }
                        }
                        #endregion

                        #region TABLA RESERVA_CONVOCATORIA_ASISTENTE  ASISTENTES SOLICITANTE BBDD Y NUEVOS

                        // A requester change adds the previous requester as an attendee entry in
                        // the modification list. The comparison is exact, so a change only in
                        // letter case also counts.
                        if (Registro.EMAIL_SOLICITANTE != EMAIL_SOLICITANTE)
                        {
                        RESERVA_CONVOCATORIA_ASISTENTE Nueva = new RESERVA_CONVOCATORIA_ASISTENTE();
                            Nueva.EMAIL_ASISTENTE = Registro.EMAIL_SOLICITANTE;
                            Nueva.NOMBRE_ASISTENTE = Registro.NOMBRE_SOLICITANTE;
                            ListaMapeadoConvocatoriaAsistenteModificacion.Add(new MapeadorReservaConvocatoriaAsistente().cargaReservaConvocatoriaAsistente(Nueva));
                        }
                        #endregion

                        #region TABLA RESERVA_TIPO_RECURSO  DIFERENCIA DE PROPIEDADES
                        // Resources are matched by ID_TIPO_RECURSO. Example: stored {1, 2} and
                        // requested {2, 3} give new {3} and removed {1}.
                        listaRecursosNuevos = this.RESERVA_TIPO_RECURSO.Where(nuevosRecursos => !Registro.RESERVA_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO).Contains(nuevosRecursos.ID_TIPO_RECURSO)).ToList();
                        listaRecursosQuitados = Registro.RESERVA_TIPO_RECURSO.Where(recursosBBDD => !this.RESERVA_TIPO_RECURSO.Select(nuevosRecursos => nuevosRecursos.ID_TIPO_RECURSO).Contains(recursosBBDD.ID_TIPO_RECURSO)).ToList();
                        #endregion

                        #region TABLA RESERVA_TIPO_RECURSO VALORES REPETIDOS
                        // These are the resources present on both sides; with the example above
                        // this is {2}.
                        var resRepetidos = this.RESERVA_TIPO_RECURSO.Where(nuevosRecursos => Registro.RESERVA_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO).Contains(nuevosRecursos.ID_TIPO_RECURSO)).ToList();
                        if (resRepetidos.Count > 0)
                        {
                            // If anything changed, unchanged resources are also reported as both
                            // removed and added. Each copy is rebuilt from the pre-save snapshot
                            // in reservaAntigua, so the mail shows the stored description even after the
                            // entities below are replaced.
                            if (blnCambioUnaPropiedadOCalnceladaODesbloqueada || listaRecursosQuitados.Count() > 0 || listaRecursosNuevos.Count() > 0)
                            {
                                // Continuing the example, one copy of resource 2, built from the
                                // snapshot entry with that id, is added to both lists. Removed
                                // becomes {1, 2} and new becomes {3, 2}, with the same copy object
                                // in each list.
                                for (int i = 0; i < resRepetidos.Count; i++)
                                {
                                    foreach (DatoReservaTipoRecurso item in reservaAntigua.RESERVA_TIPO_RECURSO)
                                    {
                                        if (item.ID_TIPO_RECURSO == resRepetidos[i].ID_TIPO_RECURSO)
                                        {
                                            TIPO_RECURSO _TIPO_RECURSO = new TIPO_RECURSO();

                                            RESERVA_TIPO_RECURSO _RESERVA_TIPO_RECURSO = new RESERVA_TIPO_RECURSO();
                                            _RESERVA_TIPO_RECURSO.ID_RESERVA = item.ID_RESERVA;
                                            _RESERVA_TIPO_RECURSO.ID_TIPO_RECURSO = item.ID_TIPO_RECURSO;

                                            _TIPO_RECURSO.BAJA = item.TIPO_RECURSO.BAJA;
                                            _TIPO_RECURSO.DESC_TIPO_RECURSO = item.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                            _TIPO_RECURSO.ID_TIPO_RECURSO = item.TIPO_RECURSO.ID_TIPO_RECURSO;
                                            _TIPO_RECURSO.DESC_TIPO_RECURSO = item.TIPO_RECURSO.DESC_TIPO_RECURSO;

                                            _RESERVA_TIPO_RECURSO.TIPO_RECURSO = _TIPO_RECURSO;

                                            listaRecursosQuitados.Add(_RESERVA_TIPO_RECURSO);
                                            listaRecursosNuevos.Add(_RESERVA_TIPO_RECURSO);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion

                        // Only removed resources are mapped to data rows; the added ones are
                        // passed on as entities.
                        if (listaRecursosQuitados.Count > 0)
                        {
                            for (int i = 0; i < listaRecursosQuitados.Count; i++)
                            {
                                ListaTipoRecursoMapeada.Add(new MapeadorReservaTipoRecurso().cargaReservaTipoRecurso(listaRecursosQuitados[i]));
                            }
                        }


                        if (listaRecursosQuitados.Count() > 0 || listaRecursosNuevos.Count() > 0) { Registro.ID_RESERVA = ID_RESERVA; }
                        // Single throws unless exactly one room has the requested id, and the
                        // general catch wraps that error. Assigning the entity moves the
                        // reservation to that room.
                        Registro.SALA = db.SALA.Single(s => s.ID_SALA == ID_SALA);
                        // Every scalar column is overwritten from the request, including the
                        // creation date and creator. The request must therefore carry their stored
                        // values to keep them.
                        Registro.DIA_MES = DIA_MES;
                        Registro.DIAS_SEMANA_FR = DIAS_SEMANA_FR;
                        Registro.DIAS_SEMANA_MO = DIAS_SEMANA_MO;
                        Registro.DIAS_SEMANA_SA = DIAS_SEMANA_SA;
                        Registro.DIAS_SEMANA_SU = DIAS_SEMANA_SU;
                        Registro.DIAS_SEMANA_TH = DIAS_SEMANA_TH;
                        Registro.DIAS_SEMANA_TU = DIAS_SEMANA_TU;
                        Registro.DIAS_SEMANA_WE = DIAS_SEMANA_WE;
                        Registro.EMAIL_PETICIONARIO = EMAIL_PETICIONARIO;
                        Registro.NOMBRE_PETICIONARIO = NOMBRE_PETICIONARIO;
                        Registro.EMAIL_SOLICITANTE = EMAIL_SOLICITANTE;
                        Registro.NOMBRE_SOLICITANTE = NOMBRE_SOLICITANTE;
                        Registro.FECHA_FIN = FECHA_FIN;
                        Registro.FECHA_INI = FECHA_INI;
                        Registro.HORA_FIN = HORA_FIN;
                        Registro.HORA_INI = HORA_INI;
                        Registro.INTERVALO = INTERVALO;
                        Registro.TIPO_FRECUENCIA = TIPO_FRECUENCIA;
                        Registro.DESCRIPCION = DESCRIPCION;
                        Registro.OBSERVACIONES = OBSERVACIONES;
                        Registro.ORDEN_MES = ORDEN_MES;
                        Registro.REPETICIONES = REPETICIONES;
                        Registro.FECHA_CREACION = FECHA_CREACION;
                        Registro.FECHA_MODIFICACION = FECHA_MODIFICACION;
                        Registro.USUARIO_CREADOR = USUARIO_CREADOR;
                        Registro.USUARIO_MODIFICACION = USUARIO_MODIFICACION;

                        // Resource rows are replaced wholesale. Every stored row of the
                        // reservation is queued for deletion, and one new row per requested
                        // resource is queued for insertion. Nothing reaches the database until
                        // SubmitChanges.
                        IQueryable<RESERVA_TIPO_RECURSO> tiposre = db.RESERVA_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                        db.RESERVA_TIPO_RECURSO.DeleteAllOnSubmit(tiposre);

                        if (this.RESERVA_TIPO_RECURSO != null)
                        {
                            for (int i = 0; i <= this.RESERVA_TIPO_RECURSO.Count - 1; i++)
                            {
                                RESERVA_TIPO_RECURSO ResReTi = new RESERVA_TIPO_RECURSO();
                                ResReTi.ID_RESERVA = ID_RESERVA;
                                ResReTi.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[i].ID_TIPO_RECURSO;

                                db.RESERVA_TIPO_RECURSO.InsertOnSubmit(ResReTi);
                            }
                        }

                        // By default this query covers every convocation of the reservation.
                        IQueryable<RESERVA_CONVOCATORIA> conv = db.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                        // When the requested convocation id already exists for this reservation,
                        // the stored convocation is kept. Otherwise all are deleted and a fresh
                        // one with a new GUID is attached. The same GUID is copied onto the
                        // request's convocation.
                        if (this.RESERVA_CONVOCATORIA != null)
                        {
                            conv = db.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == ID_RESERVA && registros.ID_CONVOCATORIA == this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA);

                            if (conv.Count() == 0)
                            {
                                conv = db.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                                db.RESERVA_CONVOCATORIA.DeleteAllOnSubmit(conv);

                                Registro.RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA();
                                this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = Guid.NewGuid().ToString();

                                Registro.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA;
                            }

                        }
                        else
                        {
                            // With no convocation in the request, all stored convocations are
                            // queued for deletion and Registro's reference is cleared.
                            if (conv != null) // si en la peticion no mando Convocatoria Borro
                            {
                                db.RESERVA_CONVOCATORIA.DeleteAllOnSubmit(conv);
                                Registro.RESERVA_CONVOCATORIA = null;
                            }
                            else
                            {
                                Registro.RESERVA_CONVOCATORIA = null;
                            }
                        }

                        // All stored attendee rows are deleted and rebuilt from the request with
                        // lowercased emails. A null requested email makes ToLower throw, which the
                        // general catch wraps. Because stored emails end up lowercased, the exact
                        // diff above treats a requested "A@x" against a stored "a@x" as one
                        // removal plus one addition.
                        IQueryable<RESERVA_CONVOCATORIA_ASISTENTE> convasi = db.RESERVA_CONVOCATORIA_ASISTENTE.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                        db.RESERVA_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(convasi);

                        if (this.RESERVA_CONVOCATORIA != null)
                        {
                            if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                            {
                                for (int i = 0; i <= this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count - 1; i++)
                                {
                                    RESERVA_CONVOCATORIA_ASISTENTE ResReConAsi = new RESERVA_CONVOCATORIA_ASISTENTE();

                                    ResReConAsi.ID_RESERVA = ID_RESERVA;
                                    ResReConAsi.EMAIL_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[i].EMAIL_ASISTENTE.ToLower();
                                    ResReConAsi.NOMBRE_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[i].NOMBRE_ASISTENTE;

                                    db.RESERVA_CONVOCATORIA_ASISTENTE.InsertOnSubmit(ResReConAsi);
                                }
                            }
                        }

                        // All stored repetitions are deleted, and the requested ones are
                        // re-created below with fresh numbering.
                        IQueryable<RESERVA_REPETICION> repes = db.RESERVA_REPETICION.Where(registros => registros.ID_RESERVA == ID_RESERVA);

                        db.RESERVA_REPETICION.DeleteAllOnSubmit(repes);

                        if (this.RESERVA_REPETICION != null)
                        {
                            // The first requested repetition's state as it came, before the loop
                            // below sets it to pending.
                            string estadoPrimeraSolicitada = this.RESERVA_REPETICION.Select(repeticion => repeticion.ESTADO.ToString().ToLower()).FirstOrDefault();
                            // Only repetitions dated today or later, by local date, are
                            // re-created. ID_REPETICION is the request index plus one, so skipped
                            // dates leave gaps. Example: requested [yesterday, tomorrow, next
                            // week] become repetitions 2 and 3.
                            for (int i = 0; i <= this.RESERVA_REPETICION.Count - 1; i++)
                            {
                                if (this.RESERVA_REPETICION[i].FECHA.Date >= DateTime.Now.Date)
                                {
                                    RESERVA_REPETICION ResRepe = new RESERVA_REPETICION();

                                    ResRepe.ID_RESERVA = ID_RESERVA;
                                    ResRepe.ID_REPETICION = i + 1;
                                    ResRepe.ID_SALA = this.RESERVA_REPETICION[i].ID_SALA;
                                    ResRepe.ESTADO = this.RESERVA_REPETICION[i].ESTADO;
                                    ResRepe.FECHA = this.RESERVA_REPETICION[i].FECHA;
                                    ResRepe.HORA_INI = HORA_INI;
                                    ResRepe.HORA_FIN = HORA_FIN;
                                    // The requested repetition takes the same hours, so the mails
                                    // sent after the commit show the hours saved.
                                    this.RESERVA_REPETICION[i].HORA_INI = HORA_INI;
                                    this.RESERVA_REPETICION[i].HORA_FIN = HORA_FIN;

                                    // Without an approver, every kept repetition is saved as A.
                                    // With one, a modification makes it P in both the saved row
                                    // and the request; with no modification, the state is kept as
                                    // sent.
                                    if (!ReservaConAprobador)
                                    {
                                        ResRepe.ESTADO = 'A';
                                    }
                                    else
                                    {
                                        if (blnCambioUnaPropiedadOCalnceladaODesbloqueada)
                                        {
                                            ResRepe.ESTADO = 'P';
                                            this.RESERVA_REPETICION[i].ESTADO = 'P';

                                            // Compares the first repetition in Registro's
                                            // collection with the first requested state. Both a
                                            // sets the resources flag, both c sets the creation
                                            // flag, and stored a with requested p sets the
                                            // attendees flag. First throws if Registro holds no
                                            // repetition.
                                            if (Registro.RESERVA_REPETICION.First().ESTADO.ToString().ToLower() == "a" && estadoPrimeraSolicitada == "a")
                                            {
                                                SecambiaronLosRecursosDesdeUnaReservaAprobadaVigenteYEmailDiferente = true;
                                            }
                                            else if (Registro.RESERVA_REPETICION.First().ESTADO.ToString().ToLower() == "c" && estadoPrimeraSolicitada == "c")
                                            {
                                                todaslasRepeticionesModificadasCreacionReserva = true;
                                            }
                                            else
                                            {
                                                SecambiaronAsistentesDesdeUnaReservaAprobadaVigenteYEmailDiferente = true;
                                            }
                                        }
                                    }

                                    db.RESERVA_REPETICION.InsertOnSubmit(ResRepe);

                                    // On each pass, the repetition resource rows of the whole
                                    // reservation are queued for deletion. Then one row per
                                    // requested resource is added under this repetition's number.
                                    IQueryable<RESERVA_REPETICION_TIPO_RECURSO> repetiposre = db.RESERVA_REPETICION_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                                    db.RESERVA_REPETICION_TIPO_RECURSO.DeleteAllOnSubmit(repetiposre);


                                    if (this.RESERVA_TIPO_RECURSO != null)
                                    {
                                        for (int j = 0; j <= this.RESERVA_TIPO_RECURSO.Count - 1; j++)
                                        {
                                            RESERVA_REPETICION_TIPO_RECURSO ResReRepTi = new RESERVA_REPETICION_TIPO_RECURSO();
                                            ResReRepTi.ID_RESERVA = ID_RESERVA;
                                            ResReRepTi.ID_REPETICION = ResRepe.ID_REPETICION;
                                            ResReRepTi.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[j].ID_TIPO_RECURSO;

                                            db.RESERVA_REPETICION_TIPO_RECURSO.InsertOnSubmit(ResReRepTi);
                                        }
                                    }

                                    // Per-repetition attendees follow the same replace pattern,
                                    // copying the reservation-level attendee list with lowercased
                                    // emails into each kept repetition.
                                    IQueryable<RESERVA_REPETICION_CONVOCATORIA_ASISTENTE> repeconasi = db.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(registros => registros.ID_RESERVA == ID_RESERVA);
                                    db.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(repeconasi);

                                    if (this.RESERVA_CONVOCATORIA != null)
                                    {
                                        if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                                        {
                                            for (int j = 0; j <= this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count - 1; j++)
                                            {
                                                RESERVA_REPETICION_CONVOCATORIA_ASISTENTE ResReRepConAsis = new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE();
                                                ResReRepConAsis.ID_RESERVA = ID_RESERVA;
                                                ResReRepConAsis.ID_REPETICION = ResRepe.ID_REPETICION;
                                                ResReRepConAsis.EMAIL_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[j].EMAIL_ASISTENTE.ToLower();
                                                ResReRepConAsis.NOMBRE_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[j].NOMBRE_ASISTENTE;

                                                db.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.InsertOnSubmit(ResReRepConAsis);
                                            }
                                        }
                                    }
                                }
                            }
                            // The SQL issued by SubmitChanges is captured in this writer. On the
                            // update path the queued changes are submitted only here, inside the
                            // check for requested repetitions.
                            StringWriter log = new StringWriter();
                            db.Log = log;
                            db.SubmitChanges();
                        }
                    }
                    else
                    {
                        // Insert path: a new RESERVA is built from the request values, with the
                        // room set by ID_SALA rather than by entity as on update.
                        RESERVA Nueva = new RESERVA();
                        Nueva.ID_RESERVA = ID_RESERVA;
                        Nueva.ID_SALA = ID_SALA;
                        Nueva.DIA_MES = DIA_MES;
                        Nueva.DIAS_SEMANA_FR = DIAS_SEMANA_FR;
                        Nueva.DIAS_SEMANA_MO = DIAS_SEMANA_MO;
                        Nueva.DIAS_SEMANA_SA = DIAS_SEMANA_SA;
                        Nueva.DIAS_SEMANA_SU = DIAS_SEMANA_SU;
                        Nueva.DIAS_SEMANA_TH = DIAS_SEMANA_TH;
                        Nueva.DIAS_SEMANA_TU = DIAS_SEMANA_TU;
                        Nueva.DIAS_SEMANA_WE = DIAS_SEMANA_WE;
                        Nueva.EMAIL_PETICIONARIO = EMAIL_PETICIONARIO;
                        Nueva.NOMBRE_PETICIONARIO = NOMBRE_PETICIONARIO;
                        Nueva.EMAIL_SOLICITANTE = EMAIL_SOLICITANTE;
                        Nueva.NOMBRE_SOLICITANTE = NOMBRE_SOLICITANTE;
                        Nueva.FECHA_FIN = FECHA_FIN;
                        Nueva.FECHA_INI = FECHA_INI;
                        Nueva.HORA_FIN = HORA_FIN;
                        Nueva.HORA_INI = HORA_INI;
                        Nueva.INTERVALO = INTERVALO;
                        Nueva.DESCRIPCION = DESCRIPCION;
                        Nueva.OBSERVACIONES = OBSERVACIONES;
                        Nueva.ORDEN_MES = ORDEN_MES;
                        Nueva.TIPO_FRECUENCIA = TIPO_FRECUENCIA;
                        Nueva.REPETICIONES = REPETICIONES;
                        // The request's resource collection is assigned to the new record before
                        // the loop below adds rows carrying this ID_RESERVA.
                        Nueva.RESERVA_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO;
                        Nueva.USUARIO_CREADOR = USUARIO_CREADOR;
                        Nueva.USUARIO_MODIFICACION = USUARIO_MODIFICACION;
                        Nueva.FECHA_CREACION = FECHA_CREACION;
                        Nueva.FECHA_MODIFICACION = FECHA_MODIFICACION;

                        

                        if (this.RESERVA_TIPO_RECURSO != null)
                        {
                            // Snapshot of the requested resources for the notification helpers,
                            // taken before the loop adds to the new record's collection.
                            listaRecursosNuevos = this.RESERVA_TIPO_RECURSO.ToList();
                            for (int i = 0; i <= this.RESERVA_TIPO_RECURSO.Count - 1; i++)
                            {
                                RESERVA_TIPO_RECURSO Nuevo = new RESERVA_TIPO_RECURSO();
                                Nuevo.ID_RESERVA = ID_RESERVA;
                                Nuevo.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[i].ID_TIPO_RECURSO;
                                Nueva.RESERVA_TIPO_RECURSO.Add(Nuevo);
                            }
                        }

                        // A convocation is created only when the request has one with an attendee
                        // list, and its new GUID is written back to the request as well.
                        if (this.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                        {
                            this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = Guid.NewGuid().ToString();
                            Nueva.RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA();
                            Nueva.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA;
                            Nueva.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE;
                        }

                        // Uses the same today-or-later filter and index-plus-one numbering as the
                        // update path. The state becomes A when no approval is needed and P
                        // otherwise, whatever was requested.
                        for (int i = 0; i <= this.RESERVA_REPETICION.Count - 1; i++)
                        {
                            if (this.RESERVA_REPETICION[i].FECHA.Date >= DateTime.Now.Date)
                            {
                                RESERVA_REPETICION Rep = new RESERVA_REPETICION();
                                Rep.ID_RESERVA = ID_RESERVA;
                                Rep.ID_REPETICION = i + 1;
                                Rep.ID_SALA = this.RESERVA_REPETICION[i].ID_SALA;
                                Rep.ESTADO = this.RESERVA_REPETICION[i].ESTADO;
                                Rep.FECHA = this.RESERVA_REPETICION[i].FECHA;
                                Rep.HORA_INI = HORA_INI;
                                Rep.HORA_FIN = HORA_FIN;

                                Rep.ESTADO = !ReservaConAprobador ? 'A' : 'P';

                                Nueva.RESERVA_REPETICION.Add(Rep);

                                // Each kept repetition gets one resource row per resource in the
                                // new record's collection.
                                if (Nueva.RESERVA_TIPO_RECURSO != null)
                                {
                                    for (int j = 0; j <= Nueva.RESERVA_TIPO_RECURSO.Count - 1; j++)
                                    {
                                        RESERVA_REPETICION_TIPO_RECURSO ReRepTi = new RESERVA_REPETICION_TIPO_RECURSO();
                                        ReRepTi.ID_RESERVA = ID_RESERVA;
                                        ReRepTi.ID_REPETICION = Rep.ID_REPETICION;
                                        ReRepTi.ID_TIPO_RECURSO = Nueva.RESERVA_TIPO_RECURSO[j].ID_TIPO_RECURSO;

                                        Rep.RESERVA_REPETICION_TIPO_RECURSO.Add(ReRepTi);
                                    }

                                }

                                // Per-repetition attendees are copied from the requested
                                // repetition's own list. This happens only when the new record has
                                // a convocation and the request's convocation has a repetition
                                // attendee list.
                                if (Nueva.RESERVA_CONVOCATORIA != null)
                                {
                                    if (this.RESERVA_CONVOCATORIA.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null)
                                    {
                                        Rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE = this.RESERVA_REPETICION[i].RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
                                    }
                                }
                            }
                        }

                        // Exactly one of the two insert flags is set here, so the final no-flag
                        // block further down is never reached after an insert.
                        if (!ReservaConAprobador)
                        {
                            TodaslasRepeticionesCreadasDesdeEmisorASalaReservaAprobable = true;
                        }
                        else
                        {
                            TodaslasRepeticionesModificadasDesdeEmisorASalaAprobada = true;
                        }

                        db.RESERVA.InsertOnSubmit(Nueva);

                        StringWriter log = new StringWriter();
                        db.Log = log;
                        db.SubmitChanges();

                        // The saved collections and id replace the request's, so the helpers below
                        // read the entities that were just stored.
                        RESERVA_CONVOCATORIA = Nueva.RESERVA_CONVOCATORIA != null ? Nueva.RESERVA_CONVOCATORIA : null;
                        RESERVA_REPETICION = Nueva.RESERVA_REPETICION;
                        RESERVA_TIPO_RECURSO = Nueva.RESERVA_TIPO_RECURSO != null ? Nueva.RESERVA_TIPO_RECURSO : null;

                        ID_RESERVA = Nueva.ID_RESERVA;
                    }

                    // Complete followed by Dispose commits. Setting the variable to null stops
                    // finally from disposing it again. Every helper runs after this point, so a
                    // helper failure cannot undo the save, although it still reaches the caller as
                    // an exception through the catch blocks.
                    transaccion.Complete();
                    transaccion.Dispose();
                    transaccion = null;

                    // Summary values for the helpers: whether a convocation remains, whether there
                    // is more than one repetition, and whether any resource remains.
                    var quedanConvocatorias = this.RESERVA_CONVOCATORIA != null;
                    var esRepetida = this.RESERVA_REPETICION.Count > 1;
                    var quedanRecursos = this.RESERVA_TIPO_RECURSO.Count > 0;


                    // Without an approver, a new reservation goes to
                    // Inserta_Reserva_Sin_Aprobador. An update with a room, date or hour change
                    // goes to Modifica_ReservaConDato and Controla_CambiosConDato.
                    if (!ReservaConAprobador) // RESERVA APROBABLE
                    {
                        if (TodaslasRepeticionesCreadasDesdeEmisorASalaReservaAprobable)
                        {
                            Inserta_Reserva_Sin_Aprobador(this, quedanConvocatorias, esRepetida, quedanRecursos);
                        }
                        else
                        {
                            if (todaslasRepeticionesModificadas)
                            {
                                Modifica_ReservaConDato(this, reservaAntigua, quedanRecursos, ReservaConAprobador, true);
                                Controla_CambiosConDato(ListaMapeadoConvocatoriaAsistenteModificacion, listaAsistentesNuevos, listaAsistentesOriginales, listaRecursosNuevos, ListaTipoRecursoMapeada, reservaAntigua, true);
                            }
                        }
                    }
                    else // RESERVA SLA APROBADA VIGENTE
                    {
                        // With an approver, new reservations and changes where both first states
                        // were c call EnviaMailResponsableSala once per saved repetition.
                        if (todaslasRepeticionesModificadasCreacionReserva || TodaslasRepeticionesModificadasDesdeEmisorASalaAprobada)
                        {
                            foreach (RESERVA_REPETICION item in this.RESERVA_REPETICION)
                            {
                                EnviaMailResponsableSala(item);
                            }
                        }

                        // Both first states a: Modifica_ReservaConDato runs, followed by
                        // Controla_CambiosConDato with the attendee and resource diffs.
                        if (SecambiaronLosRecursosDesdeUnaReservaAprobadaVigenteYEmailDiferente)
                        {
                            Modifica_ReservaConDato(this, reservaAntigua, quedanRecursos, ReservaConAprobador, true);
                            Controla_CambiosConDato(ListaMapeadoConvocatoriaAsistenteModificacion, listaAsistentesNuevos, listaAsistentesOriginales, listaRecursosNuevos, ListaTipoRecursoMapeada, reservaAntigua, true);
                        }

                        // Mixed first states: only Modifica_ReservaConDato runs.
                        if (SecambiaronAsistentesDesdeUnaReservaAprobadaVigenteYEmailDiferente)
                        {
                            Modifica_ReservaConDato(this, reservaAntigua, quedanRecursos, ReservaConAprobador, true);
                        }
                    }

                    // Reached only on update with no flag set. That happens with no approver and
                    // no room, date or hour change; with an approver and no change at all; or with
                    // an approver when no repetition was dated today or later.
                    if (!todaslasRepeticionesModificadas && !SecambiaronAsistentesDesdeUnaReservaAprobadaVigenteYEmailDiferente && !SecambiaronLosRecursosDesdeUnaReservaAprobadaVigenteYEmailDiferente && !todaslasRepeticionesModificadasCreacionReserva && !todaslasRepeticionesModificadasCreacionReserva && !TodaslasRepeticionesCreadasDesdeEmisorASalaReservaAprobable && !TodaslasRepeticionesModificadasDesdeEmisorASalaAprobada)
                    {
                        // If the requester changed, the old requester's cancellation helper runs
                        // once per stored repetition from the snapshot. Then EnviaMailSolicitante
                        // runs once per saved repetition.
                        if (reservaAntigua != null) // CAMBIO SOLO SE MODIFICO EL EMAIL de reserva
                        {
                            if (EMAIL_SOLICITANTE != reservaAntigua.EMAIL_SOLICITANTE)
                            {
                                for (int i = 0; i < reservaAntigua.RESERVA_REPETICION.Count(); i++)
                                {
                                    EnviaMailSolicitanteCanceladaConDato(reservaAntigua, reservaAntigua.RESERVA_REPETICION[i].ID_REPETICION, false, false);
                                }

                                for (int i = 0; i < RESERVA_REPETICION.Count(); i++)
                                {
                                    EnviaMailSolicitante(RESERVA_REPETICION[i]); //Email AL USUARIO SOLICIANTE AGENDADO     
                                }
                            }
                        }

                        // The change helper runs in this branch whatever the email comparison
                        // gave, receiving the diff lists and snapshot built before the save.
                        Controla_CambiosConDato(ListaMapeadoConvocatoriaAsistenteModificacion, listaAsistentesNuevos, listaAsistentesOriginales, listaRecursosNuevos, ListaTipoRecursoMapeada, reservaAntigua, true);
                    }
                }//fin Validar
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // SQL Server error numbers map to resource messages: 547 is a constraint conflict,
                // and 2627 and 2601 are duplicate-key errors. Any other SqlException is wrapped
                // with the method name and its message.
                if (ex.Number == 547)
                    throw new BusinessException(Resource.Err_547_Grabar);

                if (ex.Number == 2627)
                    throw new BusinessException(Resource.Err_2627);

                if (ex.Number == 2601)
                    throw new BusinessException(Resource.Err_2601_Mail);

                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". " + ex.Message, ex);
            }
            catch (BusinessException exb)
            {
                // Rethrown here so that business errors raised inside the try, such as from
                // Validar or a helper, are not wrapped by the general catch below.
                throw exb;
            }
            catch (Exception ex)
            {
                // Any other failure, such as Single finding no room or a null requested email, is
                // wrapped with the method name, keeping the original as the inner exception.
                throw new Exception(Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
            finally
            {
                // The variable is still non-null only when Complete was not reached. Disposing it
                // then rolls back everything written under the scope.
                if (transaccion != null)
                {
                    transaccion.Dispose();
                }
            }
        }
    }
    #endregion
}
