/*
 * Lists upcoming room-booking occurrences for a user, lists occurrences of rooms a user is
 * responsible for, lists bookings by id, and validates a single booking occurrence. Each listing
 * builds its own data context from the "conex" connection string and filters out rooms that are
 * removed or not bookable. Most listings return deferred queries, while the V2 variant runs its
 * query immediately and returns a list of DTOs. Validation gathers every failed rule into an HTML
 * list and throws it as one BusinessException, sharing its error state with
 * ValidarHorariosReservas by reference.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Linq.Dynamic.Core;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.Configuration;
using System.Text;
using System.Linq.Expressions;
using Avalora.ExceptionManagement;
using System.Reflection;
using Avalora.Email;
using RALVAVEX.GraphService.dto;
using RALVAVEX.DTO.Enums;

namespace RALVAVEX.GRSalas.BC
{
    public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
    {

        #region "Metodos"

        /// <summary>
        /// Returns a deferred query over occurrences dated from today onward where the user's email
        /// matches either the requester or the applicant of the parent booking. The query runs only
        /// when the caller enumerates it, so database errors at that point are not wrapped by the
        /// catch below.
        /// </summary>
        public static IQueryable Listar_MisReservas(string filtroEmailUsuario, string ordenadoPor)
        {
            try
            {
                // The cutoff is midnight today, so any occurrence with a FECHA earlier in the
                // current day is still included.
                var Items = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).RESERVA_REPETICION
                            orderby registros.ID_RESERVA
                            where registros.FECHA >= DateTime.Now.Date && (registros.RESERVA.EMAIL_PETICIONARIO == filtroEmailUsuario || registros.RESERVA.EMAIL_SOLICITANTE == filtroEmailUsuario) && registros.SALA.BAJA == false && registros.SALA.RESERVABLE == true
                            select new
                            {
                                idReserva = registros.ID_RESERVA,
                                idRepeticion = registros.ID_REPETICION,
                                Fecha = registros.FECHA,
                                HoraInicio = registros.HORA_INI,
                                HoraFin = registros.HORA_FIN,
                                Año = registros.FECHA.Year,
                                idPais = registros.SALA.EDIFICIO.ID_PAIS,
                                Edificio = registros.SALA.EDIFICIO.DESC_EDIFICIO,
                                Peticionario = registros.RESERVA.EMAIL_PETICIONARIO,
                                Solicitante = registros.RESERVA.EMAIL_SOLICITANTE,
                                IdSala = registros.ID_SALA,
                                DescSala = registros.SALA.DESC_SALA,
                                ResponsableSala = registros.SALA.EMAIL_RESPONSABLE,
                                Descripcion = registros.RESERVA.DESCRIPCION,
                                Estado = registros.ESTADO
                            };


                // This is the dynamic LINQ string overload, so "idReserva" and "Fecha" must match
                // the anonymous property names exactly. Because it is applied last, it becomes the
                // primary sort, with Fecha breaking ties within one booking.
                return Items.OrderBy("idReserva,Fecha"); ;
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, and the message gets the
                // resource text plus the method name.
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Uses the same filter as Listar_MisReservas but projects into ReservasDTO and calls
        /// ToList inside the try. Database errors are therefore wrapped here. The result is ordered
        /// only by ID_RESERVA, with no secondary sort on the date.
        /// </summary>
        public static List<ReservasDTO> Listar_MisReservasV2(string filtroEmailUsuario, string ordenadoPor)
        {
            try
            {
                DataLinqDataContext db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
                var Items = (from registros in db.RESERVA_REPETICION
                                orderby registros.ID_RESERVA
                                where registros.FECHA >= DateTime.Now.Date && (registros.RESERVA.EMAIL_PETICIONARIO == filtroEmailUsuario || registros.RESERVA.EMAIL_SOLICITANTE == filtroEmailUsuario) && registros.SALA.BAJA == false && registros.SALA.RESERVABLE == true
                                select new ReservasDTO
                                {
                                    // The id, date and state are turned into strings for the DTO.
                                    // Estado becomes the numeric text of ESTADO, not an enum name.
                                    IdReserva = registros.ID_RESERVA.ToString(),
                                    idRepeticion = registros.ID_REPETICION,
                                    Fecha = registros.FECHA.ToShortDateString(),
                                    HoraInicio = registros.HORA_INI,
                                    HoraFin = registros.HORA_FIN,
                                    Año = registros.FECHA.Year,
                                    idPais = registros.SALA.EDIFICIO.ID_PAIS,
                                    Edificio = registros.SALA.EDIFICIO.DESC_EDIFICIO,
                                    Peticionario = registros.RESERVA.EMAIL_PETICIONARIO,
                                    Solicitante = registros.RESERVA.EMAIL_SOLICITANTE,
                                    IdSala = registros.ID_SALA,
                                    DescSala = registros.SALA.DESC_SALA,
                                    ResponsableSala = registros.SALA.EMAIL_RESPONSABLE,
                                    Descripcion = registros.RESERVA.DESCRIPCION,
                                    Estado = registros.ESTADO.ToString()
                                }).ToList();
                return Items;

                
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Returns a deferred query of occurrences from today onward, for rooms whose responsible
        /// email matches the user, and only those in the Confirmada state. The property names
        /// IdPais and DescEdificio differ from idPais and Edificio in Listar_MisReservas, so any
        /// name-based binding must use these spellings.
        /// </summary>
        public static IQueryable Listar_ReservasSalaResponsable(string filtroEmailUsuario, string ordenadoPor)
        {
            try
            {
                var Items = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).RESERVA_REPETICION
                            orderby registros.ID_RESERVA
                            where registros.FECHA >= DateTime.Now.Date && registros.SALA.EMAIL_RESPONSABLE == filtroEmailUsuario 
                            && registros.SALA.BAJA == false && registros.SALA.RESERVABLE == true && registros.ESTADO == (int)eEstadoReserva.Confirmada
                            select new
                            {
                                idReserva = registros.ID_RESERVA,
                                idRepeticion = registros.ID_REPETICION,
                                Fecha = registros.FECHA,
                                HoraInicio = registros.HORA_INI,
                                HoraFin = registros.HORA_FIN,
                                Peticionario = registros.RESERVA.EMAIL_PETICIONARIO,
                                Solicitante = registros.RESERVA.EMAIL_SOLICITANTE,
                                IdSala = registros.ID_SALA,
                                DescSala = registros.SALA.DESC_SALA,
                                DescEdificio = registros.SALA.EDIFICIO.DESC_EDIFICIO,
                                IdPais = registros.SALA.EDIFICIO.ID_PAIS
                            };


                return Items.OrderBy("idReserva,Fecha"); ;
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo + "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        public static string InvierteDescripcionSala(string desc)
        {
            return "XXX";
        }

        /// <summary>
        /// A filtroId of zero or less disables the filter. For example, 0 returns every booking,
        /// while 15 returns only booking 15, in both cases ordered by id.
        /// </summary>
        public static IQueryable Listar(int filtroId)
        {
            try
            {
                var Items = from registros in new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).RESERVA
                            where ((filtroId <= 0) || (registros.ID_RESERVA == filtroId))
                            orderby registros.ID_RESERVA
                            select new
                            {  Codigo = registros.ID_RESERVA,
                               FechaInicio = registros.FECHA_INI
                            };
                return Items;
            }
            catch (Exception ex)
            {
                throw new Exception(Resources.Resource.Err_Fallo_Metodo+ "  " + MethodBase.GetCurrentMethod().Name + ". ", ex);
            }
        }

        /// <summary>
        /// Either returns true or throws a BusinessException listing every failed rule, so it never
        /// returns false. The list is opened with &lt;UL&gt; at the first error and closed before
        /// the throw.
        /// </summary>
        private static bool ValidarRepeticion(RESERVA_REPETICION repeticion)    
        {
            // lError also records whether the opening <UL> has been written, so each check writes
            // that tag at most once.
            bool lError = false;

            StringBuilder stErrores = new StringBuilder();

            // There is no try block in this method, so a missing or non-numeric
            // TiempoMaximoReservaDias setting makes this line throw straight to the caller.
            int tiempoMaximoReserva = int.Parse(ConfigurationManager.AppSettings["TiempoMaximoReservaDias"].ToString());

                // This catches an unset (default) date. The else-if keeps a default date from also
                // being reported as a past date.
                if (repeticion.FECHA <= DateTime.MinValue)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }
                    stErrores.Append("<LI>" + Resources.Resource.Val_Fecha + "</LI>");
                }
                else if (repeticion.FECHA < DateTime.Now.Date)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }
                    stErrores.Append("<LI>" + Resources.Resource.Val_Fecha_Incorrecta + "</LI>");
                }

                // TimeSpan.MinValue is the smallest possible value, so only that exact value
                // matches here; a start time of 00:00 passes this check.
                if (repeticion.HORA_INI <= TimeSpan.MinValue)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }

                    stErrores.Append("<LI>" + Resources.Resource.Val_HoraInicio + "</LI>");
                }

                if (repeticion.HORA_FIN <= TimeSpan.MinValue)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }

                    stErrores.Append("<LI>" + Resources.Resource.Val_HoraFin + "</LI>");
                }

                // The parent booking may end at most N days after this occurrence's date. With N =
                // 90 and the occurrence on day D, an end at D+90 passes and an end at D+91 adds
                // the message.
                if (repeticion.RESERVA.FECHA_FIN > repeticion.FECHA.AddDays(tiempoMaximoReserva))
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }

                    stErrores.Append("<LI>" + string.Format(Resources.Resource.Val_ReservaExcedidaEnTiempo, tiempoMaximoReserva.ToString()) + "</LI>");
                }


                // Only a start strictly after the end is rejected, so equal start and end times
                // pass.
                if (repeticion.HORA_INI > repeticion.HORA_FIN)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }

                    stErrores.Append("<LI>" + Resources.Resource.Val_HoraInicioMayorHoraFin + "</LI>");
                }

                // This compares against string.Empty, so a null email does not trigger this
                // message.
                if (repeticion.RESERVA.EMAIL_SOLICITANTE == string.Empty)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }
                    stErrores.Append("<LI>" + Resources.Resource.Val_EmailSolicitante + "</LI>");
                }

                if (repeticion.RESERVA.EMAIL_PETICIONARIO == string.Empty)
                {
                    if (lError == false)
                    {
                        lError = true;
                        stErrores.Append("<UL>");
                    }
                    stErrores.Append("<LI>" + Resources.Resource.Val_EmailPeticionario + "</LI>");
                }

                // The loop stops at the first bad resource type, so at most one resource message
                // is added. For types 3, 5, 3, the first item already counts two entries with id 3
                // and adds the repeated message.
                if (repeticion.RESERVA_REPETICION_TIPO_RECURSO != null)
                {
                    foreach (RESERVA_REPETICION_TIPO_RECURSO tipoRec in repeticion.RESERVA_REPETICION_TIPO_RECURSO)
                    {
                        if (tipoRec.ID_TIPO_RECURSO <= 0)
                        {
                            if (lError == false)
                            {
                                lError = true;
                                stErrores.Append("<UL>");
                            }
                            stErrores.Append("<LI>" + Resources.Resource.Val_TipoRecursoSala + "</LI>");

                            break;
                        }

                        // This counts every entry sharing the current id, which makes the
                        // duplicate check quadratic in the number of resource types.
                        if (repeticion.RESERVA_REPETICION_TIPO_RECURSO.Where(r => r.ID_TIPO_RECURSO == tipoRec.ID_TIPO_RECURSO).Count() > 1)
                        {
                            if (lError == false)
                            {
                                lError = true;
                                stErrores.Append("<UL>");
                            }
                            stErrores.Append("<LI>" + Resources.Resource.Val_TipoRecursoSalaRepetido + "</LI>");

                            break;
                        }
                    }
                }

                // Each attendee is checked in this order: empty email, repeated email, then
                // address format. The first failure on any attendee ends the loop, so only one
                // attendee message can appear.
                if (repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE != null && repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Count > 0)
                {
                    foreach (RESERVA_REPETICION_CONVOCATORIA_ASISTENTE asistente in repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE)
                    {
                        if (asistente.EMAIL_ASISTENTE == string.Empty)
                        {
                            if (lError == false)
                            {
                                lError = true;
                                stErrores.Append("<UL>");
                            }
                            stErrores.Append("<LI>" + Resources.Resource.Val_EmailAsistente + "</LI>");

                            break;
                        }

                        if (repeticion.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Where(r => r.EMAIL_ASISTENTE == asistente.EMAIL_ASISTENTE).Count() > 1)
                        {
                            if (lError == false)
                            {
                                lError = true;
                                stErrores.Append("<UL>");
                            }

                            stErrores.Append("<LI>" + Resources.Resource.Val_EmailAsistenteRepetido + "</LI>");

                            break;
                        }

                        // A new smtpMail is created for each attendee checked.
                        if (new smtpMail().ValidarMail(asistente.EMAIL_ASISTENTE) == false)
                        {
                            if (lError == false)
                            {
                                lError = true;
                                stErrores.Append("<UL>");
                            }

                            // The offending address is inserted into the message so the user can
                            // see which attendee failed.
                            stErrores.Append("<LI>" + string.Format(Resources.Resource.Val_EmailErroneo, asistente.EMAIL_ASISTENTE) + "</LI>");

                            break;
                        }


                    }
                }

                // ValidarHorariosReservas receives the flag and builder by reference so it can add
                // its own items. It runs before the closing tag below, so anything it appends
                // lands inside the list.
                ValidarHorariosReservas(repeticion, ref lError, ref stErrores);

                // The closing tag is appended only when an error opened the list.
                if (lError)
                {
                    stErrores.Append("</UL>");
                }


                if (lError)
                {
                    // The whole HTML list becomes the exception message, so callers get every
                    // failed rule at once rather than only the first.
                    throw new BusinessException(stErrores.ToString());
                }
                return true;
            } 


        #endregion "Metodos"
    }
}
