/*
 * Checks the resource type class and its per-language descriptions. A type is saved with child
 * rows, reloaded, edited and deactivated, listed and filtered, then deleted together with its
 * language rows. Tipo is shared with SalaTests to create types. Idiomas writes the two languages
 * straight through the data context, and it must run before any language row is saved.
 */
using System.Configuration;
using System.Linq;
using RALVAVEX.GRSalas.BC;
using Xunit;

public class TipoRecursoTests
{
    // A resource type saved through Guardar, with one description per language given (language ids 1, 2...).
    internal static int Tipo(string desc, params string[] idiomas)
    {
        var t = new TIPO_RECURSO { DESC_TIPO_RECURSO = desc };
        for (int i = 0; i < idiomas.Length; i++) t.TIPO_RECURSO_IDIOMA.Add(new TIPO_RECURSO_IDIOMA { ID_IDIOMA = i + 1, DESC_TIPO_RECURSO = idiomas[i] });
        t.Guardar();
        // The id is looked up by description after Guardar, so descriptions must be unique or
        // Single throws.
        return TIPO_RECURSO.Lista().Single(x => x.DESC_TIPO_RECURSO == desc).ID_TIPO_RECURSO;
    }

    internal static void Idiomas()
    {
        var db = new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString());
        // Ids 1 and 2 match the i + 1 numbering that Tipo gives its language rows.
        db.IDIOMA.InsertAllOnSubmit(new[] { new IDIOMA { ID_IDIOMA = 1, DESC_IDIOMA = "Español", CULTURA = "es-ES" }, new IDIOMA { ID_IDIOMA = 2, DESC_IDIOMA = "English", CULTURA = "en-GB" } });
        db.SubmitChanges();
    }

    [Fact]
    public void Guardar_con_idiomas_Listar_Borrar()
    {
        Host.Inicia();
        Idiomas();
        int id = Tipo("Proyector", "Proyector", "Projector");
        Tipo("Catering");
        var t = new TIPO_RECURSO(id);
        Assert.Equal("1 Proyector, 2 Projector", string.Join(", ", t.TIPO_RECURSO_IDIOMA.Select(i => i.ID_IDIOMA + " " + i.DESC_TIPO_RECURSO)));
        t.BAJA = true;
        // Changing a loaded child row checks that Guardar updates existing language rows.
        t.TIPO_RECURSO_IDIOMA.Single(i => i.ID_IDIOMA == 2).DESC_TIPO_RECURSO = "Beamer";
        t.Guardar();

        t = new TIPO_RECURSO(id);
        Assert.True(t.BAJA);
        Assert.Equal("Proyector Beamer", string.Join(" ", t.TIPO_RECURSO_IDIOMA.OrderBy(i => i.ID_IDIOMA).Select(i => i.DESC_TIPO_RECURSO)));
        // Without arguments, the deactivated type is listed too.
        Assert.Equal("Catering Proyector", EdificioTests.Filas(TIPO_RECURSO.Listar(), "Descripcion"));
        // false leaves out the deactivated type.
        Assert.Equal("Catering", EdificioTests.Filas(TIPO_RECURSO.Listar("", false), "Descripcion"));
        Assert.Equal("Proyector", TIPO_RECURSO.ListarTipoRecurso("oye", true).Single().DESC_TIPO_RECURSO);
        // true keeps only deactivated types, and the third argument sets the sort.
        Assert.Equal("Proyector", EdificioTests.Filas(TIPO_RECURSO.Listar("", true, "Descripcion DESC"), "Descripcion"));
        // A type that no room uses has no relation, so it can be deleted.
        Assert.False(t.ExisteRelacion());

        t.Borrar();
        Assert.Equal(new[] { "Catering" }, TIPO_RECURSO.Lista().Select(x => x.DESC_TIPO_RECURSO));
        // Deleting the type also deletes its language rows, which leaves that table empty.
        Assert.Empty(new DataLinqDataContext(ConfigurationManager.ConnectionStrings["conex"].ToString()).TIPO_RECURSO_IDIOMA);

        // The id constructor with an id that has no row (0: not saved yet) gives a new type, as the default one does.
        new TIPO_RECURSO(0) { DESC_TIPO_RECURSO = "Pizarra" }.Guardar();
        Assert.Equal(new[] { "Catering", "Pizarra" }, TIPO_RECURSO.Lista().Select(x => x.DESC_TIPO_RECURSO));
    }
}
