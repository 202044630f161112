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
        // Monthly on day 31: a shorter month gets its last day, and the next month its 31st again.
        Assert.Equal("2030-01-31 2030-02-28 2030-03-31 | 2030-01-31 2030-03-31",
            Calcula(new RESERVA { TIPO_FRECUENCIA = 'm', FECHA_INI = new DateTime(2030, 1, 31), INTERVALO = 1, REPETICIONES = 3, DIA_MES = 31 }));
    }

    // Monthly on the ORDEN_MES-th Monday (the front end puts the weekday, 1 = Monday, in the session).
    // The Mondays of March 2030 are the 4th, 11th, 18th and 25th.
    [Fact]
    public void Mensual_enesimo_dia_de_la_semana()
    {
        Host.Inicia();
        System.Web.HttpContext.Current.Session["DiaSemana"] = 1;
        string Mensual(int dia, int orden, int veces) =>
            Calcula(new RESERVA { TIPO_FRECUENCIA = 'm', FECHA_INI = new DateTime(2030, 3, dia), INTERVALO = 1, REPETICIONES = veces, ORDEN_MES = orden });
        // The second Monday, from 1 March: the series starts on it, not on the first Monday.
        Assert.Equal("2030-03-11 2030-04-08 2030-05-13 | 2030-03-11 2030-05-13", Mensual(1, 2, 3));
        // From 5 March, after the first Monday but before the second: March's second Monday is kept.
        Assert.Equal("2030-03-11 2030-04-08 2030-05-13 | 2030-03-11 2030-05-13", Mensual(5, 2, 3));
        // A fifth Monday, in a month that has four, falls on the last one.
        Assert.Equal("2030-03-25 2030-04-29 | 2030-03-25 2030-04-29", Mensual(1, 5, 2));
    }
}
