/*
 * Pairs a DateTime with a time-zone name kept as free text.
 */
namespace RALVAVEX.GraphService.dto
{
    using System;

    public class HoraReservaDTO
    {
        public DateTime dateTime { get; set; }

        public string timeZone { get; set; }
    }
}
