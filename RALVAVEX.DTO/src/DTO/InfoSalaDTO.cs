/*
 * Carries a room's capacity as text, its booking and equipment flags, and separate message and
 * error-message strings; it has no behaviour, so any combination of values is accepted.
 */
namespace RALVAVEX.DTO
{
    public class InfoSalaDTO
    {
        public string Capacidad { get; set; }
        public bool RequiereAprovacion { get; set; }
        public string NombreSala { get; set; }
        public bool AudioVisual { get; set; }
        public bool VideoConferencia { get; set; }
        public bool ReservableFinSemana { get; set; }
        public bool Reservable { get; set; }
        public string Mensaje { get; set; }
        public string MensajeError { get; set; }
    }
}
