/*
 * Links an attendee's email, name and type text to a booking and repetition by integer
 * identifiers.
 */
namespace RALVAVEX.GraphService.dto
{
    public class AsistenteDTO
    {
        public int  ID_RESERVA { get; set; }
        public int  ID_REPETICION { get; set; }               
        public string EMAIL_ASISTENTE { get; set; }
        public string NOMBRE_ASISTENTE { get; set; }
        public string TIPO { get; set; }
    }
}
