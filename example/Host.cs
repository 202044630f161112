// Plays the web front end's part (the host that loads the BC): a fresh conex database from the shipped
// schema, an HttpContext whose session holds the signed-in USUARIO, the key file for the approval links
// and the mail server (Debian's aiosmtpd, writing a Maildir). Settings come from App.config.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using RALVAVEX.GRSalas.BC;

static class Host
{
    static Process servidorCorreo;
    static string buzon;
    // The App.config system, taken on the first use of Host, before anything of System.Web (an HttpContext, the
    // SOAP proxy of the sign-in test) puts the web config system in its place; each Inicia puts it back.
    static readonly FieldInfo sistema = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
    static readonly object appConfig = sistema.GetValue(null);
    static Host() { }

    public static USUARIO Inicia(string email = "ana@grsalas.test")
    {
        sistema.SetValue(null, appConfig);
        var dir = Path.Combine(Path.GetTempPath(), "grsalas-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        AppDomain.CurrentDomain.SetData("DataDirectory", dir);
        SqlCeEngine.CreaBaseDatos("|DataDirectory|GRSalas.sdf", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RALVAVEX_GRSalas.sql"));
        var claves = AppDomain.CurrentDomain.BaseDirectory + "Claves"; // as the BC builds it (the test host's BaseDirectory has no final slash)
        Directory.CreateDirectory(claves);
        var fichero = Path.Combine(claves, ConfigurationManager.AppSettings["ficheroClaves"]);
        if (!File.Exists(fichero)) File.WriteAllText(fichero, Guid.NewGuid().ToString("N"));
        var usuario = new USUARIO { NOMBRE = "Ana", APELLIDO1 = "Pérez", EMAIL = email, ACTIVO = true };
        // Under Mono, building an HttpContext swaps ConfigurationManager over to the web config system,
        // which finds no web application here; the App.config system is put back.
        var ctx = new HttpContext(new HttpRequest("", "http://127.0.0.1/GRSalas/", ""), new HttpResponse(TextWriter.Null));
        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        sistema.SetValue(null, appConfig);
        ctx.Session["USUARIO_SESION"] = usuario;
        HttpContext.Current = ctx;
        IniciaCorreo();
        return usuario;
    }

    // One aiosmtpd per process; each Inicia gives it an empty Maildir to read.
    static void IniciaCorreo()
    {
        if (servidorCorreo == null || servidorCorreo.HasExited)
        {
            buzon = Path.Combine(Path.GetTempPath(), "grsalas-correo-" + Guid.NewGuid().ToString("N"));
            // A free port of this machine, so that runs side by side don't share a mail server; the BC reads it from `port`.
            int puerto = PuertoLibre();
            ((Configuration)appConfig.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(appConfig)).AppSettings.Settings["port"].Value = puerto.ToString();
            // The server lives as long as this process: it stops when its standard input, held by this process, closes.
            servidorCorreo = Process.Start(new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
                "-c \"import subprocess, sys; p = subprocess.Popen([sys.executable, '-m', 'aiosmtpd', '-n', '-l', sys.argv[1], '-c', 'aiosmtpd.handlers.Mailbox', sys.argv[2]]); sys.stdin.read(); p.kill()\" "
                + $"{ConfigurationManager.AppSettings["smtpServer"]}:{puerto} {buzon}") { UseShellExecute = false, RedirectStandardInput = true });
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { new TcpClient(ConfigurationManager.AppSettings["smtpServer"], puerto).Close(); break; } catch (SocketException) { }
        }
        foreach (var f in Directory.GetFiles(Path.Combine(buzon, "new"))) File.Delete(f);
    }

    // A port of this machine that nothing listens on now.
    public static int PuertoLibre()
    {
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        return puerto;
    }

    // The mails that arrived since Inicia, oldest first, as text: headers, then every part decoded.
    public static List<string> Correos() =>
        new DirectoryInfo(Path.Combine(buzon, "new")).GetFiles().OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name)
            .Select(f => Decodifica(File.ReadAllText(f.FullName))).ToList();

    static string Decodifica(string correo)
    {
        correo = Regex.Replace(correo, @"=\?utf-8\?([BQ])\?([^?]*)\?=(?:\s+(?==\?))?", m => Encoding.UTF8.GetString(m.Groups[1].Value.ToUpper() == "B"
            ? Convert.FromBase64String(m.Groups[2].Value) : DecodificaQP(m.Groups[2].Value.Replace('_', ' '))), RegexOptions.IgnoreCase);
        correo = Regex.Replace(correo, @"(Content-Transfer-Encoding: base64\r?\n(?:[^\r\n]+\r?\n)*\r?\n)([A-Za-z0-9+/=\r\n]+)",
            m => m.Groups[1].Value + Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value.Replace("\r", "").Replace("\n", ""))) + "\n", RegexOptions.IgnoreCase);
        return Regex.Replace(correo, @"(Content-Transfer-Encoding: quoted-printable\r?\n(?:[^\r\n]+\r?\n)*\r?\n)([\s\S]*?)(?=\r?\n--|$)",
            m => m.Groups[1].Value + Encoding.UTF8.GetString(DecodificaQP(m.Groups[2].Value)), RegexOptions.IgnoreCase);
    }

    static byte[] DecodificaQP(string texto)
    {
        var bytes = new List<byte>();
        texto = Regex.Replace(texto, @"=\r?\n", "");
        for (int i = 0; i < texto.Length; i++)
            if (texto[i] == '=' && i + 2 < texto.Length && Uri.IsHexDigit(texto[i + 1]) && Uri.IsHexDigit(texto[i + 2])) { bytes.Add(Convert.ToByte(texto.Substring(i + 1, 2), 16)); i += 2; }
            else bytes.AddRange(Encoding.UTF8.GetBytes(texto[i].ToString()));
        return bytes.ToArray();
    }
}
