using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using RALVAVEX.GRSalas.BC.WSRalvavexBuscador;
using RalvavexMasterBD;
using Xunit;

public class ValidarMasterBDTests
{
    [Fact]
    public void LoginContraElServicioMaestro()
    {
        var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int puerto = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop();
        using (new ServidorMasterBD(puerto, new Dictionary<string, string> { { "ana@grsalas.es", "Clave1" } }))
        {
            var ws = new ServiceRalvavexMasterBD { Url = "http://127.0.0.1:" + puerto + "/ServiceRalvavexMasterBD.asmx" };
            Assert.Equal("ana@grsalas.es", Comun.ValidarRALVAVEXMasterBD(ws, "ana@grsalas.es", "Clave1", "GRS", "GRSalas", "http://127.0.0.1/"));
            Assert.Equal("", Comun.ValidarRALVAVEXMasterBD(ws, "ana@grsalas.es", "Clave2", "GRS", "GRSalas", "http://127.0.0.1/"));
        }
    }
}
