using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Microsoft.Graph;
using RALVAVEX.DTO;
using RALVAVEX.GraphService.dto;
using RALVAVEX.GRSalas.BC;
using Xunit;

// Office 365 bookings through the BC: users and rooms registered in the in-process tenant, rooms and bookings in the database.
public class Reservas365Tests
{
    static readonly DateTime Lunes = new DateTime(2030, 5, 6);
    static string Conex => ConfigurationManager.ConnectionStrings["conex"].ToString();
    static string Correo(string nombre) => nombre + Guid.NewGuid().ToString("N").Substring(0, 8) + "@grsalas.test";
    static ConfiguracionGraphDTO Config() => new ConfiguracionGraphDTO { tenantId = ConfigurationManager.AppSettings["GraphTenantId"], clientId = ConfigurationManager.AppSettings["GraphClientId"],
        clientSecret = ConfigurationManager.AppSettings["GraphClientSecret"], ZonaHoraria = ConfigurationManager.AppSettings["GraphZonaHoraria"] };

    // Signed-in user registered in the tenant, one building in a +01:00 zone.
    static string Inicia()
    {
        var email = Host.Inicia(Correo("ana")).EMAIL;
        Inquilino.AltaUsuario(email, "Ana");
        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Madrid\r\nBEGIN:STANDARD\r\nDTSTART:16010101T000000\r\nTZOFFSETFROM:+0100\r\nTZOFFSETTO:+0100\r\nEND:STANDARD\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1 }.Guardar();
        return email;
    }

    static SALA Sala(string nombre, bool baja = false)
    {
        var s = new SALA { DESC_SALA = nombre, ID_EDIFICIO = 1, TIPO_SALA = 'S', CAPACIDAD = 8, RESERVABLE = true, BAJA = baja, CUENTA_OFFICE = Correo("sala"), LOGIN_CUENTA = "pc-sala" };
        Inquilino.AltaSala(s.CUENTA_OFFICE, nombre, 8, "Pantalla", "", "standard");
        s.Guardar();
        return s;
    }

    // Weekly on Monday and Wednesday, 4 times, 09:00-10:30, the room taken from a context as the BC does.
    static RESERVA Reserva(SALA sala, string email, bool guardarFila = false)
    {
        var db = new DataLinqDataContext(Conex);
        var r = new RESERVA { FECHA_INI = Lunes, HORA_INI = new TimeSpan(9, 0, 0), HORA_FIN = new TimeSpan(10, 30, 0), DESCRIPCION = "Comité", OBSERVACIONES = "Presupuesto",
            EMAIL_SOLICITANTE = email, NOMBRE_SOLICITANTE = "Ana", EMAIL_PETICIONARIO = email, NOMBRE_PETICIONARIO = "Ana", TIPO_FRECUENCIA = 'S', INTERVALO = 1, REPETICIONES = 4,
            DIAS_SEMANA_MO = true, DIAS_SEMANA_TU = false, DIAS_SEMANA_WE = true, DIAS_SEMANA_TH = false, DIAS_SEMANA_FR = false, DIAS_SEMANA_SA = false, DIAS_SEMANA_SU = false };
        r.SALA = db.SALA.Single(s => s.ID_SALA == sala.ID_SALA);
        r.CalculaDatos();
        if (!guardarFila) return r;
        db.RESERVA.InsertOnSubmit(r);
        db.SubmitChanges();
        return new RESERVA(r.ID_RESERVA);
    }

    static void Guardar365(RESERVA r, string idEvent = "", bool teams = false) =>
        r.Guardar365(new List<AsistenteDTO> { new AsistenteDTO { EMAIL_ASISTENTE = "bea@grsalas.test", NOMBRE_ASISTENTE = "Bea", TIPO = "REQUIRED" } },
            r.EMAIL_SOLICITANTE, Config(), "clave", "clave2", "pc-sala", r.SALA.DESC_SALA, idEvent, "", teams);

    [Fact]
    public void RecuperaInfoSala_LeeLaSalaDeOffice365()
    {
        Inicia();
        var info = new SALA().RecuperaInfoSala(Sala("Sala Norte").CUENTA_OFFICE);
        Assert.Equal(("8", "Sala Norte", true, false, true, null), (info.Capacidad, info.NombreSala, info.AudioVisual, info.VideoConferencia, info.Reservable, info.MensajeError));
    }

    [Fact]
    public void Guardar365_CreaElEventoConTeamsYConIdEventActualizaEventoYFila()
    {
        var email = Inicia();
        var sala = Sala("Sala Sur");
        var r = Reserva(sala, email, guardarFila: true);
        Guardar365(r, teams: true);
        var ev = Inquilino.Eventos(email).Single();
        Assert.Equal(("Comité", "2030-05-06T07:00:00.0000000", "2030-05-06T08:30:00.0000000", "Reunión de Microsoft Teams; Sala Sur", true),
            (ev.Subject, ev.Start.DateTime, ev.End.DateTime, ev.Location.DisplayName, ev.IsOnlineMeeting));
        Assert.Equal(new[] { sala.CUENTA_OFFICE, "bea@grsalas.test" }, ev.Attendees.Select(a => a.EmailAddress.Address));
        Assert.Equal((RecurrencePatternType.Weekly, 4, "Monday,Wednesday"), (ev.Recurrence.Pattern.Type.Value, ev.Recurrence.Range.NumberOfOccurrences.Value, string.Join(",", ev.Recurrence.Pattern.DaysOfWeek)));
        var correo = Host.Correos().Single();
        Assert.Contains("X-RcptTo: " + email, correo);
        Assert.Contains("Reserva de sala: Sala Sur. ", correo);
        Assert.Contains("09:00 - 10:30", correo);
        Assert.Contains("Password Pc Sala: clave2", correo);

        r.DESCRIPCION = "Comité aplazado";
        r.HORA_INI = new TimeSpan(11, 0, 0);
        r.HORA_FIN = new TimeSpan(12, 0, 0);
        Guardar365(r, ev.Id, true);
        var cambiado = Inquilino.Eventos(email).Single();
        Assert.Equal((ev.Id, "Comité aplazado", "2030-05-06T09:00:00.0000000"), (cambiado.Id, cambiado.Subject, cambiado.Start.DateTime));
        var fila = new DataLinqDataContext(Conex).RESERVA.Single(x => x.ID_RESERVA == r.ID_RESERVA);
        Assert.Equal(("Comité aplazado", new TimeSpan(11, 0, 0)), (fila.DESCRIPCION, fila.HORA_INI));
    }

    [Fact]
    public void Listar_MisReservas365_SoloEnSalasOffice365Activas()
    {
        var email = Inicia();
        Guardar365(Reserva(Sala("Sala Sur"), email));
        Guardar365(Reserva(Sala("Sala Vieja", baja: true), email));
        var mias = RESERVA.Listar_MisReservas365(email, "Fecha", Config());
        Assert.Equal("Sala Sur", mias.Single().NombreSala);
    }

    [Fact]
    public void RecuperarReserva365_y_Borrar365()
    {
        var email = Inicia();
        Guardar365(Reserva(Sala("Sala Sur"), email));
        var id = Inquilino.Eventos(email).Single().Id;
        var r = new RESERVA().RecuperarReserva365(id, Config(), email);
        Assert.Equal(("Comité", "Sala Sur", "bea@grsalas.test|REQUIRED"), (r.Descripcion, r.NombreSala, string.Join(";", r.asistentes.Select(a => a.EMAIL_ASISTENTE + "|" + a.TIPO))));
        Assert.Equal(("W", 1, 4, "Monday,Wednesday"), (r.patronRecurrencia.tipo, r.patronRecurrencia.interval, r.patronRecurrencia.numeroRepeticiones, string.Join(",", r.patronRecurrencia.daysOfWeek)));
        new RESERVA().Borrar365(id, email, Config());
        Assert.Empty(Inquilino.Eventos(email));
    }

    [Fact]
    public void ListarSalasDisponibles_HorasDelCalendarioDeOffice365()
    {
        var email = Inicia();
        var sala = Sala("Sala Sur");
        Guardar365(Reserva(sala, email));
        var madrid = TimeZoneInfo.FindSystemTimeZoneById("Europe/Madrid");
        string Local(int h, int m) => TimeZoneInfo.ConvertTimeToUtc(Lunes.AddHours(h).AddMinutes(m), madrid).ToLocalTime().ToString("HH:mm");
        var horas = SALA.ListarSalasDisponibles(Config(), 1, Lunes, 0, 0, null, null).Single().Horas.Single();
        Assert.Equal((Local(9, 0), Local(10, 30), email, sala.CUENTA_OFFICE), (horas.Hora_Ini, horas.Hora_Fin, horas.Solicitante, horas.CuentaOffice));
        Assert.Null(SALA.ListarSalasDisponibles(Config(), 1, Lunes.AddDays(1), 0, 0, null, null).Single().Horas);
    }
}
