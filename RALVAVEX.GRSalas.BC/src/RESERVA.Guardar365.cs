/*
 * Saves a room booking in two stages: a synchronous Graph request that books the room, then a LINQ
 * to SQL write through one DataLinqDataContext. That write either rewrites the stored RESERVA row
 * and all its child rows, or inserts a new booking with its children. On the update path the
 * stored booking is first mapped into a DatoReserva. The room, date, hour, requester, attendee and
 * resource differences are then gathered into the control lists and boolean flags declared at the
 * top of the method. Those flags, together with blnReglas, pick which notification methods run
 * after the submit. SQL Server key errors become BusinessException messages, and other failures
 * are wrapped with the method name.
 */
namespace RALVAVEX.GRSalas.BC
{
    using System;
    using System.Collections.Generic;

    using System.Configuration;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;


    public partial class RESERVA
    {

        /// <summary>
        /// Saves this booking. It first books the room through Graph and then either updates the
        /// stored booking with the same ID_RESERVA or stores a new one. The differences against the
        /// stored copy decide who is notified afterwards. Nothing happens when Validar rejects the
        /// booking.
        /// </summary>
        public void Guardar365(List<RALVAVEX.GraphService.dto.AsistenteDTO> _ASISTENTES365, string _MAIL_SOLICITANTE, 
            DTO.ConfiguracionGraphDTO configuracionGraph,
            string PASS_CUENTA, string PASS_CUENTA2, string LOGIN_CUENTA, 
            string DESC_SALA, string IdEvent, 
            string DescSalaOriginal, bool isOnlineMeeting)
        {
            // These flags are written during the database work and read only at the end to choose
            // the notifications: blnControlFecha marks a room, date or hour change, blnReglas a
            // room whose responsible person is not the requester, and the correo and bln flags
            // each select one group of mails.
            bool blnControlFecha = false;
            bool correoWarning = false;
            bool correoError = false;
            bool correoPeticionarioWarning = false;
            bool blnConvocados = false;
            bool blnReglas = false;
            bool blnReservaOriginal = false;
            bool blnConvocadosOriginal = false;
            // controlModificarConvocado and controlModificarRecurso collect mapped Dato entries
            // for the attendees and resources reported as affected; they start empty, so a path
            // that finds nothing to report passes empty lists to the change notifications.
            List<DatoReservaConvocatoriaAsistente> controlModificarConvocado = new List<DatoReservaConvocatoriaAsistente>();
            // These lists stay null until a stored booking is found; of them, only recursosNuevos
            // is filled on the insert path, and only when RESERVA_TIPO_RECURSO is not null.
            List<RESERVA_CONVOCATORIA_ASISTENTE> quitarAsistentes = null, asistentesNuevos = null, asistentesOriginales = null;
            List<RESERVA_TIPO_RECURSO> recursosNuevos = null, recursosQuitados = null;
            List<DatoReservaTipoRecurso> controlModificarRecurso = new List<DatoReservaTipoRecurso>();
            List<RESERVA_TIPO_RECURSO> recursosMantenidos = null;

            GraphService.ClienteGraph clienteGraph = new GraphService.ClienteGraph(configuracionGraph);                        
            List<RALVAVEX.GraphService.dto.AsistenteDTO> _lstAsistentes = new List<GraphService.dto.AsistenteDTO>();

            if (this.RESERVA_CONVOCATORIA != null)
            {
                int CountRESERVA_CONVOCATORIA = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count;
                if (CountRESERVA_CONVOCATORIA > 0)
                {
                    for (int itCONVOCATORIA = 0; itCONVOCATORIA < CountRESERVA_CONVOCATORIA; itCONVOCATORIA++)
                    {
                        RALVAVEX.GraphService.dto.AsistenteDTO _dto = new RALVAVEX.GraphService.dto.AsistenteDTO();
                        _dto.EMAIL_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[itCONVOCATORIA].EMAIL_ASISTENTE;
                        _dto.NOMBRE_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[itCONVOCATORIA].NOMBRE_ASISTENTE;
                        _lstAsistentes.Add(_dto);
                    }
                }
            }

            // The Graph request DTO is filled entirely from this instance and the arguments before
            // the database is opened, so the Graph call sees the incoming values, not the stored
            // ones.
            GraphService.dto.ReservasDTO _dtoReg = new RALVAVEX.GraphService.dto.ReservasDTO();
            _dtoReg.isOnlineMeeting = isOnlineMeeting;
            _dtoReg.DescSalaOriginal = DescSalaOriginal;
            _dtoReg.Descripcion = DESCRIPCION;
            _dtoReg.Email_Solicitante = _MAIL_SOLICITANTE;
            _dtoReg.Observaciones = OBSERVACIONES;
            _dtoReg.PassCuenta = PASS_CUENTA;
            _dtoReg.PassCuenta2 = PASS_CUENTA2;
            _dtoReg.Solicitante = NOMBRE_PETICIONARIO;
            _dtoReg.LoginCuenta = LOGIN_CUENTA;
            // Min_Ini and Min_Fin join the date in yyyy-MM-dd form, a literal T and the hour's
            // ToString text, giving an ISO 8601 style local date-time with no offset; the exact
            // time part depends on how the hour type renders itself.
            string _fecha_ini = FECHA_INI.ToString("yyyy-MM-dd");
            _fecha_ini = _fecha_ini + "T" + HORA_INI.ToString();
            _dtoReg.Min_Ini = _fecha_ini;
            string _fecha_fin = FECHA_FIN.ToString("yyyy-MM-dd");
            _fecha_fin = _fecha_fin + "T" + HORA_FIN.ToString();
            _dtoReg.Min_Fin = _fecha_fin;
            _dtoReg.Hora_Ini = HORA_INI.ToString();
            _dtoReg.Hora_Fin = HORA_FIN.ToString();
            // INTERVALO is nullable, as its Value read below shows; a lifted comparison with null
            // is false, so a null, zero or negative interval sends a single non-recurring event.
            if (INTERVALO >= 1)
            {
                GraphService.dto.PatronRecurrenciaDTO patronRecurrencia = new RALVAVEX.GraphService.dto.PatronRecurrenciaDTO();
                // tipo is the plain ToString text of TIPO_FRECUENCIA, passed to Graph unchanged.
                patronRecurrencia.tipo = TIPO_FRECUENCIA.ToString();
                // numeroRepeticiones counts every incoming repetition, past ones included, even
                // though the database steps below store only those dated today or later.
                patronRecurrencia.numeroRepeticiones = RESERVA_REPETICION.Count;
                patronRecurrencia.interval = INTERVALO.Value;
                patronRecurrencia.daysOfWeek = new List<String>();
                // Each weekday flag equal to true adds its English day name, in Monday-to-Sunday
                // order; for example MO and WE set gives the list Monday, Wednesday.
                if (DIAS_SEMANA_MO == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Monday");
                }
                if (DIAS_SEMANA_TU == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Tuesday");
                }
                if (DIAS_SEMANA_WE == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Wednesday");
                }
                if (DIAS_SEMANA_TH == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Thrusday");
                }
                if (DIAS_SEMANA_FR == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Friday");
                }
                if (DIAS_SEMANA_SA == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Saturday");
                }
                if (DIAS_SEMANA_SU == true)
                {
                    patronRecurrencia.daysOfWeek.Add("Sunday");
                }

                // With DIA_MES null, DiaMes keeps the default value of the DTO.
                if (DIA_MES != null)
                {
                    patronRecurrencia.DiaMes = DIA_MES.Value;
                }

                _dtoReg.Recurrencia = true;
                _dtoReg.patronRecurrencia = patronRecurrencia;
            }
            else
            {
                _dtoReg.Recurrencia = false;
            }

            // Stays null on the insert path; on the update path it holds the mapped stored booking
            // and is passed to the notification methods as the prior state.
            DatoReserva datoReservaOriginal = null;

            try
            {
                // One context, opened on the conex connection string, serves Validar, the lookups
                // and every queued change, so all deletes and inserts of one path go out in a
                // single SubmitChanges.
                DataLinqDataContext _ctx = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                // Validar receives this same context, so it reads the stored data before any
                // change of this method is queued.
                if (Validar(true, _ctx))
                {

                    try
                    {
                        // GetAwaiter().GetResult() blocks until Graph answers and rethrows its
                        // exception directly, not as an AggregateException; the room is booked in
                        // Graph and the room owner mailed before any database row is touched, so a
                        // failure here leaves the database as it was.
                        clienteGraph.SolicitarReservaSala(DESC_SALA, SALA.CUENTA_OFFICE, _ASISTENTES365, _dtoReg, IdEvent).GetAwaiter().GetResult();
                        EnviaMailResponsableSala365(_dtoReg, DESC_SALA, SALA.CUENTA_OFFICE);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }

                    // blnReglas is true only when the room has a responsible e-mail that differs
                    // from the requester's after trimming and lowercasing; when the requester is
                    // the responsible person, the booking follows the no-rules path. It decides
                    // between states 'A' and 'P' for repetitions and between the two notification
                    // branches at the end.
                    blnReglas = !string.IsNullOrEmpty(SALA.EMAIL_RESPONSABLE) && SALA.EMAIL_RESPONSABLE.Trim().ToLower() != EMAIL_SOLICITANTE.Trim().ToLower();

                    // A stored row with this ID_RESERVA takes the update path below; no row takes
                    // the insert path in the else branch.
                    RESERVA Registro = _ctx.RESERVA.Where(registros => registros.ID_RESERVA == this.ID_RESERVA).FirstOrDefault();

                    if (Registro != null)
                    {
                        // Mapped before any field of Registro is overwritten, so
                        // datoReservaOriginal is built from the booking as stored.
                        datoReservaOriginal = (new MapeadorReserva()).Mapear(Registro);

                        // Created empty here so the Count checks and Add calls below never meet
                        // null on the update path.
                        recursosMantenidos = new List<RESERVA_TIPO_RECURSO>();
                        recursosNuevos = new List<RESERVA_TIPO_RECURSO>();
                        asistentesNuevos = new List<RESERVA_CONVOCATORIA_ASISTENTE>();
                        quitarAsistentes = new List<RESERVA_CONVOCATORIA_ASISTENTE>();
                        asistentesOriginales = new List<RESERVA_CONVOCATORIA_ASISTENTE>();
                        recursosQuitados = new List<RESERVA_TIPO_RECURSO>();

                        // The stored room is found through Registro.ID_SALA; comparing its ID with
                        // this.ID_SALA detects a room change.
                        SALA salaOriginal = _ctx.SALA.Where(registros => registros.ID_SALA == Registro.ID_SALA).FirstOrDefault();

                        // A change of room, start or end date, or start or end hour sets
                        // blnControlFecha; without rules it also sets correoError, which later
                        // triggers the change mails.
                        if (blnReglas == false)
                        {
                            blnControlFecha = salaOriginal.ID_SALA != this.ID_SALA || Registro.FECHA_INI != this.FECHA_INI || Registro.FECHA_FIN != this.FECHA_FIN || Registro.HORA_INI != this.HORA_INI || Registro.HORA_FIN != this.HORA_FIN;
                            correoError = blnControlFecha;
                        }
                        else
                        {
                            // With rules, a change of requester e-mail, compared exactly, also
                            // marks the booking as changed, which later forces its saved
                            // repetitions to 'P'.
                            blnControlFecha = salaOriginal.ID_SALA != this.ID_SALA || Registro.FECHA_INI != this.FECHA_INI || Registro.FECHA_FIN != this.FECHA_FIN || Registro.HORA_INI != this.HORA_INI || Registro.HORA_FIN != this.HORA_FIN || Registro.EMAIL_SOLICITANTE != this.EMAIL_SOLICITANTE;
                        }

                        // Attendees are matched by EMAIL_ASISTENTE with exact, case-sensitive
                        // string equality. If both sides have attendees, the set difference is
                        // taken both ways. If one side is empty, all stored ones are removed or
                        // all incoming ones are new. If only the stored booking has a
                        // convocatoria, all its attendees are removed; if only the incoming one
                        // has it, all its attendees are new.
                        if (this.RESERVA_CONVOCATORIA != null && Registro.RESERVA_CONVOCATORIA != null)
                        {
                            if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                            {
                                if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                                {

                                    // Example: stored attendees a and b with incoming b and c give
                                    // quitarAsistentes containing a here and asistentesNuevos
                                    // containing c below.
                                    quitarAsistentes = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE
                                        .Where(asistentesBBDD =>
                                        !this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(nuevosAsistentes => nuevosAsistentes.EMAIL_ASISTENTE)
                                        .Contains(asistentesBBDD.EMAIL_ASISTENTE)).ToList();

                                    // asistentesNuevos holds the newly added attendees:
                                    // incoming ones whose e-mail is not among the stored
                                    // attendees.
                                    asistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE
                                        .Where(nuevosAsistentes =>
                                        !Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(asistentesBBDD => asistentesBBDD.EMAIL_ASISTENTE)
                                        .Contains(nuevosAsistentes.EMAIL_ASISTENTE)).ToList();
                                }
                                else
                                {
                                    // When both counts are zero, neither check matches and both
                                    // lists stay empty.
                                    if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count <= 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                                    {
                                        quitarAsistentes = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                    }
                                    if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0 && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count <= 0)
                                    {
                                        asistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                                    }
                                }
                            }
                        }
                        else if (Registro.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA == null)
                        {
                            // The incoming booking has no convocatoria, so every stored attendee
                            // counts as removed.
                            if (Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                            {
                                quitarAsistentes = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                            }
                        }
                        else if (this.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
                        {
                            // Reached when nothing is stored for the convocatoria, so every
                            // incoming attendee counts as new.
                            asistentesNuevos = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.ToList();
                        }

                        // asistentesOriginales keeps every stored attendee for the notifications
                        // and stays empty when nothing is stored. When the room or time changed,
                        // or anyone was added or removed, all stored attendees are also appended
                        // to quitarAsistentes, so each of them is reported as affected, not only
                        // those taken out.
                        if (Registro.RESERVA_CONVOCATORIA != null && Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                        {
                            asistentesOriginales = Registro.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Select(asistentesBBDD => asistentesBBDD).ToList();
                            if (asistentesOriginales.Count > 0)
                            {
                                if (blnControlFecha == true || asistentesNuevos.Count() > 0 || quitarAsistentes.Count() > 0)
                                {
                                    for (int itAsistentesOriginales = 0; itAsistentesOriginales < asistentesOriginales.Count; itAsistentesOriginales++)
                                    {
                                        quitarAsistentes.Add(asistentesOriginales[itAsistentesOriginales]);
                                    }
                                }
                            }
                        }

                        // Each attendee to report is mapped into a
                        // DatoReservaConvocatoriaAsistente, the form Controla_CambiosConDato
                        // receives.
                        if (quitarAsistentes.Count > 0)
                        {
                            MapeadorReservaConvocatoriaAsistente mapeadorReservaConvocatoriaAsistente = new MapeadorReservaConvocatoriaAsistente();
                            foreach (var asistent in quitarAsistentes)
                            {
                                controlModificarConvocado.Add(mapeadorReservaConvocatoriaAsistente.cargaReservaConvocatoriaAsistente(asistent));
                            }
                        }

                        // A changed requester e-mail, compared exactly, adds the previous
                        // requester's e-mail and name as one more attendee entry, so that person
                        // is included in the list passed to the change notifications.
                        if (Registro.EMAIL_SOLICITANTE != this.EMAIL_SOLICITANTE)
                        {
                            RESERVA_CONVOCATORIA_ASISTENTE _reserva_convocatoria_asistente = new RESERVA_CONVOCATORIA_ASISTENTE();
                            _reserva_convocatoria_asistente.EMAIL_ASISTENTE = Registro.EMAIL_SOLICITANTE;
                            _reserva_convocatoria_asistente.NOMBRE_ASISTENTE = Registro.NOMBRE_SOLICITANTE;

                            MapeadorReservaConvocatoriaAsistente mapeadorReservaConvocatoriaAsistente = new MapeadorReservaConvocatoriaAsistente();
                            controlModificarConvocado.Add(mapeadorReservaConvocatoriaAsistente.cargaReservaConvocatoriaAsistente(_reserva_convocatoria_asistente));
                        }

                        // recursosNuevos takes the incoming resources whose ID_TIPO_RECURSO is not
                        // stored yet, which are the added ones. recursosQuitados, below, takes the
                        // stored resources missing from the incoming list, which are the removed
                        // ones. recursosMantenidos takes the resources present on both sides.
                        recursosNuevos = this.RESERVA_TIPO_RECURSO
                            .Where(nuevosRecursos =>
                            !Registro.RESERVA_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO)
                            .Contains(nuevosRecursos.ID_TIPO_RECURSO)).ToList();

                        recursosQuitados = Registro.RESERVA_TIPO_RECURSO
                        .Where(recursosBBDD =>
                        !this.RESERVA_TIPO_RECURSO.Select(nuevosRecursos => nuevosRecursos.ID_TIPO_RECURSO)
                        .Contains(recursosBBDD.ID_TIPO_RECURSO)).ToList();

                        recursosMantenidos = this.RESERVA_TIPO_RECURSO
                            .Where(nuevosRecursos =>
                            Registro.RESERVA_TIPO_RECURSO.Select(recursosBBDD => recursosBBDD.ID_TIPO_RECURSO)
                            .Contains(nuevosRecursos.ID_TIPO_RECURSO)).ToList();

                        // Example: stored resources 1 and 2 with incoming 2 and 3 give
                        // recursosNuevos [3], recursosQuitados [1] and recursosMantenidos [2].
                        // Because the list changed, resource 2 is rebuilt and appended to both,
                        // giving [3, 2] and [1, 2]. With the same resources and no time change,
                        // nothing is appended.
                        if (recursosMantenidos.Count > 0)
                        {
                            if (blnControlFecha == true || recursosQuitados.Count() > 0 || recursosNuevos.Count() > 0)
                            {
                                for (int itRecursosMantenidos = 0; itRecursosMantenidos < recursosMantenidos.Count; itRecursosMantenidos++)
                                {
                                    foreach (DatoReservaTipoRecurso datoReservaTipoRecurso in datoReservaOriginal.RESERVA_TIPO_RECURSO)
                                    {
                                        if (datoReservaTipoRecurso.ID_TIPO_RECURSO == recursosMantenidos[itRecursosMantenidos].ID_TIPO_RECURSO)
                                        {
                                            // The rebuilt resource is copied from
                                            // datoReservaOriginal rather than from Registro, so
                                            // its description and BAJA value are the ones mapped
                                            // from the stored booking.
                                            TIPO_RECURSO tipoRecurso = new TIPO_RECURSO();
                                            RESERVA_TIPO_RECURSO reservaTipoRecurso = new RESERVA_TIPO_RECURSO();
                                            reservaTipoRecurso.ID_RESERVA = datoReservaTipoRecurso.ID_RESERVA;
                                            reservaTipoRecurso.ID_TIPO_RECURSO = datoReservaTipoRecurso.ID_TIPO_RECURSO;

                                            tipoRecurso.BAJA = datoReservaTipoRecurso.TIPO_RECURSO.BAJA;
                                            tipoRecurso.DESC_TIPO_RECURSO = datoReservaTipoRecurso.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                            tipoRecurso.ID_TIPO_RECURSO = datoReservaTipoRecurso.TIPO_RECURSO.ID_TIPO_RECURSO;
                                            tipoRecurso.DESC_TIPO_RECURSO = datoReservaTipoRecurso.TIPO_RECURSO.DESC_TIPO_RECURSO;
                                            reservaTipoRecurso.TIPO_RECURSO = tipoRecurso;

                                            recursosNuevos.Add(reservaTipoRecurso);
                                            recursosQuitados.Add(reservaTipoRecurso);
                                        }
                                    }
                                }
                            }
                        }

                        // Each resource to report is mapped into a DatoReservaTipoRecurso, the
                        // form Controla_CambiosConDato receives.
                        if (recursosQuitados.Count > 0)
                        {
                            MapeadorReservaTipoRecurso mapeadorReservaTipoRecurso = new MapeadorReservaTipoRecurso();
                            foreach (var recurso in recursosQuitados)
                            {
                                controlModificarRecurso.Add(mapeadorReservaTipoRecurso.cargaReservaTipoRecurso(recurso));
                            }
                        }

                        if (recursosNuevos.Count() > 0 || recursosQuitados.Count() > 0)
                        {
                            Registro.ID_RESERVA = this.ID_RESERVA;
                        }

                        // Single throws InvalidOperationException unless exactly one room has
                        // this.ID_SALA; setting the association is what moves the stored booking
                        // to the new room.
                        Registro.SALA = _ctx.SALA.Single(s => s.ID_SALA == this.ID_SALA);

                        // Every scalar field is copied from the incoming booking, creation date
                        // and creator included, so whatever this instance holds for them replaces
                        // the stored values.
                        Registro.DIA_MES = this.DIA_MES;
                        Registro.DIAS_SEMANA_FR = this.DIAS_SEMANA_FR;
                        Registro.DIAS_SEMANA_MO = this.DIAS_SEMANA_MO;
                        Registro.DIAS_SEMANA_SA = this.DIAS_SEMANA_SA;
                        Registro.DIAS_SEMANA_SU = this.DIAS_SEMANA_SU;
                        Registro.DIAS_SEMANA_TH = this.DIAS_SEMANA_TH;
                        Registro.DIAS_SEMANA_TU = this.DIAS_SEMANA_TU;
                        Registro.DIAS_SEMANA_WE = this.DIAS_SEMANA_WE;
                        Registro.EMAIL_PETICIONARIO = this.EMAIL_PETICIONARIO;
                        Registro.NOMBRE_PETICIONARIO = this.NOMBRE_PETICIONARIO;
                        Registro.EMAIL_SOLICITANTE = this.EMAIL_SOLICITANTE;
                        Registro.NOMBRE_SOLICITANTE = this.NOMBRE_SOLICITANTE;
                        Registro.FECHA_FIN = this.FECHA_FIN;
                        Registro.FECHA_INI = this.FECHA_INI;
                        Registro.HORA_FIN = this.HORA_FIN;
                        Registro.HORA_INI = this.HORA_INI;
                        Registro.INTERVALO = this.INTERVALO;
                        Registro.TIPO_FRECUENCIA = this.TIPO_FRECUENCIA;
                        Registro.DESCRIPCION = this.DESCRIPCION;
                        Registro.OBSERVACIONES = this.OBSERVACIONES;
                        Registro.ORDEN_MES = this.ORDEN_MES;
                        Registro.REPETICIONES = this.REPETICIONES;
                        Registro.FECHA_CREACION = this.FECHA_CREACION;
                        Registro.FECHA_MODIFICACION = this.FECHA_MODIFICACION;
                        Registro.USUARIO_CREADOR = this.USUARIO_CREADOR;
                        Registro.USUARIO_MODIFICACION = this.USUARIO_MODIFICACION;

                        // Child rows are replaced, not merged: all stored resource rows of the
                        // booking are queued for deletion and one row per incoming resource is
                        // queued for insertion. Nothing reaches the database until SubmitChanges.
                        var resUpdInsTB = _ctx.RESERVA_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                        _ctx.RESERVA_TIPO_RECURSO.DeleteAllOnSubmit(resUpdInsTB);

                        if (this.RESERVA_TIPO_RECURSO != null)
                        {
                            for (int i = 0; i <= this.RESERVA_TIPO_RECURSO.Count - 1; i++)
                            {
                                RESERVA_TIPO_RECURSO _reserva_tipo_recurso = new RESERVA_TIPO_RECURSO();
                                _reserva_tipo_recurso.ID_RESERVA = this.ID_RESERVA;
                                _reserva_tipo_recurso.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[i].ID_TIPO_RECURSO;
                                _ctx.RESERVA_TIPO_RECURSO.InsertOnSubmit(_reserva_tipo_recurso);
                            }
                        }

                        // The stored convocatoria is kept only when its ID_CONVOCATORIA equals the
                        // incoming one. Otherwise the stored rows are queued for deletion and a
                        // new convocatoria with a fresh GUID is attached to Registro, and that
                        // GUID is also written back to this instance so both agree. When the
                        // incoming booking has none, the stored one is deleted and detached.
                        IQueryable<RESERVA_CONVOCATORIA> resInsConv = _ctx.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);

                        if (this.RESERVA_CONVOCATORIA != null)
                        {
                            resInsConv = _ctx.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == this.ID_RESERVA && registros.ID_CONVOCATORIA == this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA);
                            if (resInsConv.Count() == 0)
                            {
                                resInsConv = _ctx.RESERVA_CONVOCATORIA.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                                _ctx.RESERVA_CONVOCATORIA.DeleteAllOnSubmit(resInsConv);
                                Registro.RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA();

                                this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = Guid.NewGuid().ToString();
                                Registro.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA;

                            }
                        }
                        else if (resInsConv != null)
                        {
                            _ctx.RESERVA_CONVOCATORIA.DeleteAllOnSubmit(resInsConv);
                            Registro.RESERVA_CONVOCATORIA = null;
                        }
                        else
                        {
                            Registro.RESERVA_CONVOCATORIA = null;
                        }

                        // Attendee rows are replaced as a whole, each e-mail stored in lower case.
                        var resInsConvAsi = _ctx.RESERVA_CONVOCATORIA_ASISTENTE.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                        _ctx.RESERVA_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(resInsConvAsi);

                        if (this.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                        {
                            for (int i = 0; i <= this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count - 1; i++)
                            {
                                RESERVA_CONVOCATORIA_ASISTENTE _reserva_convocatoria_asistente = new RESERVA_CONVOCATORIA_ASISTENTE();
                                _reserva_convocatoria_asistente.ID_RESERVA = this.ID_RESERVA;
                                _reserva_convocatoria_asistente.EMAIL_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[i].EMAIL_ASISTENTE.ToLower();
                                _reserva_convocatoria_asistente.NOMBRE_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[i].NOMBRE_ASISTENTE;
                                _ctx.RESERVA_CONVOCATORIA_ASISTENTE.InsertOnSubmit(_reserva_convocatoria_asistente);
                            }
                        }

                        // All stored repetitions are queued for deletion; only incoming ones dated
                        // today or later are queued again, so past repetitions disappear from the
                        // stored booking.
                        var resInsRepeticion = _ctx.RESERVA_REPETICION.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                        _ctx.RESERVA_REPETICION.DeleteAllOnSubmit(resInsRepeticion);
                        if (this.RESERVA_REPETICION != null)
                        {
                            // The first incoming repetition's status as it came, before the
                            // loop below sets it to pending.
                            string estadoPrimeraRepeticion = this.RESERVA_REPETICION.Select(repeticion => repeticion.ESTADO.ToString().ToLower()).FirstOrDefault();
                            for (int i = 0; i <= this.RESERVA_REPETICION.Count - 1; i++)
                            {
                                // Past repetitions are skipped, but ID_REPETICION comes from the
                                // loop index, so the numbering keeps gaps: with three repetitions
                                // where only the first is past, IDs 2 and 3 are stored.
                                if (this.RESERVA_REPETICION[i].FECHA.Date >= DateTime.Now.Date)
                                {
                                    RESERVA_REPETICION _reserva_repeticion = new RESERVA_REPETICION();
                                    _reserva_repeticion.ID_RESERVA = this.ID_RESERVA;
                                    _reserva_repeticion.ID_REPETICION = i + 1;
                                    _reserva_repeticion.ID_SALA = this.RESERVA_REPETICION[i].ID_SALA;
                                    _reserva_repeticion.ESTADO = this.RESERVA_REPETICION[i].ESTADO;
                                    _reserva_repeticion.FECHA = this.RESERVA_REPETICION[i].FECHA;
                                    _reserva_repeticion.HORA_INI = this.HORA_INI;
                                    _reserva_repeticion.HORA_FIN = this.HORA_FIN;
                                    // The incoming repetition takes the same hours, so the mails
                                    // sent afterwards show the hours stored.
                                    this.RESERVA_REPETICION[i].HORA_INI = this.HORA_INI;
                                    this.RESERVA_REPETICION[i].HORA_FIN = this.HORA_FIN;

                                    // Without rules every saved repetition gets 'A'. With rules
                                    // and a room, date, hour or requester change it gets 'P' on
                                    // both the stored row and this instance. With rules and no
                                    // such change, the incoming ESTADO is kept.
                                    if (blnReglas == false)
                                    {
                                        _reserva_repeticion.ESTADO = ('A');
                                    }
                                    else if (blnControlFecha == true)
                                    {
                                        _reserva_repeticion.ESTADO = 'P';
                                        this.RESERVA_REPETICION[i].ESTADO = 'P';
                                        // The stored first repetition's state and the incoming
                                        // first state pick one mail flag: both 'a' sets
                                        // blnConvocados, both 'c' sets blnReservaOriginal, and any
                                        // other pair sets blnConvocadosOriginal. None of them is
                                        // set unless at least one future repetition exists.
                                        if (Registro.RESERVA_REPETICION.First().ESTADO.ToString().ToLower() == "a" && estadoPrimeraRepeticion == "a")
                                        {
                                            blnConvocados = true;
                                        }
                                        else if (Registro.RESERVA_REPETICION.First().ESTADO.ToString().ToLower() == "c" && estadoPrimeraRepeticion == "c")
                                        {
                                            blnReservaOriginal = true;
                                        }
                                        else
                                        {
                                            blnConvocadosOriginal = true;
                                        }
                                    }

                                    _ctx.RESERVA_REPETICION.InsertOnSubmit(_reserva_repeticion);

                                    var resInsRepTipoRecu = _ctx.RESERVA_REPETICION_TIPO_RECURSO.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                                    _ctx.RESERVA_REPETICION_TIPO_RECURSO.DeleteAllOnSubmit(resInsRepTipoRecu);

                                    // Each saved repetition gets one resource row per incoming
                                    // resource, mirroring the booking-level resource rows.
                                    if (this.RESERVA_TIPO_RECURSO != null)
                                    {
                                        for (int ii = 0; ii <= this.RESERVA_TIPO_RECURSO.Count - 1; ii++)
                                        {
                                            RESERVA_REPETICION_TIPO_RECURSO _reserva_repeticion_tipo_recurso = new RESERVA_REPETICION_TIPO_RECURSO();
                                            _reserva_repeticion_tipo_recurso.ID_RESERVA = this.ID_RESERVA;
                                            // Keyed by ID_RESERVA and the loop-based
                                            // ID_REPETICION, so the row belongs to the repetition
                                            // queued just above.
                                            _reserva_repeticion_tipo_recurso.ID_REPETICION = _reserva_repeticion.ID_REPETICION;
                                            _reserva_repeticion_tipo_recurso.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[ii].ID_TIPO_RECURSO;
                                            _ctx.RESERVA_REPETICION_TIPO_RECURSO.InsertOnSubmit(_reserva_repeticion_tipo_recurso);
                                        }
                                    }

                                    var resInsConvRepeAsi = _ctx.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(registros => registros.ID_RESERVA == this.ID_RESERVA);
                                    _ctx.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.DeleteAllOnSubmit(resInsConvRepeAsi);

                                    // Per-repetition attendee rows follow the same pattern, with
                                    // lowercased e-mails and this repetition's ID_REPETICION.
                                    if (this.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                                    {
                                        for (int ii = 0; ii <= this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count - 1; ii++)
                                        {
                                            RALVAVEX.GraphService.dto.AsistenteDTO _dto = new RALVAVEX.GraphService.dto.AsistenteDTO();
                                            _dto.ID_RESERVA = this.ID_RESERVA;
                                            _dto.ID_REPETICION = _reserva_repeticion.ID_REPETICION;
                                            _dto.EMAIL_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[ii].EMAIL_ASISTENTE.ToLower();
                                            _dto.NOMBRE_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE[ii].NOMBRE_ASISTENTE;
                                            _lstAsistentes.Add(_dto);
                                            _ctx.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.InsertOnSubmit(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { ID_RESERVA = _dto.ID_RESERVA, ID_REPETICION = _dto.ID_REPETICION, EMAIL_ASISTENTE = _dto.EMAIL_ASISTENTE, NOMBRE_ASISTENTE = _dto.NOMBRE_ASISTENTE });
                                        }
                                    }
                                }
                            }

                            StringWriter log = new StringWriter();
                            _ctx.Log = log;

                            // SubmitChanges sits inside the RESERVA_REPETICION null check, so on
                            // the update path the queued field updates, deletes and inserts are
                            // sent together, in one submit, only when that list exists.
                            _ctx.SubmitChanges();
                        }
                    }
                    else
                    {
                        // Insert path: a new RESERVA is built field by field from this instance,
                        // its child rows are attached through its associations below, and
                        // everything is written by one InsertOnSubmit and SubmitChanges.
                        RESERVA _entitie = new RESERVA();
                        _entitie.ID_RESERVA = this.ID_RESERVA;
                        _entitie.ID_SALA = this.ID_SALA;
                        _entitie.DIA_MES = this.DIA_MES;
                        _entitie.DIAS_SEMANA_FR = this.DIAS_SEMANA_FR;
                        _entitie.DIAS_SEMANA_MO = this.DIAS_SEMANA_MO;
                        _entitie.DIAS_SEMANA_SA = this.DIAS_SEMANA_SA;
                        _entitie.DIAS_SEMANA_SU = this.DIAS_SEMANA_SU;
                        _entitie.DIAS_SEMANA_TH = this.DIAS_SEMANA_TH;
                        _entitie.DIAS_SEMANA_TU = this.DIAS_SEMANA_TU;
                        _entitie.DIAS_SEMANA_WE = this.DIAS_SEMANA_WE;
                        _entitie.EMAIL_PETICIONARIO = this.EMAIL_PETICIONARIO;
                        _entitie.NOMBRE_PETICIONARIO = this.NOMBRE_PETICIONARIO;
                        _entitie.EMAIL_SOLICITANTE = this.EMAIL_SOLICITANTE;
                        _entitie.NOMBRE_SOLICITANTE = this.NOMBRE_SOLICITANTE;
                        _entitie.FECHA_FIN = this.FECHA_FIN;
                        _entitie.FECHA_INI = this.FECHA_INI;
                        _entitie.HORA_FIN = this.HORA_FIN;
                        _entitie.HORA_INI = this.HORA_INI;
                        _entitie.INTERVALO = this.INTERVALO;
                        _entitie.DESCRIPCION = this.DESCRIPCION;
                        _entitie.OBSERVACIONES = this.OBSERVACIONES;
                        _entitie.ORDEN_MES = this.ORDEN_MES;
                        _entitie.TIPO_FRECUENCIA = this.TIPO_FRECUENCIA;
                        _entitie.REPETICIONES = this.REPETICIONES;
                        _entitie.RESERVA_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO;
                        _entitie.USUARIO_CREADOR = this.USUARIO_CREADOR;
                        _entitie.USUARIO_MODIFICACION = this.USUARIO_MODIFICACION;
                        _entitie.FECHA_CREACION = this.FECHA_CREACION;
                        _entitie.FECHA_MODIFICACION = this.FECHA_MODIFICACION;
                        // With nothing stored, every incoming resource counts as new for the
                        // notifications.
                        if (this.RESERVA_TIPO_RECURSO != null)
                        {
                            recursosNuevos = this.RESERVA_TIPO_RECURSO.ToList();
                            for (int i = 0; i <= this.RESERVA_TIPO_RECURSO.Count - 1; i++)
                            {
                                RESERVA_TIPO_RECURSO _reserva_tipo_recurso = new RESERVA_TIPO_RECURSO();
                                _reserva_tipo_recurso.ID_RESERVA = this.ID_RESERVA;
                                _reserva_tipo_recurso.ID_TIPO_RECURSO = this.RESERVA_TIPO_RECURSO[i].ID_TIPO_RECURSO;
                                _entitie.RESERVA_TIPO_RECURSO.Add(_reserva_tipo_recurso);
                            }
                        }

                        // A new convocatoria gets a fresh GUID, written both to this instance and
                        // to the stored entity; it is created only when the incoming attendee list
                        // is not null.
                        if (this.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
                        {
                            this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = Guid.NewGuid().ToString();
                            _entitie.RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA();
                            _entitie.RESERVA_CONVOCATORIA.ID_CONVOCATORIA = this.RESERVA_CONVOCATORIA.ID_CONVOCATORIA;
                            _entitie.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE = this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE;
                        }

                        // RESERVA_REPETICION must not be null here. As on the update path, only
                        // repetitions dated today or later are stored, numbered by loop index plus
                        // one, and their state is 'A' without rules and 'P' with rules, whatever
                        // the incoming ESTADO.
                        for (int i = 0; i <= this.RESERVA_REPETICION.Count - 1; i++)
                        {
                            if (this.RESERVA_REPETICION[i].FECHA.Date >= DateTime.Now.Date)
                            {
                                RESERVA_REPETICION _reserva_repeticion = new RESERVA_REPETICION();
                                _reserva_repeticion.ID_RESERVA = this.ID_RESERVA;
                                _reserva_repeticion.ID_REPETICION = i + 1;
                                _reserva_repeticion.ID_SALA = this.RESERVA_REPETICION[i].ID_SALA;
                                _reserva_repeticion.ESTADO = this.RESERVA_REPETICION[i].ESTADO;
                                _reserva_repeticion.FECHA = this.RESERVA_REPETICION[i].FECHA;
                                _reserva_repeticion.HORA_INI = this.HORA_INI;
                                _reserva_repeticion.HORA_FIN = this.HORA_FIN;
                                if (blnReglas == false)
                                {
                                    _reserva_repeticion.ESTADO = 'A';
                                }
                                else
                                {
                                    _reserva_repeticion.ESTADO = 'P';
                                }

                                _entitie.RESERVA_REPETICION.Add(_reserva_repeticion);

                                // The resource rows are added through the repetition's
                                // association, so the single InsertOnSubmit of _entitie also
                                // inserts them.
                                if (_entitie.RESERVA_TIPO_RECURSO != null)
                                {
                                    for (int ii = 0; ii <= _entitie.RESERVA_TIPO_RECURSO.Count - 1; ii++)
                                    {
                                        RESERVA_REPETICION_TIPO_RECURSO _reserva_repeticion_tipo_recurso = new RESERVA_REPETICION_TIPO_RECURSO();
                                        _reserva_repeticion_tipo_recurso.ID_RESERVA = this.ID_RESERVA;
                                        _reserva_repeticion_tipo_recurso.ID_REPETICION = _reserva_repeticion.ID_REPETICION;
                                        _reserva_repeticion_tipo_recurso.ID_TIPO_RECURSO = _entitie.RESERVA_TIPO_RECURSO[ii].ID_TIPO_RECURSO;
                                        _reserva_repeticion.RESERVA_REPETICION_TIPO_RECURSO.Add(_reserva_repeticion_tipo_recurso);
                                    }
                                }
                                
                                // When the new entity has a convocatoria, the repetition takes the
                                // attendee collection of the matching incoming repetition.
                                if (_entitie.RESERVA_CONVOCATORIA != null && this.RESERVA_CONVOCATORIA.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null)
                                {
                                    _reserva_repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE = this.RESERVA_REPETICION[i].RESERVA_REPETICION_CONVOCATORIA_ASISTENTE;
                                }
                            }
                        }

                        // Exactly one of these two is true on insert, so the generic block at the
                        // end never runs for a new booking: without rules no further mail is sent
                        // after the submit, and with rules the room responsible is mailed for each
                        // repetition.
                        correoWarning = !blnReglas;
                        correoPeticionarioWarning = blnReglas;

                        _ctx.RESERVA.InsertOnSubmit(_entitie);
                        _ctx.SubmitChanges();

                        // This instance is repointed to the stored collections, so the caller sees
                        // the new ID_RESERVA, the generated convocatoria ID and the future-only repetitions.
                        if (_entitie.RESERVA_CONVOCATORIA != null)
                            this.RESERVA_CONVOCATORIA = _entitie.RESERVA_CONVOCATORIA;
                        else
                            this.RESERVA_CONVOCATORIA = null;
                        this.RESERVA_REPETICION = _entitie.RESERVA_REPETICION;
                        if (_entitie.RESERVA_TIPO_RECURSO != null)
                            this.RESERVA_TIPO_RECURSO = _entitie.RESERVA_TIPO_RECURSO;
                        else
                            this.RESERVA_TIPO_RECURSO = null;
                        this.ID_RESERVA = _entitie.ID_RESERVA;
                    }

                    var _repeticionCount = this.RESERVA_REPETICION.Count;
                    // blnRecursos tells whether the booking has at least one resource.
                    // RESERVA_TIPO_RECURSO must be non-null here.
                    bool blnRecursos = (this.RESERVA_TIPO_RECURSO.Count > 0);

                    // Without rules, only an update with a room, date or hour change (correoError)
                    // sends the change mails. With rules, the room responsible is mailed for each
                    // repetition of a new booking or when both first states were 'c'. Both 'a'
                    // sends the change mails and the attendee and resource differences, and any
                    // other pair sends only Modifica_ReservaConDato.
                    if (blnReglas == false)
                    {
                        if (correoWarning == false)
                        {
                            if (correoError == true)
                            {
                                Modifica_ReservaConDato(this, datoReservaOriginal, blnRecursos, blnReglas, true);
                                Controla_CambiosConDato(controlModificarConvocado, asistentesNuevos, asistentesOriginales, recursosNuevos, controlModificarRecurso, datoReservaOriginal, true);                                
                            }
                        }
                    }
                    else
                    {
                        if (blnReservaOriginal == true || correoPeticionarioWarning == true)
                        {
                            // On the insert path this list now holds only the saved future
                            // repetitions; on the update path it still holds every incoming one,
                            // past ones included.
                            foreach (var item in this.RESERVA_REPETICION)
                            {
                                EnviaMailResponsableSala(item);
                            }
                        }
                        if (blnConvocados == true)
                        {                                
                            Modifica_ReservaConDato(this, datoReservaOriginal, blnRecursos, blnReglas, true);
                            Controla_CambiosConDato(controlModificarConvocado, asistentesNuevos, asistentesOriginales, recursosNuevos, controlModificarRecurso, datoReservaOriginal, true);
                        }
                        if (blnConvocadosOriginal == true)
                        {                                
                            Modifica_ReservaConDato(this, datoReservaOriginal, blnRecursos, blnReglas, true);
                        }
                    }

                    // Reached only on the update path, and only when none of these flags is set,
                    // for example an edit with no room, date or hour change; the insert path
                    // always sets correoWarning or correoPeticionarioWarning.
                    if (correoError == false && blnConvocadosOriginal == false &&
                        blnConvocados == false && correoWarning == false &&
                        correoWarning == false && correoPeticionarioWarning == false &&
                        blnReservaOriginal == false)
                    {
                        if (datoReservaOriginal != null)
                        {
                            // A requester change, compared exactly, sends cancellation mails to
                            // the previous requester and request mails to the new one.
                            if (EMAIL_SOLICITANTE != datoReservaOriginal.EMAIL_SOLICITANTE)
                            {
                                for (int i = 0; i < datoReservaOriginal.RESERVA_REPETICION.Count(); i++)
                                {
                                    // Repetition IDs come from datoReservaOriginal, so the
                                    // previous requester is told about the repetitions as they
                                    // were numbered before this save.
                                    EnviaMailSolicitanteCanceladaConDato(datoReservaOriginal, datoReservaOriginal.RESERVA_REPETICION[i].ID_REPETICION, false, false);
                                }
                                for (int i = 0; i < this.RESERVA_REPETICION.Count(); i++)
                                {
                                    // The new requester gets one mail per entry of
                                    // this.RESERVA_REPETICION, which on this path still includes
                                    // past repetitions.
                                    EnviaMailSolicitante(this.RESERVA_REPETICION[i]);
                                }
                            }                            
                        }
                        // Runs for every update that reaches this block, even without a requester
                        // change, so added or removed attendees and resources are still reported.
                        Controla_CambiosConDato(controlModificarConvocado, asistentesNuevos, asistentesOriginales, recursosNuevos, controlModificarRecurso, datoReservaOriginal, true);
                    }
                }
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // SQL Server error numbers are mapped to resource messages: 547 is a constraint
                // conflict such as a foreign key, 2627 a primary key or unique constraint
                // violation, and 2601 a duplicate key in a unique index. An exception thrown
                // inside this handler leaves the try statement and is not caught by the handlers
                // below.
                if (ex.Number == 547) //Error de foreign key
                {
                    throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_547_Grabar);
                }
                if (ex.Number == 2627) //Error de clave duplicada por PK
                {
                    throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_2627);
                }
                else if (ex.Number == 2601)
                {
                    throw new Avalora.ExceptionManagement.BusinessException(Resources.Resource.Err_2601_Mail);
                }
                else
                    throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". " + ex.Message, ex);
            }
            catch (Avalora.ExceptionManagement.BusinessException exneg)
            {
                // Business exceptions raised by the calls inside the try are passed on unwrapped;
                // without this handler the general one below would wrap them.
                throw exneg;
            }
            catch (Exception ex)
            {
                // Any other failure, including a Graph error of another type, is wrapped with the
                // generic message and this method's name obtained through reflection, keeping the
                // original exception as InnerException.
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + System.Reflection.MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

    }

}
