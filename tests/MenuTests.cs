/*
 * Seeds two languages and three menu items straight through the data context, then reads them back
 * through IDIOMA and MENU. The reads cover lookup by id or culture, the list orders, translated
 * menu text with fallback, and children of a parent item. The second test inserts no menu rows and
 * checks the error each lookup raises when nothing matches.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class MenuTests
{
    [Fact]
    public void Idiomas_y_menus()
    {
        Host.Inicia();
        var db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
        db.IDIOMA.InsertAllOnSubmit(new[] { new IDIOMA { ID_IDIOMA = 1, DESC_IDIOMA = "Español", CULTURA = "es-ES" }, new IDIOMA { ID_IDIOMA = 2, DESC_IDIOMA = "English", CULTURA = "en-GB" } });
        db.MENU.InsertOnSubmit(new MENU { ID_MENU = 1, TEXTO = "Inicio", URL = "Default.aspx" });
        // The parent menu is submitted on its own first, so that items 2 and 3 can point at
        // ID_MENU_PADRE 1.
        db.SubmitChanges();
        db.MENU.InsertAllOnSubmit(new[] { new MENU { ID_MENU = 3, TEXTO = "Salas", URL = "Salas.aspx", ID_MENU_PADRE = 1 }, new MENU { ID_MENU = 2, TEXTO = "Reservas", URL = "Reservas.aspx", ID_MENU_PADRE = 1, CREAR = true } });
        db.SubmitChanges();
        db.MENU_IDIOMA.InsertOnSubmit(new MENU_IDIOMA { ID_MENU = 2, ID_IDIOMA = 2, TEXTO = "Bookings" });
        db.MENU_PANTALLA.InsertOnSubmit(new MENU_PANTALLA { ID_MENU = 2, URL = "Reserva.aspx" });
        db.SubmitChanges();

        Assert.Equal("English", new IDIOMA(2).DESC_IDIOMA);
        // Lookup by culture name instead of id.
        Assert.Equal(1, new IDIOMA("es-ES").ID_IDIOMA);
        // The id constructor with an id or culture that has no row gives an empty language, as the default one does: it serializes.
        foreach (var i in new[] { new IDIOMA(9), new IDIOMA("fr-FR") }) new DataContractSerializer(typeof(IDIOMA)).WriteObject(Stream.Null, i);
        // Lista orders by description ("English" before "Español"); ListaByID orders by id.
        Assert.Equal(new[] { 2, 1 }, IDIOMA.Lista().Select(i => i.ID_IDIOMA));
        Assert.Equal(new[] { 1, 2 }, IDIOMA.ListaByID().Select(i => i.ID_IDIOMA));
        // Listar returns an anonymous type, so the description is read by reflection from its
        // Descripcion property.
        Assert.Equal(new[] { "English", "Español" }, IDIOMA.Listar().Cast<object>().AsEnumerable().Select(f => f.GetType().GetProperty("Descripcion").GetValue(f)));
        Assert.Equal("English", IDIOMA.Listar("en-GB").Single().DESC_IDIOMA);

        var m = new MENU();
        // Obtener fills an instance that already exists, including its MENU_PANTALLA rows.
        m.Obtener(2);
        Assert.Equal(new object[] { "Reservas", 1, true }, new object[] { m.TEXTO, m.ID_MENU_PADRE, m.CREAR });
        Assert.Equal("Reserva.aspx", m.MENU_PANTALLA.Single().URL);
        // Menu 2 has an English row, so language 2 gets the translation.
        Assert.Equal("Bookings", MENU.ObtenerIdioma(2, 2));
        // With no translation row, the menu item's own text.
        Assert.Equal("Inicio", MENU.ObtenerIdioma(1, 2));
        // ObtenerHijos returns only items whose parent is 1, in no order the test relies on, hence
        // the sort.
        Assert.Equal(new[] { 2, 3 }, MENU.ObtenerHijos(1).Select(h => h.ID_MENU).OrderBy(i => i));
        Assert.Equal(new[] { 1, 2, 3 }, MENU.Lista().Select(h => h.ID_MENU));
        Assert.Equal(new[] { 1, 2, 3 }, MENU.Listar().Cast<MENU>().Select(h => h.ID_MENU));
    }

    [Fact]
    public void Obtener_sin_fila_falla_con_el_nombre_del_metodo()
    {
        Host.Inicia();
        // With no menu rows at all, both lookups fail with a plain Exception (an exact type match)
        // whose text names the method, spaces included.
        Assert.Equal("Se ha producido un error en el método  ObtenerIdioma. ", Assert.Throws<Exception>(() => MENU.ObtenerIdioma(1, 1)).Message);
        Assert.Equal("Se ha producido un error en el método  Obtener. ", Assert.Throws<Exception>(() => new MENU().Obtener(1)).Message);
    }
}
