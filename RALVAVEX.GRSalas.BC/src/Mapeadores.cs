/*
 * Turns data-layer reservation entities into detached Dato* objects. It does this by copying
 * scalar columns and mapping each linked reference and child collection through its own mapper
 * class. MapeadorReserva.Mapear is the root of the walk: it maps the room, then each repetition
 * (its room, resource rows and attendees), then each reservation resource row. Collections are
 * filled with Add, so the result types must provide non-null lists, as the DatoReserva and
 * DatoSala constructors do. No state is shared between calls, and the same source entity reached
 * by two paths yields two separate result objects.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;

namespace RALVAVEX.GRSalas.BC
{
    internal class MapeadorReservaRepeticion
    {
        /// <summary>
        /// Copies the repetition's own columns and maps its room through MapeadorSala. The
        /// repetition's SALA must be present, because cargaSala reads its members directly and a
        /// null SALA ends in a NullReferenceException.
        /// </summary>
        public DatoReservaRepeticion cargaReservaRepeticion(RESERVA_REPETICION Repeticion)
        {
            var reservaRepeticion = new DatoReservaRepeticion
            {
                ID_RESERVA = Repeticion.ID_RESERVA,
                FECHA = Repeticion.FECHA,
                HORA_INI = Repeticion.HORA_INI,
                HORA_FIN = Repeticion.HORA_FIN,
                ID_REPETICION = Repeticion.ID_REPETICION,
                ID_SALA = Repeticion.ID_SALA,
                ESTADO = Repeticion.ESTADO,
                SALA = new MapeadorSala().cargaSala(Repeticion.SALA)
            };

            // One mapper instance serves every resource row of this repetition. The mapper has no
            // fields, so reusing it only saves allocations.
            var mapeadorReservaRepeticionTipoRecurso = new MapeadorReservaRepeticionTipoRecurso();

            // Resource rows are appended in source enumeration order. Each row also maps its
            // TIPO_RECURSO, which therefore has to be present on every row.
            foreach (var repeticionRecurso in Repeticion.RESERVA_REPETICION_TIPO_RECURSO)
            {
                DatoReservaRepeticionTipoRecurso reservaRepeticionTipoRecurso = mapeadorReservaRepeticionTipoRecurso.cargaReservaRepeticionTipoRecurso(repeticionRecurso);
                reservaRepeticion.RESERVA_REPETICION_TIPO_RECURSO.Add(reservaRepeticionTipoRecurso);
            }

            var mapeadorReservaRepeticioConvocatoriaAsistente = new MapeadorDatoReservaRepeticionConvocatoriaAsistente();

            // Attendees follow the same pattern as resource rows: one mapper and one Add per
            // source item, keeping source order.
            foreach (var asistente in Repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE)
            {
                DatoReservaRepeticionConvocatoriaAsistente reservaRepeticionConvocatoriaAsistente = mapeadorReservaRepeticioConvocatoriaAsistente.cargaReservaRepeticionConvocatoriaAsistente(asistente);
                reservaRepeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(reservaRepeticionConvocatoriaAsistente);
            }

            return reservaRepeticion;
        }
    }

    /// <summary>
    /// Holder for a reservation's columns plus its mapped meeting-call data, room, repetitions and
    /// resource rows. It has no behaviour beyond starting both lists empty.
    /// </summary>
    public class DatoReserva
    {
        /// <summary>
        /// Creating the two lists here lets Mapear call Add directly. RESERVA_CONVOCATORIA and SALA
        /// stay null until something assigns them.
        /// </summary>
        public DatoReserva()
        {
            RESERVA_REPETICION = new List<DatoReservaRepeticion>();
            RESERVA_TIPO_RECURSO = new List<DatoReservaTipoRecurso>();
        }

        public int ID_RESERVA { get; set; }

        public DateTime FECHA_INI { get; set; }

        public DateTime FECHA_FIN { get; set; }

        public TimeSpan HORA_INI { get; set; }

        public TimeSpan HORA_FIN { get; set; }

        public string NOMBRE_SOLICITANTE { get; set; }

        public string EMAIL_SOLICITANTE { get; set; }

        public string NOMBRE_PETICIONARIO { get; set; }

        public string EMAIL_PETICIONARIO { get; set; }

        public int ID_SALA { get; set; }

        public string DESCRIPCION { get; set; }

        public string OBSERVACIONES { get; set; }

        /// <summary>
        /// The nullable fields from here to ORDEN_MES mirror nullable source columns one for one.
        /// Null means the column held no value, and this class does not check these fields against
        /// each other.
        /// </summary>
        public int? REPETICIONES { get; set; }

        public char? TIPO_FRECUENCIA { get; set; }

        public int? INTERVALO { get; set; }

        public bool? DIAS_SEMANA_MO { get; set; }

        public bool? DIAS_SEMANA_TU { get; set; }

        public bool? DIAS_SEMANA_WE { get; set; }

        public bool? DIAS_SEMANA_TH { get; set; }

        public bool? DIAS_SEMANA_FR { get; set; }

        public bool? DIAS_SEMANA_SA { get; set; }

        public bool? DIAS_SEMANA_SU { get; set; }

        public int? DIA_MES { get; set; }

        public int? ORDEN_MES { get; set; }

        public DatoReservaConvocatoria RESERVA_CONVOCATORIA { get; set; }

        public List<DatoReservaRepeticion> RESERVA_REPETICION { get; set; }

        public List<DatoReservaTipoRecurso> RESERVA_TIPO_RECURSO { get; set; }

        public DatoSala SALA { get; set; }

        public string USUARIO_CREADOR { get; set; }

        public string USUARIO_MODIFICACION { get; set; }

        /// <summary>
        /// Nullable, unlike FECHA_INI and FECHA_FIN, so a record may carry no creation or
        /// modification timestamp.
        /// </summary>
        public DateTime? FECHA_CREACION { get; set; }

        public DateTime? FECHA_MODIFICACION { get; set; }
    }

    internal class MapeadorReserva
    {
        /// <summary>
        /// Builds the whole graph for one reservation. Columns and audit fields are copied by name,
        /// and the meeting-call and room references are mapped inside the initializer. The two
        /// child collections are filled afterwards, once the constructor has created their lists.
        /// Example: a reservation with three repetitions in the same room produces four distinct
        /// DatoSala objects, one here and one per repetition, each with its own EDIFICIO and
        /// SALA_TIPO_RECURSO list.
        /// </summary>
        public DatoReserva Mapear(RESERVA reservaActual)
        {
            var resultado = new DatoReserva()
            {
                ID_RESERVA = reservaActual.ID_RESERVA,
                DESCRIPCION = reservaActual.DESCRIPCION,
                ID_SALA = reservaActual.ID_SALA,
                DIA_MES = reservaActual.DIA_MES,
                DIAS_SEMANA_FR = reservaActual.DIAS_SEMANA_FR,
                DIAS_SEMANA_MO = reservaActual.DIAS_SEMANA_MO,
                DIAS_SEMANA_SA = reservaActual.DIAS_SEMANA_SA,
                DIAS_SEMANA_SU = reservaActual.DIAS_SEMANA_SU,
                DIAS_SEMANA_TH = reservaActual.DIAS_SEMANA_TH,
                DIAS_SEMANA_TU = reservaActual.DIAS_SEMANA_TU,
                DIAS_SEMANA_WE = reservaActual.DIAS_SEMANA_WE,
                EMAIL_PETICIONARIO = reservaActual.EMAIL_PETICIONARIO,
                EMAIL_SOLICITANTE = reservaActual.EMAIL_SOLICITANTE,
                FECHA_FIN = reservaActual.FECHA_FIN,
                FECHA_INI = reservaActual.FECHA_INI,
                HORA_FIN = reservaActual.HORA_FIN,
                HORA_INI = reservaActual.HORA_INI,
                INTERVALO = reservaActual.INTERVALO,
                NOMBRE_PETICIONARIO = reservaActual.NOMBRE_PETICIONARIO,
                NOMBRE_SOLICITANTE = reservaActual.NOMBRE_SOLICITANTE,
                OBSERVACIONES = reservaActual.OBSERVACIONES,
                ORDEN_MES = reservaActual.ORDEN_MES,
                REPETICIONES = reservaActual.REPETICIONES,
                TIPO_FRECUENCIA = reservaActual.TIPO_FRECUENCIA,
                RESERVA_CONVOCATORIA = new MapeadorReservaConvocatoria().cargaReservaConvocatoria(reservaActual.RESERVA_CONVOCATORIA),
                SALA = new MapeadorSala().cargaSala(reservaActual.SALA),
                USUARIO_CREADOR = reservaActual.USUARIO_CREADOR,
                USUARIO_MODIFICACION = reservaActual.USUARIO_MODIFICACION,
                FECHA_CREACION = reservaActual.FECHA_CREACION,
                FECHA_MODIFICACION = reservaActual.FECHA_MODIFICACION
            };

            var mapReservaRepeticion = new MapeadorReservaRepeticion();

            // Repetitions are mapped one by one in source order. Each call also walks that
            // repetition's room, resource rows and attendees, so the work grows with all of them.
            foreach (var repeticion in reservaActual.RESERVA_REPETICION)
            {
                resultado.RESERVA_REPETICION.Add(mapReservaRepeticion.cargaReservaRepeticion(repeticion));
            }

            var mapReservaTipoRecurso = new MapeadorReservaTipoRecurso();

            // cargaReservaTipoRecurso returns null for a null row, and that null would be added to
            // the list as an entry.
            foreach (var reservaRecurso in reservaActual.RESERVA_TIPO_RECURSO)
            {
                resultado.RESERVA_TIPO_RECURSO.Add(mapReservaTipoRecurso.cargaReservaTipoRecurso(reservaRecurso));
            }

            return resultado;
        }
    }

    internal class MapeadorReservaRepeticionTipoRecurso
    {
        /// <summary>
        /// Copies the keys and GESTIONADO and maps the linked TIPO_RECURSO. Unlike
        /// cargaReservaTipoRecurso it has no null guard, so a null row or a null TIPO_RECURSO
        /// throws.
        /// </summary>
        public DatoReservaRepeticionTipoRecurso cargaReservaRepeticionTipoRecurso(RESERVA_REPETICION_TIPO_RECURSO repeticionRecurso)
        {
            return new DatoReservaRepeticionTipoRecurso
            {
                ID_RESERVA = repeticionRecurso.ID_RESERVA,
                ID_REPETICION = repeticionRecurso.ID_REPETICION,
                ID_TIPO_RECURSO = repeticionRecurso.ID_TIPO_RECURSO,
                GESTIONADO = repeticionRecurso.GESTIONADO,
                TIPO_RECURSO = new MapeardorTipoRecurso().cargaTipoRecurso(repeticionRecurso.TIPO_RECURSO)
            };
        }
    }

    public class MapeadorReservaTipoRecurso
    {
        /// <summary>
        /// The only mapper here that accepts null: it returns null instead of an object. When the
        /// row is present, its TIPO_RECURSO must be present too, because cargaTipoRecurso reads its
        /// members directly.
        /// </summary>
        public DatoReservaTipoRecurso cargaReservaTipoRecurso(RESERVA_TIPO_RECURSO reservaTipoRecursoActual)
        {
            DatoReservaTipoRecurso resultado = null;

            if (reservaTipoRecursoActual != null)
            {
                resultado = new DatoReservaTipoRecurso
                {
                    ID_RESERVA = reservaTipoRecursoActual.ID_RESERVA,
                    ID_TIPO_RECURSO = reservaTipoRecursoActual.ID_TIPO_RECURSO
                };

                resultado.TIPO_RECURSO = new MapeardorTipoRecurso().cargaTipoRecurso(reservaTipoRecursoActual.TIPO_RECURSO);
            }

            return resultado;
        }
    }

    internal class MapeadorSala
    {
        /// <summary>
        /// Copies every room column, with IMAGEN assigned as the same Binary reference. It then
        /// maps the building through MapeadorEdificio and each room resource row.
        /// </summary>
        public DatoSala cargaSala(SALA salaActual)
        {
            var resultado = new DatoSala
            {
                AUDIOVISUAL = salaActual.AUDIOVISUAL,
                BAJA = salaActual.BAJA,
                CAPACIDAD = salaActual.CAPACIDAD,
                DESC_SALA = salaActual.DESC_SALA,
                EMAIL_RESPONSABLE = salaActual.EMAIL_RESPONSABLE,
                ID_EDIFICIO = salaActual.ID_EDIFICIO,
                ID_SALA = salaActual.ID_SALA,
                IMAGEN = salaActual.IMAGEN,
                OBSERVACIONES = salaActual.OBSERVACIONES,
                REPETICION_DIAS = salaActual.REPETICION_DIAS,
                REPETICION_VECES = salaActual.REPETICION_VECES,
                RESERVABLE = salaActual.RESERVABLE,
                RESERVABLE_FIN_DE_SEMANA = salaActual.RESERVABLE_FIN_DE_SEMANA,
                TIPO_SALA = salaActual.TIPO_SALA,
                UBICACION = salaActual.UBICACION,
                VIDEOCONFERENCIA = salaActual.VIDEOCONFERENCIA,
                EDIFICIO = new MapeadorEdificio().cargaEdificio(salaActual.EDIFICIO)
            };

            var mapeador = new MapeardorSalaTipoRecurso();

            // Depends on the DatoSala constructor having created SALA_TIPO_RECURSO. Rows are
            // appended in source order, one result per source row.
            foreach (var salaRecurso in salaActual.SALA_TIPO_RECURSO)
            {
                resultado.SALA_TIPO_RECURSO.Add(mapeador.cargaSalaTipoRecurso(salaRecurso));
            }

            return resultado;
        }
    }

    public class MapeadorTimeZone
    {
        /// <summary>
        /// Copies the three time-zone fields by name with no conversion. A null entity throws,
        /// since its members are read directly.
        /// </summary>
        public DatoTimeZone cargarTimeZone(TIME_ZONE timeZoneActual)
        {
            return new DatoTimeZone
            {
                DESC_TIME_ZONE = timeZoneActual.DESC_TIME_ZONE,
                ID_TIME_ZONE = timeZoneActual.ID_TIME_ZONE,
                VTIMEZONE = timeZoneActual.VTIMEZONE
            };
        }
    }
    internal class MapeardorSalaTipoRecurso
    {
        /// <summary>
        /// Copies only the two keys and EMAIL_RESPONSABLE. No linked entity of the row is mapped,
        /// so each result stays flat.
        /// </summary>
        public DatoSalaTipoRecurso cargaSalaTipoRecurso(SALA_TIPO_RECURSO salaTipoRecursoActual)
        {
            return new DatoSalaTipoRecurso
            {
                EMAIL_RESPONSABLE = salaTipoRecursoActual.EMAIL_RESPONSABLE,
                ID_SALA = salaTipoRecursoActual.ID_SALA,
                ID_TIPO_RECURSO = salaTipoRecursoActual.ID_TIPO_RECURSO
            };
        }
    }

    internal class MapeardorTipoRecurso
    {
        /// <summary>
        /// Leaf mapper with three columns and no links. Both resource-row mappers call it once per
        /// row, so rows sharing a resource type still get separate DatoTipoRecurso objects.
        /// </summary>
        public DatoTipoRecurso cargaTipoRecurso(TIPO_RECURSO tipoRecursoActual)
        {
            return new DatoTipoRecurso()
            {
                BAJA = tipoRecursoActual.BAJA,
                DESC_TIPO_RECURSO = tipoRecursoActual.DESC_TIPO_RECURSO,
                ID_TIPO_RECURSO = tipoRecursoActual.ID_TIPO_RECURSO
            };
        }
    }

    /// <summary>
    /// Detached room data. The constructor creates only SALA_TIPO_RECURSO, so EDIFICIO stays null
    /// until MapeadorSala assigns it.
    /// </summary>
    public class DatoSala
    {
        public DatoSala()
        {
            SALA_TIPO_RECURSO = new List<DatoSalaTipoRecurso>();
        }

        public int ID_SALA { get; set; }

        public string DESC_SALA { get; set; }

        public int ID_EDIFICIO { get; set; }

        public string UBICACION { get; set; }

        /// <summary>
        /// TIPO_SALA, CAPACIDAD and the flags are non-nullable here. REPETICION_VECES and
        /// REPETICION_DIAS below may be null.
        /// </summary>
        public char TIPO_SALA { get; set; }

        public string EMAIL_RESPONSABLE { get; set; }

        public bool RESERVABLE { get; set; }

        public bool RESERVABLE_FIN_DE_SEMANA { get; set; }

        public bool VIDEOCONFERENCIA { get; set; }

        public bool AUDIOVISUAL { get; set; }

        public int CAPACIDAD { get; set; }

        public bool BAJA { get; set; }

        public string OBSERVACIONES { get; set; }

        /// <summary>
        /// Binary comes from System.Data.Linq, which is the reason that namespace is imported.
        /// </summary>
        public Binary IMAGEN { get; set; }

        public int? REPETICION_VECES { get; set; }

        public int? REPETICION_DIAS { get; set; }

        public DatoEdificio EDIFICIO { get; set; }

        public List<DatoSalaTipoRecurso> SALA_TIPO_RECURSO { get; set; }
    }
}
