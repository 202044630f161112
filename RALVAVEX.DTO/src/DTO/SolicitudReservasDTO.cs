/*
 * Pairs a message with a list of bookings; the list starts null.
 */
using RALVAVEX.GraphService.dto;
using System.Collections.Generic;


namespace RALVAVEX.DTO
{
    public class SolicitudReservasDTO
    {
        public string Mensaje { get; set; }
        public List<ReservasDTO> ReservasDTO { get; set; }
    }
}
