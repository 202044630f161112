// Plays the web front end's part: a fresh conex database from the shipped schema, and an
// HttpContext whose session holds the signed-in USUARIO (settings come from App.config).
using System;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using RALVAVEX.GRSalas.BC;
using Xunit;

// The host state (DataDirectory, HttpContext.Current) is process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Host
{
    public static USUARIO Inicia()
    {
        var dir = Path.Combine(Path.GetTempPath(), "grsalas-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppDomain.CurrentDomain.SetData("DataDirectory", dir);
        SqlCeEngine.CreaBaseDatos("|DataDirectory|GRSalas.sdf", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RALVAVEX_GRSalas.sql"));
        var usuario = new USUARIO { NOMBRE = "Ana", APELLIDO1 = "Pérez", EMAIL = "ana@grsalas.test", ACTIVO = true };
        // Under Mono, building an HttpContext swaps ConfigurationManager over to the web config system,
        // which finds no web application here; the App.config system is put back.
        var sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
        var appConfig = sistema.GetValue(null);
        var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/GRSalas/", ""), new HttpResponse(TextWriter.Null));
        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        sistema.SetValue(null, appConfig);
        ctx.Session["USUARIO_SESION"] = usuario;
        HttpContext.Current = ctx;
        return usuario;
    }
}
