/*
 * Validates a room reservation before it is stored, and wraps two blocking calls to a Graph
 * calendar client. Validar runs date, time, building, room and repetition checks on every call,
 * and field, attendee and resource checks only when validarTodo is true. Each failure adds an HTML
 * LI item, and any failure ends in a BusinessException carrying the whole list. The hayErrores
 * flag and the StringBuilder are passed by ref through the helpers, so the opening UL tag is
 * written once, by whichever check fails first. The database overlap check runs only after all
 * other checks have passed.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;
using System.Data.Linq.SqlClient;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Avalora.ExceptionManagement;
using Avalora.Email;
using System.Configuration;
using RALVAVEX.DTO.Enums;
using RALVAVEX.DTO;
using RALVAVEX.GraphService;
using RALVAVEX.GraphService.dto;

namespace RALVAVEX.GRSalas.BC
{
	public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
	{
		//INICIO-VALIDACIONES DEL OBJETO RESERVA
		public bool Validar(bool validarTodo,DataLinqDataContext db)
		{
			// The resource culture comes from the session language, or from the IdiomaPorDefecto
			// setting when the session has none, so every message below is built in that language.
			if (System.Web.HttpContext.Current.Session["IDIOMA"] != null)
			{
				RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(System.Web.HttpContext.Current.Session["IDIOMA"].ToString());
			}
			else
			{
				RALVAVEX.GRSalas.BC.Resources.Resource.Culture = new System.Globalization.CultureInfo(System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString());
			}

			if (db == null)
			{
				db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
			}

			// The first failing check sets hayErrores and opens the UL list; later checks only
			// append LI items, and the list is closed and thrown at the end.
			bool hayErrores = false;
			StringBuilder errores = new StringBuilder();

			// TiempoMaximoReservaDias must hold an integer, otherwise int.Parse throws before any
			// field is checked.
			int maximoDias = int.Parse(System.Configuration.ConfigurationManager.AppSettings["TiempoMaximoReservaDias"].ToString());

			//VALIDAR CAMPOS DEL OBJETO RESERVA
			//fecha inicio:obligatoria, fecha válida
			if (this.FECHA_INI <= DateTime.MinValue)
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Fecha + "</LI>");
			}
			else if (this.FECHA_INI < DateTime.Now.Date)
			{
				// This past-date check compares against the server's local date, while the time
				// check below uses the room's zone.
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Fecha_Inicio_Incorrecta + "</LI>");
			}

			// The current time is taken in the room's own zone, so "today" and "already past" are
			// judged where the room is (in UTC when no room is chosen). Example: with UtcNow at 08:30 and an offset of 2, the
			// start must be at 10:30 or later when FECHA_INI is that day.
			double hora = this.SALA != null ? SacarHoraTimeZone(this.SALA) : 0;
			DateTime oDateTimeActual = DateTime.UtcNow.AddHours(hora);
			if (this.HORA_INI < oDateTimeActual.TimeOfDay && FECHA_INI == oDateTimeActual.Date)
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Hora_Anterior + "</LI>");
			}
			// With maximoDias 30 and a start on 1 March, an end on 31 March equals the limit and
			// passes, while an end on 1 April fails.
			if (this.FECHA_FIN > this.FECHA_INI.AddDays(maximoDias))
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.Val_ReservaExcedidaEnTiempo, maximoDias.ToString()) + "</LI>");
			}

			//comprobar q la hora de inicio es menor q la del fin
			if (this.HORA_INI > this.HORA_FIN)
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_HoraInicioMayorHoraFin + "</LI>");
			}

			//la hora de inicio no puede ser igual que la hora de fin
			if (this.HORA_INI == this.HORA_FIN)
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_HoraInicioIgualHoraFin + "</LI>");
			}

			// The checks in this block run only when validarTodo is true.
			if (validarTodo)
			{
				//hora inicio: obligatoria
				if (this.HORA_INI <= TimeSpan.MinValue)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}
					errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_HoraInicio + "</LI>");
				}

				//hora fin: obligatoria
				if (this.HORA_FIN <= TimeSpan.MinValue)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}
					errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_HoraFin + "</LI>");
				}

				//descripcion actividad
				if (this.DESCRIPCION == string.Empty)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}
					errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Descripcion + "</LI>");
				}

				//email solicitante: obligatorio
				if (this.EMAIL_SOLICITANTE == string.Empty)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}
					errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_EmailSolicitante + "</LI>");
				}

				//email peticionario: obligatorio
				if (this.EMAIL_PETICIONARIO == string.Empty)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}
					errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_EmailPeticionario + "</LI>");
				}

				//asistente reunion: obligatorio
				if (this.RESERVA_CONVOCATORIA != null)
				{
					// With no convocation the attendee checks are skipped entirely. A convocation
					// whose attendee collection is null gets the Val_AsistentesReunion message,
					// while an empty collection passes.
					if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE != null)
					{
						// Capacity is compared only when ID_SALA is above zero; for example, 12
						// attendees in a room with CAPACIDAD 10 is an error.
						if (this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count > 0)
						{
							//miramos que para la sala num de asistentes < max num sala
							if (ID_SALA > 0 && this.SALA.CAPACIDAD < this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Count)
							{
								if (!hayErrores)
								{
									hayErrores = true;
									errores.Append("<UL>");
								}
								errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_NumAsistentesExcedidoSala + "</LI>");
							}

							//para cada asistente, que no se repita su email
							foreach (RESERVA_CONVOCATORIA_ASISTENTE asistente in this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE)
							{
								// Each failure below breaks the loop, so this loop reports at most
								// one message, for the first attendee that fails in list order.
								if (asistente.EMAIL_ASISTENTE == string.Empty)
								{
									if (!hayErrores)
									{
										hayErrores = true;
										errores.Append("<UL>");
									}
									errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_EmailAsistente + "</LI>");
									break;
								}
								// Duplicates are found by counting attendees with an equal email.
								// Two entries with the same address both match, giving a count of
								// 2, so the loop stops at the first of them.
								if(this.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Where(r => r.EMAIL_ASISTENTE == asistente.EMAIL_ASISTENTE).Count() > 1)
								{
									if (!hayErrores)
									{
										hayErrores = true;
										errores.Append("<UL>");
									}
									errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_EmailAsistenteRepetido + "</LI>");
									break;
								}

								//validar que el email tiene un formato correcto
								smtpMail emailAValidar = new smtpMail();
								// smtpMail.ValidarMail decides whether the format is acceptable,
								// and the failing address is inserted into the message.
								if (!emailAValidar.ValidarMail(asistente.EMAIL_ASISTENTE))
								{
									if (!hayErrores)
									{
										hayErrores = true;
										errores.Append("<UL>");
									}
									errores.Append("<LI>" + String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.Val_EmailErroneo,asistente.EMAIL_ASISTENTE) + "</LI>");
									break;
								}
							}
						}
					}
					else
					{
						if (!hayErrores)
						{
							hayErrores = true;
							errores.Append("<UL>");
						}
						errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_AsistentesReunion + "</LI>");
					}
				}

				//recursos de la sala
				if (this.RESERVA_TIPO_RECURSO != null && this.RESERVA_TIPO_RECURSO.Count > 0)
				{
					// Each resource type needs an id above zero and may appear only once; as with
					// attendees, the loop stops at the first failure.
					foreach (RESERVA_TIPO_RECURSO tipoRec in this.RESERVA_TIPO_RECURSO)
					{
						if (tipoRec.ID_TIPO_RECURSO <= 0)
						{
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_TipoRecursoSala + "</LI>");
							break;
						}
						if (this.RESERVA_TIPO_RECURSO.Where(r => r.ID_TIPO_RECURSO == tipoRec.ID_TIPO_RECURSO).Count() > 1)
						{
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_TipoRecursoSalaRepetido + "</LI>");
							break;
						}
					}
				}
			}

			//edificio
			if (this.SALA == null || this.SALA.ID_EDIFICIO <= 0)
			{
				// The building is read through the loaded SALA, so a reservation without SALA
				// loaded fails here even when ID_SALA is set.
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Edificio + "</LI>");
			}

			//sala
			if (ID_SALA <= 0)
			{
				if (!hayErrores)
				{
					hayErrores = true;
					errores.Append("<UL>");
				}
				errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_Sala + "</LI>");
			}
			else
			{
				// Repetition limits apply only when REPETICIONES is set and the room is loaded. A
				// room value takes precedence, and the building value is used only when the room's
				// is null.
				if(REPETICIONES != null && this.SALA != null)
				{
					//Miramos si la sala permite repetición (si el valor de la sala es nulo, miramos el del edificio)
					if(this.SALA.REPETICION_VECES != null)
					{
						if (REPETICIONES > this.SALA.REPETICION_VECES)
						{
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.Val_NumeroRepeticionesSalaMayor, this.SALA.REPETICION_VECES.Value) + "</LI>");
						}
					}
					else if(this.SALA.EDIFICIO.REPETICION_VECES != null)
					{
						if(REPETICIONES > this.SALA.EDIFICIO.REPETICION_VECES.GetValueOrDefault() && this.SALA.EDIFICIO.REPETICION_VECES != null)
                        {
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_NumeroRepeticionesEdicifioMayor + "</LI>");
						}
					}

					//Comprobamos los dias
					TimeSpan difDias = this.FECHA_FIN - this.FECHA_INI;
					// The span counts whole days between start and end: a FECHA_INI on the 1st and
					// a FECHA_FIN on the 15th give 14, which fails a limit of 10.
					if(this.SALA.REPETICION_DIAS != null)
                    {
						if (difDias.Days > this.SALA.REPETICION_DIAS.Value)
                        {
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_NumeroDiasRepeticionesSalaMayor + "</LI>");
						}
					}
					else if(this.SALA.EDIFICIO.REPETICION_DIAS != null)
                    {
						if (difDias.Days > this.SALA.EDIFICIO.REPETICION_DIAS.Value)
                        {
							if (!hayErrores)
							{
								hayErrores = true;
								errores.Append("<UL>");
							}
							errores.Append("<LI>" + RALVAVEX.GRSalas.BC.Resources.Resource.Val_NumeroDiasRepeticionesEdificioMayor + "</LI>");
						}
					}

					// The overlap check queries the database, so it runs only when nothing else
					// has failed; passing null makes it open its own context.
					if (!hayErrores)
						ValidarHorariosReservas(ref hayErrores, ref errores, null);
				}
				
			}
				
			if (hayErrores)
				errores.Append("</UL>");

			if (hayErrores)
			{
				// The message is the full HTML list; returning true means every applicable check
				// passed.
				throw new BusinessException(errores.ToString());

			}
			return true;
		}

		/// <summary>
		/// When the room is not bookable at weekends, reports every repetition date that falls on a
		/// Saturday or Sunday, with no early stop. A null SALA skips the check. The returned
		/// builder holds an opening UL only if hayErrores was false on entry, and never a closing
		/// one, so the caller must append its content and close the list.
		/// </summary>
		public StringBuilder ValidarFinesSemanaNoReservables(ref bool hayErrores)
		{
			try
            {
				StringBuilder errores = new StringBuilder();
				if (this.SALA != null && !this.SALA.RESERVABLE_FIN_DE_SEMANA)
                {

                    foreach (RESERVA_REPETICION repeticion in this.RESERVA_REPETICION)
                    {
                        if (repeticion.FECHA.DayOfWeek == DayOfWeek.Saturday || repeticion.FECHA.DayOfWeek == DayOfWeek.Sunday)
                        {
                            if (!hayErrores)
                            {
                                hayErrores = true;
                                errores.Append("<UL>");
                            }
                            errores.Append("<LI>" + String.Format(Resources.Resource.Val_SalaFinDeSemanaNoReservable, repeticion.FECHA.ToShortDateString()) + "</LI>");
                        }
                    }
                }
                return errores;
			}
			catch(Exception ex)
            {
				// Any failure is rethrown as a new Exception that carries only the original
				// message.
				throw new Exception(ex.Message);
            }
		}

		/// <summary>
		/// Applies the same weekend rule to a single repetition, using that repetition's own SALA;
		/// the caller merges the returned builder in the same way.
		/// </summary>
		public static StringBuilder ValidarFinesSemanaNoReservables(ref bool hayErrores, RESERVA_REPETICION repeticion)
		{
			try
			{
				StringBuilder errores = new StringBuilder();

				if (repeticion.SALA != null && !repeticion.SALA.RESERVABLE_FIN_DE_SEMANA)
				{
					if (repeticion.FECHA.DayOfWeek == DayOfWeek.Saturday || repeticion.FECHA.DayOfWeek == DayOfWeek.Sunday)
					{
						if (!hayErrores)
						{
							hayErrores = true;
							errores.Append("<UL>");
						}
						errores.Append("<LI>" + String.Format(Resources.Resource.Val_SalaFinDeSemanaNoReservable, repeticion.FECHA.ToShortDateString()) + "</LI>");
					}
				}
				return errores;
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		private static void ValidarHorariosReservas(RESERVA_REPETICION repeticion, ref bool hayErrores, ref StringBuilder errores)
		{
			DataLinqDataContext db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
			// A stored repetition clashes when it belongs to another reservation, uses the same
			// room on the same date, is not in the denied state, and overlaps in time. Under the
			// four time clauses, touching ranges stay free: 09:00-10:00 against 10:00-11:00
			// passes, while 10:00-11:00 against 10:30-11:30 clashes. A repetition dated before
			// today never matches.
			try
			{
				//Comprobamos que no haya un registro de otro usuario que tenga coincidencia en tiempos
				if (db.RESERVA_REPETICION.Where(registros => repeticion.ID_RESERVA != registros.ID_RESERVA && repeticion.FECHA.Date >= DateTime.Now.Date && repeticion.FECHA.Date == registros.FECHA.Date && repeticion.ID_SALA == registros.ID_SALA && (int)EstadoSaladesaprobada.ESTADO_REPETICION_DENEGADO != registros.ESTADO && ((registros.HORA_INI >= repeticion.HORA_INI && registros.HORA_INI < repeticion.HORA_FIN) || (registros.HORA_FIN > repeticion.HORA_INI && registros.HORA_FIN <= repeticion.HORA_FIN) || (repeticion.HORA_INI >= registros.HORA_INI && repeticion.HORA_INI < registros.HORA_FIN) || (repeticion.HORA_FIN > registros.HORA_INI && repeticion.HORA_FIN <= registros.HORA_FIN))).Count() > 0)
				{
					if (!hayErrores)
					{
						hayErrores = true;
						errores.Append("<UL>");
					}

					// The range uses zero-padded hours and minutes, so 9:05 to 10:30 becomes
					// 09:05/10:30.
					string rango = repeticion.HORA_INI.Hours.ToString("00") + ":" + repeticion.HORA_INI.Minutes.ToString("00");
					rango = rango + "/" + repeticion.HORA_FIN.Hours.ToString("00") + ":" + repeticion.HORA_FIN.Minutes.ToString("00");

					string nombreSala = string.Empty;
					if (repeticion.SALA != null)
					{
						nombreSala = repeticion.SALA.DESC_SALA;
					}

					errores.Append("<LI>" + String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.Val_Fecha_Coincidencia, nombreSala, repeticion.FECHA.ToShortDateString(), rango) + "</LI>");
				}
			}
			catch(Exception ex)
            {
				throw new Exception(ex.Message);
            }
			finally
            {
				// The short-lived context created above is always disposed here, whether or not
				// the query threw.
				db.Dispose();
            }
		}

		/// <summary>
		/// Runs the same overlap query for each repetition of this reservation and reports every
		/// clashing date, naming the room from this reservation's SALA rather than the
		/// repetition's.
		/// </summary>
		private void ValidarHorariosReservas(ref bool hayErrores, ref StringBuilder errores, DataLinqDataContext db)
		{
			if (db == null)
			{
				db = new DataLinqDataContext(System.Configuration.ConfigurationManager.ConnectionStrings["conex"].ToString());
			}

			try
            {
				foreach (RESERVA_REPETICION repeticion in this.RESERVA_REPETICION)
				{
					//Comprobamos que no haya un registro de otro usuario que tenga coincidencia en tiempos
					if (db.RESERVA_REPETICION.Where(registros => repeticion.ID_RESERVA != registros.ID_RESERVA && repeticion.FECHA.Date >= DateTime.Now.Date && repeticion.FECHA.Date == registros.FECHA.Date && repeticion.ID_SALA == registros.ID_SALA && (int)EstadoSaladesaprobada.ESTADO_REPETICION_DENEGADO != registros.ESTADO && ((registros.HORA_INI >= repeticion.HORA_INI && registros.HORA_INI < repeticion.HORA_FIN) || (registros.HORA_FIN > repeticion.HORA_INI && registros.HORA_FIN <= repeticion.HORA_FIN) || (repeticion.HORA_INI >= registros.HORA_INI && repeticion.HORA_INI < registros.HORA_FIN) || (repeticion.HORA_FIN > registros.HORA_INI && repeticion.HORA_FIN <= registros.HORA_FIN))).Count() > 0)
					{
						if (!hayErrores)
						{
							hayErrores = true;
							errores.Append("<UL>");
						}

						string rango = repeticion.HORA_INI.Hours.ToString("00") + ":" + repeticion.HORA_INI.Minutes.ToString("00");
						rango = rango + "/" + repeticion.HORA_FIN.Hours.ToString("00") + ":" + repeticion.HORA_FIN.Minutes.ToString("00");

						string nombreSala = string.Empty;
						if (this.SALA != null)
						{
							nombreSala = this.SALA.DESC_SALA;
						}

						errores.Append("<LI>" + String.Format(RALVAVEX.GRSalas.BC.Resources.Resource.Val_Fecha_Coincidencia, nombreSala, repeticion.FECHA.ToShortDateString(), rango) + "</LI>");
					}
				}
			}
			catch(Exception ex)
            {
				throw new Exception(ex.Message);
            }
			finally
            {
				// The context is disposed here whether it was created in this method or passed in
				// by the caller.
				db.Dispose();
            }
		}
		//FIN-VALIDACIONES DEL OBJETO RESERVA

        public ReservasDTO RecuperarReserva365(string ID, ConfiguracionGraphDTO configuracionGraph, string email)
        {
            // Builds a Graph client from the given configuration and blocks on the asynchronous
            // fetch; GetAwaiter().GetResult() rethrows the original exception rather than an
            // AggregateException.
            ClienteGraph graphService = new ClienteGraph(configuracionGraph);
            return graphService.RecuperarReserva365(ID, email).GetAwaiter().GetResult();


        }
        public void Borrar365(string ID,string filtroEmailUsuario, ConfiguracionGraphDTO configuracionGraph)
        {
            // Deletion blocks in the same way; nothing is returned, so success shows only as the
            // absence of an exception.
            ClienteGraph graphService = new ClienteGraph(configuracionGraph);
             graphService.DeleteEvent365(ID, filtroEmailUsuario).GetAwaiter().GetResult();


        }
   }
}
