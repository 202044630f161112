/*
 * Starts ServidorMasterBD on a free port with one known user and password, and points the service
 * proxy at it. It then checks that Comun.ValidarRALVAVEXMasterBD returns the email for the right
 * password and empty text for a wrong one.
 */
using System.Collections.Generic;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using RalvavexMasterBD;
using Xunit;

public class ValidarMasterBDTests
{
    [Fact]
    public void LoginContraElServicioMaestro()
    {
        int puerto = Host.PuertoLibre();
        // The using block stops the server when the checks end, even if one fails.
        using (new ServidorMasterBD(puerto, new Dictionary<string, string> { { "ana@grsalas.es", "Clave1" } }))
        {
            var ws = new ServiceRalvavexMasterBD { Url = "http://127.0.0.1:" + puerto + "/ServiceRalvavexMasterBD.asmx" };
            Assert.Equal("ana@grsalas.es", Comun.ValidarRALVAVEXMasterBD(ws, "ana@grsalas.es", "Clave1", "GRS", "GRSalas", "http://127.0.0.1/"));
            Assert.Equal("", Comun.ValidarRALVAVEXMasterBD(ws, "ana@grsalas.es", "Clave2", "GRS", "GRSalas", "http://127.0.0.1/"));
        }
    }
}
