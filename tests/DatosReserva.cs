using System;
using System.Configuration;
using System.Linq;
using RALVAVEX.GRSalas.BC;

// Shared booking fixture: a building in Madrid time, room 1 "Sala Libre" (no room manager, not bookable
// at weekends, at most 3 repetitions), room 2 "Sala Jefa" (manager jefe@grsalas.test), resource type 1
// "Proyector" managed in both rooms by tecnico@grsalas.test. The booking is built as the front end does:
// the room as loaded by SALA.Lista(), the convocation with its attendees, the requested resources, then
// CalculaDatos, each occurrence given the attendees (Guardar copies them from the request's occurrences), Guardar.
public static class DatosReserva
{
    public const string Jefe = "jefe@grsalas.test", Tecnico = "tecnico@grsalas.test", Asistente = "luis@grsalas.test";
    public const string Madrid = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nBEGIN:STANDARD\r\nDTSTART:16011028T030000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=10\r\n" +
        "TZOFFSETFROM:+0200\r\nTZOFFSETTO:+0100\r\nEND:STANDARD\r\nBEGIN:DAYLIGHT\r\nDTSTART:16010325T020000\r\nRRULE:FREQ=YEARLY;BYDAY=-1SU;BYMONTH=3\r\n" +
        "TZOFFSETFROM:+0100\r\nTZOFFSETTO:+0200\r\nEND:DAYLIGHT\r\nEND:VTIMEZONE";

    public static DataLinqDataContext Db() => new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());

    public static USUARIO Inicia()
    {
        var usuario = Host.Inicia();
        var db = Db();
        db.TIME_ZONE.InsertOnSubmit(new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = Madrid });
        db.EDIFICIO.InsertOnSubmit(new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1 });
        db.TIPO_RECURSO.InsertOnSubmit(new TIPO_RECURSO { DESC_TIPO_RECURSO = "Proyector" });
        db.SubmitChanges();
        foreach (var jefe in new[] { null, Jefe })
            db.SALA.InsertOnSubmit(new SALA { DESC_SALA = jefe == null ? "Sala Libre" : "Sala Jefa", ID_EDIFICIO = 1, TIPO_SALA = 'S', EMAIL_RESPONSABLE = jefe,
                RESERVABLE = true, CAPACIDAD = 10, REPETICION_VECES = jefe == null ? 3 : (int?)null });
        db.SubmitChanges();
        foreach (var s in db.SALA) db.SALA_TIPO_RECURSO.InsertOnSubmit(new SALA_TIPO_RECURSO { ID_SALA = s.ID_SALA, ID_TIPO_RECURSO = 1, EMAIL_RESPONSABLE = Tecnico });
        db.SubmitChanges();
        return usuario;
    }

    // The next weekday at least a week ahead.
    public static DateTime Dia() { var d = DateTime.Today.AddDays(7); while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(1); return d; }

    // A one-off (daily, once) booking from 10:00 to 11:00 with one attendee and the projector, not yet saved.
    public static RESERVA Nueva(int idSala, DateTime dia, USUARIO u)
    {
        var r = new RESERVA { SALA = SALA.Lista().Single(s => s.ID_SALA == idSala), FECHA_INI = dia, HORA_INI = new TimeSpan(10, 0, 0), HORA_FIN = new TimeSpan(11, 0, 0),
            TIPO_FRECUENCIA = 'D', INTERVALO = 1, REPETICIONES = 1, DESCRIPCION = "Comité", EMAIL_SOLICITANTE = u.EMAIL, NOMBRE_SOLICITANTE = u.NOMBRE,
            EMAIL_PETICIONARIO = u.EMAIL, NOMBRE_PETICIONARIO = u.NOMBRE, USUARIO_CREADOR = u.EMAIL, FECHA_CREACION = DateTime.Now,
            RESERVA_CONVOCATORIA = new RESERVA_CONVOCATORIA() };
        r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE.Add(new RESERVA_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = Asistente, NOMBRE_ASISTENTE = "Luis" });
        r.RESERVA_TIPO_RECURSO.Add(new RESERVA_TIPO_RECURSO { ID_TIPO_RECURSO = 1 });
        return r;
    }

    public static RESERVA Reserva(int idSala, DateTime dia, USUARIO u, int repeticiones = 1)
    {
        var r = Nueva(idSala, dia, u);
        r.REPETICIONES = repeticiones;
        r.CalculaDatos();
        foreach (var rep in r.RESERVA_REPETICION)
            foreach (var a in r.RESERVA_CONVOCATORIA.RESERVA_CONVOCATORIA_ASISTENTE)
                rep.RESERVA_REPETICION_CONVOCATORIA_ASISTENTE.Add(new RESERVA_REPETICION_CONVOCATORIA_ASISTENTE { EMAIL_ASISTENTE = a.EMAIL_ASISTENTE, NOMBRE_ASISTENTE = a.NOMBRE_ASISTENTE });
        r.Guardar();
        return r;
    }
}
