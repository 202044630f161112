using System;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class CalculaDatosTests
{
    // Occurrences "yyyy-MM-dd ..." then "| FECHA_INI FECHA_FIN", as CalculaDatos leaves them.
    static string Calcula(RESERVA r)
    {
        r.CalculaDatos();
        Assert.Equal(Enumerable.Range(1, r.RESERVA_REPETICION.Count), r.RESERVA_REPETICION.Select(x => x.ID_REPETICION));
        Assert.All(r.RESERVA_REPETICION, x => Assert.Equal('P', x.ESTADO));
        return string.Join(" ", r.RESERVA_REPETICION.Select(x => x.FECHA.ToString("yyyy-MM-dd")))
            + " | " + r.FECHA_INI.ToString("yyyy-MM-dd") + " " + r.FECHA_FIN.ToString("yyyy-MM-dd");
    }

    [Fact]
    public void Diaria_Semanal_Mensual()
    {
        // Daily every 3 days, 4 times, from Monday 4 March 2030.
        Assert.Equal("2030-03-04 2030-03-07 2030-03-10 2030-03-13 | 2030-03-04 2030-03-13",
            Calcula(new RESERVA { TIPO_FRECUENCIA = 'D', FECHA_INI = new DateTime(2030, 3, 4), INTERVALO = 3, REPETICIONES = 4 }));

        // Weekly on Monday and Wednesday every 2 weeks, 5 times, from Monday 4 March 2030.
        Assert.Equal("2030-03-04 2030-03-06 2030-03-18 2030-03-20 2030-04-01 | 2030-03-04 2030-04-01",
            Calcula(new RESERVA { TIPO_FRECUENCIA = 's', FECHA_INI = new DateTime(2030, 3, 4), INTERVALO = 2, REPETICIONES = 5,
                DIAS_SEMANA_MO = true, DIAS_SEMANA_TU = false, DIAS_SEMANA_WE = true, DIAS_SEMANA_TH = false,
                DIAS_SEMANA_FR = false, DIAS_SEMANA_SA = false, DIAS_SEMANA_SU = false }));

        // Monthly on day 15 every 2 months, 3 times, from 20 January 2030: the 15th of January has
        // passed, so the first occurrence is two months on.
        Assert.Equal("2030-03-15 2030-05-15 2030-07-15 | 2030-03-15 2030-07-15",
            Calcula(new RESERVA { TIPO_FRECUENCIA = 'm', FECHA_INI = new DateTime(2030, 1, 20), INTERVALO = 2, REPETICIONES = 3, DIA_MES = 15 }));
    }
}
