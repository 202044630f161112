// Stand-in for the company master sign-in web service (SOAP 1.1 operation Login, namespace http://tempuri.org/)
// that ServiceRalvavexMasterBD (WSRalvavexBuscador/Reference.cs) calls. Not a rebuild: an HttpListener on
// http://127.0.0.1:{port}/ answering Login from the users (email -> plain password) it was started with. The
// caller sends the password coded as by Comun.ConvertToAscii (3 decimal digits per ASCII byte), so the stand-in
// codes its users' passwords that way and compares. LoginResult is the stand-in's own choice (nothing in the repo
// says): the user's email when email and password match, an empty string otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace RalvavexMasterBD
{
    public sealed class ServidorMasterBD : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", T = "http://tempuri.org/";
        readonly HttpListener oyente = new HttpListener();
        readonly IDictionary<string, string> usuarios;

        public ServidorMasterBD(int puerto, IDictionary<string, string> usuarios)
        {
            this.usuarios = usuarios;
            oyente.Prefixes.Add("http://127.0.0.1:" + puerto + "/");
            oyente.Start();
            oyente.BeginGetContext(Atender, null);
        }

        void Atender(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = oyente.EndGetContext(ar); oyente.BeginGetContext(Atender, null); } catch (Exception) { return; }
            XElement login = XDocument.Load(ctx.Request.InputStream).Descendants(T + "Login").Single();
            string email = (string)login.Element(T + "email"), clave;
            bool ok = email != null && usuarios.TryGetValue(email, out clave)
                && string.Concat(Encoding.ASCII.GetBytes(clave).Select(b => b.ToString("D3"))) == (string)login.Element(T + "password");
            byte[] r = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(T + "LoginResponse", new XElement(T + "LoginResult", ok ? email : "")))).ToString(SaveOptions.DisableFormatting));
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.ContentLength64 = r.Length;
            ctx.Response.OutputStream.Write(r, 0, r.Length);
            ctx.Response.Close();
        }

        public void Dispose() { oyente.Close(); }
    }
}
