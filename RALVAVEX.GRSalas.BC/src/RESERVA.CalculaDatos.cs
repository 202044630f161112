/*
 * Expands a room booking into its individual occurrence rows and records the first and last dates
 * actually produced, and also exposes mail, timeout and language settings read from the
 * application configuration. CalculaDatos is the entry point: it branches on TIPO_FRECUENCIA into
 * a daily loop, a weekly pass through CalculaDia, or a monthly pass either by fixed day of month
 * or through CalculaDiaMensual for the n-th weekday. Each computed date is handed to
 * AgregarRepeticion, which appends a numbered row to the RESERVA_REPETICION collection. INTERVALO
 * and REPETICIONES are shared inputs read by each helper, and the n-th weekday path also reads the
 * chosen weekday from the web session.
 */
using Avalora.ExceptionManagement;
using Avalora.LOG;
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace RALVAVEX.GRSalas.BC
{
    using System.ComponentModel;
    using System.Data.Linq;
    using Avalora.Email;
    using System.Web;
    using System.Configuration;

	public partial class RESERVA : INotifyPropertyChanging, INotifyPropertyChanged
	{
 
		/// <summary>
		/// One static instance shared by all bookings, so a single event-args object serves every
		/// use rather than one per notification.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty); 

		/// <summary>
		/// INTERVALO and REPETICIONES are read with .Value before the frequency is examined, so a
		/// null in either throws even when TIPO_FRECUENCIA is unset. Codes are compared lowercased,
		/// so "D", "S" and "M" behave like "d", "s" and "m"; any other code leaves the booking
		/// unchanged. RESERVA_REPETICION is not cleared here, so running this twice on the same
		/// instance appends a second series after the first.
		/// </summary>
		public void CalculaDatos()
		{
			try
			{
				DateTime? fechaInicio = this.FECHA_INI;
				var interval = this.INTERVALO.Value;
				var repNumber = this.REPETICIONES.Value;

				if (fechaInicio.HasValue)
				{
					DateTime auxFecha = fechaInicio.Value;

					if (TIPO_FRECUENCIA.HasValue)
					{
						switch (TIPO_FRECUENCIA.Value.ToString().ToLower())
						{
							#region Frecuencia Diaria
							case "d": 
								interval = this.INTERVALO.Value;
								repNumber = this.REPETICIONES.Value;
								DateTime auxFechaDiaria = fechaInicio.Value;

								// One occurrence per pass, each INTERVALO days after the previous
								// one; for example a start on the 1st, INTERVALO 3 and 4
								// repetitions gives the 1st, 4th, 7th and 10th. A count of zero or
								// less adds nothing.
								for (int r = 0; r < repNumber; r++)
								{

									AgregarRepeticion(auxFechaDiaria);

									if (r == 0)
										this.FECHA_INI = auxFechaDiaria;

									auxFechaDiaria = auxFechaDiaria.AddDays(interval);
								}

								// With one repetition or none the booking ends on its start date;
								// otherwise FECHA_FIN = start + interval * (reps - 1), so the 10th
								// in the example above.
								if (repNumber <= 1)
									this.FECHA_FIN = fechaInicio.Value;
								else
									this.FECHA_FIN = fechaInicio.Value.AddDays(interval * (repNumber - 1));

								break;
							#endregion

							#region Frecuencia Semanal
							case "s":

								// A non-positive count adds no occurrences and leaves the booking
								// ending on its start date.
								if (repNumber <= 0)
								{
									this.FECHA_FIN = fechaInicio.Value;
								}
								else
								{
									// The seven weekday flags are rotated so that CalculaDia's
									// first argument is the start date's own weekday and each
									// later argument is one day further on; CalculaDia relies on
									// this to turn argument position k into an offset of k days
									// from the start.
									switch (fechaInicio.Value.DayOfWeek)
									{

										#region Lunes
										case DayOfWeek.Monday:

											// Each flag goes through .Value twice, so a null
											// DIAS_SEMANA_* value throws here and surfaces through
											// the outer catch.
											bool? primerDiaLunes = this.DIAS_SEMANA_MO.Value;
											bool? segundoDiaLunes = this.DIAS_SEMANA_TU.Value;
											bool? tercerDiaLunes = this.DIAS_SEMANA_WE.Value;
											bool? cuartoDiaLunes = this.DIAS_SEMANA_TH.Value;
											bool? quintoDiaLunes = this.DIAS_SEMANA_FR.Value;
											bool? sextoDiaLunes = this.DIAS_SEMANA_SA.Value;
											bool? septimoDiaLunes = this.DIAS_SEMANA_SU.Value;

											CalculaDia(primerDiaLunes.Value, segundoDiaLunes.Value, tercerDiaLunes.Value, cuartoDiaLunes.Value,
												quintoDiaLunes.Value, sextoDiaLunes.Value, septimoDiaLunes.Value);

											break;
										#endregion

										#region Martes
										case DayOfWeek.Tuesday:

											// Starting on a Tuesday, Tuesday's flag is offset 0
											// and Monday's wraps round to offset 6, meaning the
											// following Monday.
											bool? primerDiaMartes = this.DIAS_SEMANA_TU.Value;
											bool? segundoDiaMartes = this.DIAS_SEMANA_WE.Value;
											bool? tercerDiaMartes = this.DIAS_SEMANA_TH.Value;
											bool? cuartoDiaMartes = this.DIAS_SEMANA_FR.Value;
											bool? quintoDiaMartes = this.DIAS_SEMANA_SA.Value;
											bool? sextoDiaMartes = this.DIAS_SEMANA_SU.Value;
											bool? septimoDiaMartes = this.DIAS_SEMANA_MO.Value;

											CalculaDia(primerDiaMartes.Value, segundoDiaMartes.Value, tercerDiaMartes.Value, cuartoDiaMartes.Value,
													   quintoDiaMartes.Value, sextoDiaMartes.Value, septimoDiaMartes.Value);

											break;
										#endregion

										#region Miercoles
										case DayOfWeek.Wednesday:

											bool? primerDiaMiercoles = this.DIAS_SEMANA_WE.Value;
											bool? segundoDiaMiercoles = this.DIAS_SEMANA_TH.Value;
											bool? tercerDiaMiercoles = this.DIAS_SEMANA_FR.Value;
											bool? cuartoDiaMiercoles = this.DIAS_SEMANA_SA.Value;
											bool? quintoDiaMiercoles = this.DIAS_SEMANA_SU.Value;
											bool? sextoDiaMiercoles = this.DIAS_SEMANA_MO.Value;
											bool? septimoDiaMiercoles = this.DIAS_SEMANA_TU.Value;

											CalculaDia(primerDiaMiercoles.Value, segundoDiaMiercoles.Value, tercerDiaMiercoles.Value, cuartoDiaMiercoles.Value,
													   quintoDiaMiercoles.Value, sextoDiaMiercoles.Value, septimoDiaMiercoles.Value);

											break;
										#endregion

										#region Jueves
										case DayOfWeek.Thursday:

											bool? primerDiaJueves = this.DIAS_SEMANA_TH.Value;
											bool? segundoDiaJueves = this.DIAS_SEMANA_FR.Value;
											bool? tercerDiaJueves = this.DIAS_SEMANA_SA.Value;
											bool? cuartoDiaJueves = this.DIAS_SEMANA_SU.Value;
											bool? quintoDiaJueves = this.DIAS_SEMANA_MO.Value;
											bool? sextoDiaJueves = this.DIAS_SEMANA_TU.Value;
											bool? septimoDiaJueves = this.DIAS_SEMANA_WE.Value;

											CalculaDia(primerDiaJueves.Value, segundoDiaJueves.Value, tercerDiaJueves.Value, cuartoDiaJueves.Value,
													   quintoDiaJueves.Value, sextoDiaJueves.Value, septimoDiaJueves.Value);

											break;
										#endregion

										#region Viernes
										case DayOfWeek.Friday:

											bool? primerDiaViernes = this.DIAS_SEMANA_FR.Value;
											bool? segundoDiaViernes = this.DIAS_SEMANA_SA.Value;
											bool? tercerDiaViernes = this.DIAS_SEMANA_SU.Value;
											bool? cuartoDiaViernes = this.DIAS_SEMANA_MO.Value;
											bool? quintoDiaViernes = this.DIAS_SEMANA_TU.Value;
											bool? sextoDiaViernes = this.DIAS_SEMANA_WE.Value;
											bool? septimoDiaViernes = this.DIAS_SEMANA_TH.Value;

											CalculaDia(primerDiaViernes.Value, segundoDiaViernes.Value, tercerDiaViernes.Value, cuartoDiaViernes.Value,
													   quintoDiaViernes.Value, sextoDiaViernes.Value, septimoDiaViernes.Value);

											break;
										#endregion

										#region Sábado
										case DayOfWeek.Saturday:

											bool? primerDiaSabado = this.DIAS_SEMANA_SA.Value;
											bool? segundoDiaSabado = this.DIAS_SEMANA_SU.Value;
											bool? tercerDiaSabado = this.DIAS_SEMANA_MO.Value;
											bool? cuartoDiaSabado = this.DIAS_SEMANA_TU.Value;
											bool? quintoDiaSabado = this.DIAS_SEMANA_WE.Value;
											bool? sextoDiaSabado = this.DIAS_SEMANA_TH.Value;
											bool? septimoDiaSabado = this.DIAS_SEMANA_FR.Value;

											CalculaDia(primerDiaSabado.Value, segundoDiaSabado.Value, tercerDiaSabado.Value, cuartoDiaSabado.Value,
													   quintoDiaSabado.Value, sextoDiaSabado.Value, septimoDiaSabado.Value);

											break;
										#endregion

										#region Domingo
										case DayOfWeek.Sunday:

											// Starting on a Sunday, Monday becomes offset 1 and
											// Saturday offset 6 of the same seven-day block.
											bool? primerDiaDomingo = this.DIAS_SEMANA_SU.Value;
											bool? segundoDiaDomingo = this.DIAS_SEMANA_MO.Value;
											bool? tercerDiaDomingo = this.DIAS_SEMANA_TU.Value;
											bool? cuartoDiaDomingo = this.DIAS_SEMANA_WE.Value;
											bool? quintoDiaDomingo = this.DIAS_SEMANA_TH.Value;
											bool? sextoDiaDomingo = this.DIAS_SEMANA_FR.Value;
											bool? septimoDiaDomingo = this.DIAS_SEMANA_SA.Value;

											CalculaDia(primerDiaDomingo.Value, segundoDiaDomingo.Value, tercerDiaDomingo.Value, cuartoDiaDomingo.Value,
													   quintoDiaDomingo.Value, sextoDiaDomingo.Value, septimoDiaDomingo.Value);

											break;
											#endregion

									}
								}
								break;
							#endregion

							#region Frecuencia Mensual
							case "m":

								if (this.DIA_MES.HasValue)
								{
									// DIA_MES takes precedence over ORDEN_MES when both are set;
									// with neither set the monthly case adds nothing.
									var diaFijoMes = this.DIA_MES.Value;
									var intervaloMes = this.INTERVALO.Value;
									var repeticionesMes = this.REPETICIONES.Value;
									var diaInicio = fechaInicio.Value.Day;

									// From the second pass on, auxFecha holds the previous
									// occurrence, so its month's first day plus INTERVALO months
									// gives the next target month; for example a start on the
									// 10th, DIA_MES 31, INTERVALO 1 and 3 repetitions gives the
									// last day of the start month and of each of the next two
									// months.
									for (int i = 0; i < repeticionesMes; i++)
									{
										// The month is chosen from its first day; DIA_MES is
										// placed in it afterwards, on the month's last day when
										// the month is shorter (31 in a 30-day month).
										var fechaMes = new DateTime(auxFecha.Year, auxFecha.Month, 1);

										// The start month is used only for the first pass and only
										// when DIA_MES has not already passed; a start on the 20th
										// with DIA_MES 15 skips straight to the month INTERVALO
										// months later, so with INTERVALO 2 the first occurrence
										// is two months out.
										if (diaFijoMes >= diaInicio && i == 0)
											auxFecha = fechaMes;
										else
											auxFecha = fechaMes.AddMonths(intervaloMes);
										// For example DIA_MES 31 in a 28-day February adds min(31,
										// 28) - 1 = 27 days to the 1st, landing on the 28th.
										auxFecha = auxFecha.AddDays(Math.Min(diaFijoMes, DateTime.DaysInMonth(auxFecha.Year, auxFecha.Month)) - 1);

										AgregarRepeticion(auxFecha);

										if (i == 0)
											FECHA_INI = auxFecha;
									}

									// With zero repetitions the loop never runs, so FECHA_FIN
									// becomes the unchanged start date and FECHA_INI keeps its
									// value.
									FECHA_FIN = auxFecha;

								}
								else if (ORDEN_MES.HasValue) // CalculaDiaMensual
								{
									// The helper receives the stored start date and rewrites
									// FECHA_INI and FECHA_FIN itself.
									CalculaDiaMensual(this.FECHA_INI);

								}

								break;
								#endregion
						}
					}
				}


			}
			catch (Exception ex)
			{
				// Callers see a plain Exception that carries only the original message.
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// Occurrence numbers continue from the collection's current count, so rows already present
		/// keep their numbers and new ones follow them; each row copies the booking's hours, room
		/// and id as they are when this runs, with ESTADO set to 'P'.
		/// </summary>
		private void AgregarRepeticion(DateTime fecha)
		{
			try
			{
				var idRepeticion = 1;

				if (this.RESERVA_REPETICION != null && this.RESERVA_REPETICION.Count > 0)
					idRepeticion = this.RESERVA_REPETICION.Count + 1;

				var repeticion = new RESERVA_REPETICION()
				{
					FECHA = fecha,
					HORA_INI = this.HORA_INI,
					HORA_FIN = this.HORA_FIN,
					ID_RESERVA = this.ID_RESERVA,
					ID_REPETICION = idRepeticion,
					ID_SALA = this.ID_SALA,
					ESTADO = 'P'
				};

				// A null RESERVA_REPETICION collection makes this Add throw, and the exception
				// surfaces as a plain Exception.
				this.RESERVA_REPETICION.Add(repeticion);
			}
			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// Walks forward week block by week block from FECHA_INI, taking the enabled offsets 0 to 6
		/// in order, until exactly REPETICIONES occurrences exist. Block n (dayPos) starts 7 * (n -
		/// 1) * INTERVALO days after the start. For example, Monday and Wednesday enabled,
		/// INTERVALO 2 and 3 repetitions gives start+0 and start+2 in the first block, then
		/// start+14 in the second, and FECHA_FIN becomes start+14.
		/// </summary>
		private void CalculaDia(bool primerDia, bool segundoDia, bool tercerDia, bool cuartoDia, bool quintoDia, bool sextoDia, bool septimoDia)
		{
			try
			{
				DateTime? fechaInicio = this.FECHA_INI;
				DateTime auxFecha = fechaInicio.Value;
				var interval = this.INTERVALO.Value;
				var repNumber = this.REPETICIONES.Value;
				// 1-based index of the current week block; it grows by one per pass of the outer
				// loop.
				var dayPos = 1;
				var repetitionNum = 0;
				var exitFlag = false;
				DateTime? fechaInicioAux = null;

				// Each pass can add up to seven occurrences, so when at least one flag is set
				// REPETICIONES passes always suffice and the extra pass is never reached. With no
				// flags set every pass adds nothing, FECHA_FIN stays at the start date and
				// FECHA_INI is not changed.
				for (int i = 0; i <= repNumber; i++)
				{

					if (primerDia)
					{

						if (repetitionNum < repNumber)
						{

							// Calculamos la fecha
							if (dayPos > 1)
							{
								// In the first block (dayPos 1) both formulas reduce to start +
								// offset, so INTERVALO only spaces out the later blocks.
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays((dayPos - 1) * 7);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						// Once the count reaches REPETICIONES the break leaves the outer for loop
						// directly, so the remaining days in this block are not visited.
						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (segundoDia)
					{

						if (repetitionNum < repNumber)
						{

							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 1);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 1);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (tercerDia)
					{

						if (repetitionNum < repNumber)
						{
							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 2);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 2);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;
						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (cuartoDia)
					{

						if (repetitionNum < repNumber)
						{

							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 3);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 3);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (quintoDia)
					{

						if (repetitionNum < repNumber)
						{

							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 4);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 4);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (sextoDia)
					{

						if (repetitionNum < repNumber)
						{

							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 5);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 5);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					if (septimoDia)
					{

						if (repetitionNum < repNumber)
						{


							// Calculamos la fecha
							if (dayPos > 1)
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) * interval + 6);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							else
							{
								auxFecha = fechaInicio.Value.AddDays(((dayPos - 1) * 7) + 6);

								// Guardamos la fecha de inicio
								if (i == 0 && !fechaInicioAux.HasValue)
									fechaInicioAux = auxFecha;
							}

							AgregarRepeticion(auxFecha);
						}
						else
						{
							exitFlag = true;
							break;
						}

						repetitionNum++;

						if ((repetitionNum + 1) > repNumber)
						{
							exitFlag = true;
							break;
						}
					}

					// Moves to the next block after all seven offsets of this one have been tried.
					dayPos++;

					// Si existe alguna condición de salida
					if (exitFlag)
						break;

				}

				// Se calcula la última fecha
				this.FECHA_FIN = auxFecha;

				// FECHA_FIN was set from the last date generated; FECHA_INI is replaced only when
				// some occurrence was added.
				if (fechaInicioAux.HasValue)
					this.FECHA_INI = fechaInicioAux.Value;
			}

			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// Places one occurrence per target month on the ORDEN_MES-th match of the weekday held in
		/// the session, stepping INTERVALO months between occurrences. If the first month's
		/// occurrence lies before fechaInicio, the whole pass is discarded and the method calls
		/// itself from the first day of the month INTERVALO months after fechaInicio. That inner
		/// call's start is the 1st of its month, so no date found in its first month can precede it
		/// and the recursion stops after one level. For example, ORDEN_MES 2 with the start on the
		/// 20th and that month's Mondays on the 3rd, 10th, 17th and 24th finds the 10th, which is
		/// too early, so the series is rebuilt from the following target month.
		/// </summary>
		private void CalculaDiaMensual(DateTime fechaInicio)
		{
			try
			{
				var fecha = fechaInicio;
				var periodo = this.INTERVALO.Value;
				var repNumber = this.REPETICIONES.Value;
				var ordenMes = this.ORDEN_MES.Value;
				// Requires a current HTTP context with a session holding "DiaSemana"; without one,
				// or when the value is missing or not an integer, the exception is rethrown
				// through the catch below.
				var diaSemana = System.Web.HttpContext.Current.Session["DiaSemana"].ToString();
				var cambiarFecha = false;
				// Scanning starts from the 1st of the start month; the start's own day is used
				// only in the comparison that can trigger the rebuild.
				fecha = new DateTime(fecha.Year, fecha.Month, 1);
				DateTime? fechainiAux = null;

				for (int n = 0; n < repNumber; n++)
				{
					var ordenActual = 1;

					// fecha still holds the day chosen last month; AddMonths may clamp that day,
					// but only its year and month are used by the scan that follows.
					if (n > 0)
						fecha = fecha.AddMonths(1 + (periodo - 1));

					var exitFlag = false;

					// An ORDEN_MES of zero or less never equals the counter, so the scan runs to
					// the month's end and keeps the last matching weekday.
					for (int j = 1; j <= DateTime.DaysInMonth(fecha.Year, fecha.Month); j++)
					{
						var fechaAux = new DateTime(fecha.Year, fecha.Month, j);


						// Values 1 to 7 select Monday to Sunday. Any other value matches no case,
						// so fecha stays on the 1st and each occurrence is placed on the first day
						// of its month.
						switch (int.Parse(diaSemana))
						{
							#region Lunes
							case 1:
								if (fechaAux.DayOfWeek == DayOfWeek.Monday)
								{
									// ordenActual counts matching weekdays; reaching ORDEN_MES ends the
									// scan. If the month has fewer matches than ORDEN_MES, fecha
									// is left on the last match of that month.
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									// j + 7 beyond the month's length means this is the last
									// matching weekday of the month, so the first month's fallback
									// occurrence is fixed here even when ORDEN_MES has not been
									// reached.
									if(n==0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										// The first month's occurrence (the ORDEN_MES-th weekday,
										// or the month's last one when it has fewer) starts the
										// series. If it lies before the start date, this pass is
										// abandoned and the whole series is rebuilt from a later
										// month.
										if(fechainiAux<fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									// Each match also marks the weekday on the booking, including
									// during a pass that is later discarded for the rebuild.
									this.DIAS_SEMANA_MO = true;
								}

								break;
							#endregion
							#region Martes
							case 2:
								if (fechaAux.DayOfWeek == DayOfWeek.Tuesday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_TU = true;
								}

								break;
							#endregion
							#region Miercoles
							case 3:
								if (fechaAux.DayOfWeek == DayOfWeek.Wednesday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_WE = true;
								}

								break;
							#endregion
							#region Jueves
							case 4:
								if (fechaAux.DayOfWeek == DayOfWeek.Thursday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;
									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_TH = true;
								}

								break;
							#endregion
							#region Viernes
							case 5:
								if (fechaAux.DayOfWeek == DayOfWeek.Friday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_FR = true;
								}

								break;
							#endregion
							#region Sábado
							case 6:
								if (fechaAux.DayOfWeek == DayOfWeek.Saturday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_SA = true;
								}

								break;
							#endregion
							#region Domingo
							case 7:
								if (fechaAux.DayOfWeek == DayOfWeek.Sunday)
								{
									if (ordenActual == ordenMes)
										exitFlag = true;
									else
										ordenActual++;

									fecha = new DateTime(fecha.Year, fecha.Month, j);

									if (n == 0 && (exitFlag || j + 7 > DateTime.DaysInMonth(fecha.Year, fecha.Month)))
									{
										fechainiAux = fecha;
										if (fechainiAux < fechaInicio)
										{
											cambiarFecha = true;
											exitFlag = true;
											break;
										}
									}

									this.DIAS_SEMANA_SU = true;
								}
								break;
								#endregion
						}

						if (exitFlag)
							break;
					}
					// Once a rebuild is pending, no rows are added for this or any later month of
					// the pass, and the recursive call produces the series instead.
					if(!cambiarFecha)
						AgregarRepeticion(fecha);
				}
				if (cambiarFecha)
				{
					// Counted from the original start date rather than from the 1st of its month,
					// then moved to that month's first day.
					var fechaIni = fechaInicio.AddMonths(periodo);

					DateTime primerDiaMes = new DateTime(fechaIni.Date.Year, fechaIni.Date.Month, 1);

					CalculaDiaMensual(primerDiaMes);
						
				}
				else
				{
					// The last placed occurrence ends the booking; FECHA_INI stays as stored if no
					// first-month occurrence was recorded, as happens when the session weekday
					// matches no case.
					this.FECHA_FIN = fecha;
					if (fechainiAux.HasValue)
						this.FECHA_INI = fechainiAux.Value;
				}
			}

			catch (Exception ex)
			{
				throw new Exception(ex.Message);
			}
		}

		/// <summary>
		/// Reads the "port" appSetting as an integer; a missing key yields null from AppSettings,
		/// so the ToString call throws, and a non-numeric value makes Convert throw.
		/// </summary>
		public static int GetPortSmtp()
		{
			return Convert.ToInt32(ConfigurationManager.AppSettings["port"].ToString());
		}

		/// <summary>
		/// Parsed with Convert.ToBoolean, so the setting must read "True" or "False", ignoring
		/// case.
		/// </summary>
		public static bool GetEnableSsl()
		{
			return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["enablessl"].ToString());
		}

		public static string GetEmailPassword()
		{
			return System.Configuration.ConfigurationManager.AppSettings["password"].ToString();
		}
		/// <summary>
		/// Same conversion rules as GetEnableSsl, applied to the "usedefaultcredentials" key.
		/// </summary>
		public static bool GetUseDefaultCredentials()
		{
			return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["usedefaultcredentials"].ToString());
		}

		public static string GetMailFrom()
		{
			return System.Configuration.ConfigurationManager.AppSettings["mailFrom"].ToString();
		}

		public static string GetSmtpServer()
		{
			return System.Configuration.ConfigurationManager.AppSettings["smtpServer"].ToString();
		}

		/// <summary>
		/// Returned as a plain integer, with no unit conversion applied here.
		/// </summary>
		public static int GetTimeout()
		{
			return Convert.ToInt32(ConfigurationManager.AppSettings["Timeout"].ToString());
		}
		/// <summary>
		/// Returns the raw "BuzonResponsableSala" string, which throws like the other getters when
		/// the key is missing.
		/// </summary>
		public static string GetBuzonResponsableSala()
		{
			return System.Configuration.ConfigurationManager.AppSettings["BuzonResponsableSala"].ToString();
		}
		/// <summary>
		/// Returns the configured "IdiomaPorDefecto" value unchanged.
		/// </summary>
		public static string GetIdiomaPorDefecto()
		{
			return System.Configuration.ConfigurationManager.AppSettings["IdiomaPorDefecto"].ToString();
		}

	}
}
