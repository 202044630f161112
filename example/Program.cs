// GR Salas example: the host part, then the master data a booking needs, saved through the BC's own methods.
using System;
using System.Linq;
using RALVAVEX.GRSalas.BC;

static class Program
{
    static void Main()
    {
        var usuario = Host.Inicia();
        Console.WriteLine("Usuario: " + usuario.EMAIL);

        new TIME_ZONE { ID_TIME_ZONE = 1, DESC_TIME_ZONE = "Madrid", VTIMEZONE = "BEGIN:VTIMEZONE\r\nTZID:Europe/Madrid\r\nEND:VTIMEZONE" }.Guardar();
        new EDIFICIO { DESC_EDIFICIO = "Sede Central", ID_PAIS = 34, ID_TIME_ZONE = 1, DIRECCION = "Calle Mayor 1" }.Guardar();
        var edificio = EDIFICIO.Lista().Single(e => e.DESC_EDIFICIO == "Sede Central");
        new TIPO_RECURSO { DESC_TIPO_RECURSO = "Proyector" }.Guardar();
        var proyector = TIPO_RECURSO.Lista().Single(t => t.DESC_TIPO_RECURSO == "Proyector");

        var sala = new SALA { DESC_SALA = "Sala Azul", ID_EDIFICIO = edificio.ID_EDIFICIO, TIPO_SALA = 'R', CAPACIDAD = 8, RESERVABLE = true,
            VIDEOCONFERENCIA = true, EMAIL_RESPONSABLE = "responsable@grsalas.test", CUENTA_OFFICE = "sala.azul@grsalas.test" };
        sala.SALA_TIPO_RECURSO.Add(new SALA_TIPO_RECURSO { ID_TIPO_RECURSO = proyector.ID_TIPO_RECURSO, EMAIL_RESPONSABLE = "av@grsalas.test" });
        sala.Guardar();

        Console.WriteLine("Salas de " + edificio.DESC_EDIFICIO + " (" + edificio.TIME_ZONE.DESC_TIME_ZONE + "):");
        foreach (var s in SALA.ListarSalasEdificio(edificio.ID_EDIFICIO, null, null))
            Console.WriteLine($"  {s.ID_SALA} {s.DESC_SALA}, {s.CAPACIDAD} personas, {s.CUENTA_OFFICE}, recursos: "
                + string.Join(", ", s.SALA_TIPO_RECURSO.Select(r => r.TIPO_RECURSO.DESC_TIPO_RECURSO)));
    }
}
