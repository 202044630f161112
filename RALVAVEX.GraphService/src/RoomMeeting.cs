/*
 * Plain data holder for one room booking: start and end times, room name, room email and nombre.
 */
using System;

namespace RALVAVEX.GraphService
{
    class RoomMeeting
    {
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public String roomName { get; set; }
        public String roomEmail { get; set; }
        public String nombre { get; set; }

    }
}
