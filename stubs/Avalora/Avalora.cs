// Stand-in for the company framework's Avalora.LOG, Avalora.ExceptionManagement and Avalora.Criptography: only the members GR Salas calls.
using System;
using System.Configuration;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Avalora.LOG
{
    public enum LogType { Error, App, Advertencia, Action, Auditoria, Security, Info, LogOperacion, Informacion, Insert, Access, Edit }

    /// <summary>Creating it writes one row to dbo.[LOG] of the "conex" database.</summary>
    public class LogEntry
    {
        public LogEntry(LogType tipo, string aplicacion, string modulo, string funcion, string usuario, string descripcion)
        {
            // LINQ to SQL cannot type a null parameter, so a null value goes in as the NULL literal.
            var v = new object[] { Guid.NewGuid(), aplicacion, usuario, DateTime.Now, tipo.ToString(), modulo, funcion, descripcion };
            int n = 0;
            using (var db = new DataContext(ConfigurationManager.ConnectionStrings["conex"].ConnectionString))
                db.ExecuteCommand("INSERT INTO dbo.[LOG] (ID, APLICACION, USUARIO, FECHA, TIPO, MODULO, FUNCION, DESCRIPCION) VALUES ("
                    + string.Join(", ", v.Select(x => x == null ? "NULL" : "{" + n++ + "}")) + ")", v.Where(x => x != null).ToArray());
        }
    }
}

namespace Avalora.ExceptionManagement
{
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message) { }
    }
}

namespace Avalora.Criptography
{
    public static class Criptography
    {
        /// <summary>AES-256 of the UTF-8 text with the SHA-256 of the key file as key; IV + cipher as URL-safe Base64.</summary>
        public static string Cifrar(string texto, string ficheroClave)
        {
            if (!File.Exists(ficheroClave)) ficheroClave = ficheroClave.Replace('\\', '/');
            using (var sha = SHA256.Create())
            using (var aes = Aes.Create())
            {
                aes.Key = sha.ComputeHash(File.ReadAllBytes(ficheroClave));
                aes.GenerateIV();
                var datos = Encoding.UTF8.GetBytes(texto);
                using (var enc = aes.CreateEncryptor())
                {
                    var cifrado = enc.TransformFinalBlock(datos, 0, datos.Length);
                    var todo = new byte[aes.IV.Length + cifrado.Length];
                    aes.IV.CopyTo(todo, 0); cifrado.CopyTo(todo, aes.IV.Length);
                    return Convert.ToBase64String(todo).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                }
            }
        }
    }
}
