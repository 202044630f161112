/*
 * Holds one booking as a set of settable fields with two behaviours. The constructor starts each
 * booking as not updated, with an empty attendee list. The NombreSala setter works out the room
 * name from the text it is given instead of storing that text as is. Every other member stores its
 * value untouched, so callers must keep paired fields consistent, such as IdReserva and idReserva
 * or HoraInicio and HoraInicioS.
 */
namespace RALVAVEX.GraphService.dto
{
    using System;
    using System.Collections.Generic;

    public class ReservasDTO
    {
        /// <summary>
        /// Starting asistentes as an empty list lets callers add attendees without a null check;
        /// actualidado begins false.
        /// </summary>
        public ReservasDTO()
        {
            this.actualidado = false;
            this.asistentes = new List<AsistenteDTO>();
        }

        // Propiedad campo actualizado
        public bool actualidado { get; set; }
        public bool isOnlineMeeting { get; set; }
        public string Location { get; set; }

        /// <summary>
        /// Starts empty so reading NombreSala before any assignment returns an empty string rather
        /// than null.
        /// </summary>
        private string _nombreSala = "";

        public string NombreSala
        {
            get { return this._nombreSala; }
            set
            {
                // Si el valor viene vacío se asigna vacío.
                // Buscamos ";" si existe se trata de un acrónimo de sala.
                string[] partes = value.Split(';');
                // For example "ABC; Sala Norte" splits into two parts and stores "Sala Norte";
                // with more semicolons, such as "A;B;C", only "B" is kept.
                if (partes.Length > 1)
                {
                    _nombreSala = partes[1].Trim();
                    
                }
                else
                {
                    if (partes.Length == 1)
                    {
                        // A single part that exactly equals one of the two Teams meeting labels is
                        // cleared, so such a label is not stored as a room name; the comparison
                        // runs before trimming, so a label with surrounding spaces is kept as a
                        // room name.
                        if (partes[0]!="Reunión de Microsoft Teams" && partes[0] != "Microsoft Teams Meeting")
                        {
                            _nombreSala = partes[0].Trim();
                        }
                        else
                        {
                            _nombreSala = "";
                        }
                    }
                    else
                    {
                        _nombreSala = "";
                    }
                    
                }
                
            }
        }

        public PatronRecurrenciaDTO patronRecurrencia { get; set; }
        public bool Recurrencia { get; set; }
        public string CuentaOffice { get; set; }
        public string LoginCuenta { get; set; }
        public string PassCuenta { get; set; }
        public string PassCuenta2 { get; set; }
        public string Codigo { get; set; }
        public string Descripcion { get; set; }
        public string DescSalaOriginal { get; set; }
        public string Observaciones { get; set; }
        public string ObservacionesOculta { get; set; }
        public string Email_Solicitante { get; set; }
        public string Solicitante { get; set; }
        public string Hora_Ini { get; set; }
        public string Min_Ini { get; set; }
        public string Hora_Fin { get; set; }
        public string Min_Fin { get; set; }
        public string Capacidad { get; set; }
        public string Edificio { get; set; }
        public string Pais { get; set; }
        public string Sala { get; set; }
        public string Estado { get; set; }
        public string Fecha { get; set; }
        public string FechaFin { get; set; }
        public string IdReserva { get; set; }
        public int idRepeticion { get; set; }
        public TimeSpan HoraInicio { get; set; }
        public TimeSpan HoraFin { get; set; }
        public string HoraInicioS { get; set; }
        public string HoraFinS { get; set; }
        public string DescSala { get; set; }
        public int idPais { get; set; }
        public string ResponsableSala { get; set; }
        public string Peticionario { get; set; }
        public string idReserva { get; set; }
        public int Año { get; set; }
        public int IdSala { get; set; }
        public string IdEvento { get; set; }
        public string Mensaje { get; set; }
        public List<AsistenteDTO> asistentes { get; set; }
    }



}
