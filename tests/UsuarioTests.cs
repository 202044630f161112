/*
 * Checks the user class. It covers saving with audit logging, loading by email or id, listing with
 * built display names and filters, login validation, and rejecting incomplete or duplicate users.
 * Filas reads one named property from each row of an untyped query, turning null into empty text.
 */
using System.Configuration;
using System.Linq;
using Avalora.ExceptionManagement;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class UsuarioTests
{
    /// <summary>
    /// Reflection is used because the rows are projections with no shared type. A wrong field name
    /// makes GetProperty return null and the call throw.
    /// </summary>
    static string[] Filas(System.Linq.IQueryable q, string campo) =>
        q.Cast<object>().AsEnumerable().Select(f => (f.GetType().GetProperty(campo).GetValue(f) ?? "").ToString()).ToArray();

    [Fact]
    public void Guardar_Obtener_Listar_Borrar()
    {
        var sesion = Host.Inicia();
        new USUARIO { NOMBRE = "Luis", APELLIDO1 = "Gil", APELLIDO2 = "Sanz", EMAIL = "luis@grsalas.test", ACTIVO = true }.Guardar();
        new USUARIO { NOMBRE = "Bea", EMAIL = "bea@grsalas.test", ACTIVO = true }.Guardar();
        new USUARIO { NOMBRE = "Carmen", APELLIDO1 = "Ruiz", EMAIL = "carmen@grsalas.test" }.Guardar();
        // Loading by email and saving again goes through the update path, which adds a fourth
        // Guardar to the log.
        var u = new USUARIO("bea@grsalas.test");
        u.OBSERVACIONES = "Recepción";
        u.Guardar();

        Assert.Equal("Recepción", new USUARIO(u.ID_USUARIO).OBSERVACIONES);
        Assert.Equal(new[] { "Bea", "Carmen", "Luis" }, USUARIO.Lista().Select(x => x.NOMBRE));
        // Codes follow the name order, and ids count up from 1 in the order users were created, so
        // the third and first users have 3 and 1.
        Assert.Equal(new[] { u.ID_USUARIO.ToString(), "3", "1" }, Filas(USUARIO.Listar(), "Codigo"));
        // A missing surname counts as empty text, as in C#, so the name is still listed.
        Assert.Equal(new[] { "Bea  ", "Carmen Ruiz ", "Luis Gil Sanz" }, Filas(USUARIO.Listar(), "Descripcion"));
        // With a filter, the description adds two spaces and the email in brackets. A missing
        // second surname leaves one more space.
        Assert.Equal(new[] { "Luis Gil Sanz  [luis@grsalas.test]" }, Filas(USUARIO.Listar("", "sanz", ""), "Descripcion"));
        Assert.Equal(new[] { "Carmen Ruiz   [carmen@grsalas.test]" }, Filas(USUARIO.Listar("", "ruiz", ""), "Descripcion"));
        // The fourth argument true keeps active users, here sorted by description in descending
        // order.
        Assert.Equal(new[] { "Luis Gil Sanz", "Bea  [bea@grsalas.test]" }, Filas(USUARIO.Listar("", "", "", true, "Descripcion desc"), "Descripcion"));
        // false returns only the user saved without ACTIVO.
        Assert.Equal(new[] { "Carmen Ruiz   [carmen@grsalas.test]" }, Filas(USUARIO.Listar("", "", "", false, "Codigo"), "Descripcion"));
        Assert.Equal(new[] { "carmen@grsalas.test" }, USUARIO.ListarUsuarios("ar", "", "grsalas").Select(x => x.EMAIL));
        Assert.Equal(new[] { "Bea", "Carmen", "Luis" }, Filas(USUARIO.ListarParaBusquedas(), "NOMBRE"));
        Assert.Equal(new[] { "luis@grsalas.test", "bea@grsalas.test" }, Filas(USUARIO.ListarParaBusquedas("", "", "grsalas", true, "EMAIL desc"), "EMAIL"));
        // Login validation succeeds while the user exists and fails after Borrar.
        Assert.True(USUARIO.ValidarUsuarioLogeo("luis@grsalas.test"));

        new USUARIO("luis@grsalas.test").Borrar();
        Assert.False(USUARIO.ValidarUsuarioLogeo("luis@grsalas.test"));
        var log = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).LOG.Where(l => l.MODULO == typeof(USUARIO).FullName).ToList();
        // Three inserts, one update and one delete give four Guardar entries and one Borrar. They
        // are sorted so the order they were written in does not matter.
        Assert.Equal(new[] { "Borrar", "Guardar", "Guardar", "Guardar", "Guardar" }, log.Select(l => l.FUNCION).OrderBy(f => f));
        Assert.All(log, l => Assert.Equal(sesion.EMAIL, l.USUARIO));
    }

    [Fact]
    public void Guardar_rechaza_datos_que_faltan_y_correo_repetido()
    {
        Host.Inicia();
        // Both missing fields are reported together, in one HTML list message.
        var e = Assert.Throws<BusinessException>(() => new USUARIO().Guardar());
        Assert.Equal("<UL><LI>Debe indicar el nombre.</LI><LI>Debe indicar el correo electrónico.</LI></UL>", e.Message);
        new USUARIO { NOMBRE = "Luis", EMAIL = "luis@grsalas.test" }.Guardar();
        e = Assert.Throws<BusinessException>(() => new USUARIO { NOMBRE = "Otro", EMAIL = "luis@grsalas.test" }.Guardar());
        Assert.Equal("Ya existe un registro con ese correo electrónico.", e.Message);
        // The duplicate is rejected before anything is written, so only one user remains.
        Assert.Single(USUARIO.Lista());
    }
}
