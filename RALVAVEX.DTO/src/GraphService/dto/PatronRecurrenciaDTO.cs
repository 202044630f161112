/*
 * Describes a repeat rule: type text, interval, repetition count, day of month and weekday names;
 * daysOfWeek starts null.
 */
namespace RALVAVEX.GraphService.dto
{
    using System.Collections.Generic;

    public class PatronRecurrenciaDTO
    {
        public int DiaMes { get; set; }
        public string tipo { get; set; }
        public int interval { get; set; }
        public int numeroRepeticiones { get; set; }
        public List<string> daysOfWeek { get; set; }
    }
}
