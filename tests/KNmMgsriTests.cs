/*
 * Checks KNmMgsri end to end over net.tcp against KNmMgsriServer, which is hosted in the same
 * process on a port that the constructor finds free and that Dispose aborts. Connect logs a
 * gateway in, and Provider also adds two rows through AS_ApplyUpdates; the fields data, text,
 * count and owner hold out and ref results. The server keeps providers and Salidas in static
 * members, so they outlive Restart and are shared by every test, which is why each test uses its
 * own provider name. Restart drops open sessions while keeping that data.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmMgsriBD;
using KNmMgsriBD.Stubs;
using Xunit;

/// <summary>
/// Each test starts the stand-in server on a free loopback port and calls a KNmMgsri connected to
/// it as a MIDAS client would.
/// </summary>
public class KNmMgsriTests : IDisposable
{
    const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly int port;
    ServiceHost host;
    object data, owner = "owner";
    string text;
    int count;

    public KNmMgsriTests()
    {
        // Port 0 lets the system choose a free loopback port; the listener is stopped so that the
        // server can bind that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmMgsriServer.Start(port);
    }

    public void Dispose()
    {
        host.Abort();
    }

    KNmMgsri Connect(string password = "clave")
    {
        KNmMgsri gateway = new KNmMgsri();
        gateway.Set_Appserver("localhost", port.ToString());
        // The result is not checked: with an empty password the login returns 1 and the session
        // stays logged out, which the fault tests rely on.
        gateway.ProgramLogin(new object[] { "ana", password }, out data, out text);
        return gateway;
    }

    /// <summary>A provider made by AS_ApplyUpdates, holding "fila 0" and "fila 1".</summary>
    KNmMgsri Provider(string name)
    {
        KNmMgsri gateway = Connect();
        // AS_ApplyUpdates creates a missing provider on the server, so these two calls leave rows
        // 0 and 1.
        gateway.AS_ApplyUpdates(name, "fila 0", 0, out count, ref owner);
        gateway.AS_ApplyUpdates(name, "fila 1", 0, out count, ref owner);
        return gateway;
    }

    void Restart()
    {
        // The new host uses the same port, so gateways keep their channels but their sessions are
        // gone, while the static server data survives.
        host.Abort();
        host = KNmMgsriServer.Start(port);
    }

    [Fact]
    public void ProgramLoginAtTheServerOfSetAppserver()
    {
        KNmMgsri gateway = new KNmMgsri();
        gateway.Set_Appserver("localhost", port.ToString());
        // An empty password is refused with 1, and the same gateway can still log in afterwards.
        Assert.Equal(1, gateway.ProgramLogin(new object[] { "ana", "" }, out data, out text));
        Assert.Equal("Usuario o clave no válidos", text);
        Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "clave" }, out data, out text));
        Assert.Equal("ana", ((object[])data)[0]);
        Assert.Equal("", text);
    }

    [Fact]
    public void AsignaEmpresaAndEjecutarSQL()
    {
        KNmMgsri gateway = Connect();
        gateway.AsignaEmpresa(new object[] { "EMP01" });
        Assert.Equal(0, gateway.EjecutarSQL(new object[] { "select 1" }, out data, out text));
        // EjecutarSQL echoes the statement together with the company set by AsignaEmpresa on the
        // same session.
        Assert.Equal(new object[] { "select 1", "EMP01" }, data);
        Assert.Equal(1, gateway.EjecutarSQL(new object[] { "" }, out data, out text));
        Assert.Equal("Sentencia SQL vacía", text);
    }

    [Fact]
    public void Generic()
    {
        Assert.Equal(2, Connect().Generic(new object[] { "a", 2 }, out data));
        Assert.Equal(new object[] { "a", 2 }, data);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas()
    {
        Connect().ActualizarSalidas("NM-salida");
        Assert.Contains("NM-salida", KNmMgsriServer.Salidas);
    }

    [Fact]
    public void BuscarPathProgramaArreglo()
    {
        Connect().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-x", "A", "ana", out data);
        Assert.Equal(new object[] { "NM001.exe -x", "NM002.exe -x" }, data);
    }

    [Fact]
    public void GenerarRMT()
    {
        Assert.Equal(3, Connect().GenerarRMT(new object[] { "r1", "r2", "r3" }));
    }

    [Fact]
    public void AS_ApplyUpdatesReturnsDBNullForNull()
    {
        // The server returns null, and the gateway hands it on as DBNull.Value; owner comes back
        // unchanged.
        Assert.Equal(DBNull.Value, Connect().AS_ApplyUpdates("Apply", "fila 0", 0, out count, ref owner));
        Assert.Equal(0, count);
        Assert.Equal("owner", owner);
    }

    [Fact]
    public void AS_GetRecords()
    {
        object parameters = new object[] { "p" };
        // Count 1 takes only the first row; parameters, sent as an array, comes back as an empty
        // string.
        Assert.Equal("fila 0", Provider("Records").AS_GetRecords("Records", 1, out count, 0, "", ref parameters, ref owner));
        Assert.Equal(1, count);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_GetProviderNames()
    {
        // Contains rather than Equal, since the static provider list also holds the providers of
        // other tests.
        Assert.Contains("Names", ((string)Provider("Names").AS_GetProviderNames()).Split(','));
    }

    [Fact]
    public void AS_DataRequest()
    {
        Assert.Equal("x,y", Provider("Data").AS_DataRequest("Data", new object[] { "x", "y" }));
    }

    [Fact]
    public void AS_GetParams()
    {
        Assert.Equal(2, Provider("Params").AS_GetParams("Params", ref owner));
    }

    [Fact]
    public void AS_RowRequest()
    {
        Assert.Equal("fila 1", Provider("Rows").AS_RowRequest("Rows", 1, 0, ref owner));
    }

    [Fact]
    public void AS_Execute()
    {
        KNmMgsri gateway = Provider("Execute");
        object parameters = "p";
        gateway.AS_Execute("Execute", "fila 2", ref parameters, ref owner);
        // AS_Execute appended its command text as row 2, after the two rows from Provider.
        Assert.Equal("fila 1", gateway.AS_RowRequest("Execute", 1, 0, ref owner));
        Assert.Equal("fila 2", gateway.AS_RowRequest("Execute", 2, 0, ref owner));
    }

    [Fact]
    public void ServerFaultsReachTheCallerAsCOMException()
    {
        // Server fault messages arrive unchanged as COMException messages; the second call faults
        // because the empty-password login left the session without a user.
        Assert.Equal("Proveedor no encontrado: Nadie", Assert.Throws<COMException>(() => Connect().AS_GetParams("Nadie", ref owner)).Message);
        Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => Connect("").GenerarRMT(new object[] { "r" })).Message);
    }

    [Fact]
    public void ConvertedArgumentsReachTheServer()
    {
        KNmMgsri gateway = Provider("Converted");
        // DBNull.Value in place of the input array reaches the server as a one-element array
        // holding an empty string, so Generic returns 1.
        Assert.Equal(1, gateway.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { "" }, data);
        Assert.Equal("", gateway.AS_DataRequest("Converted", DBNull.Value));
        object parameters = DBNull.Value;
        // Params given as DBNull.Value or as a plain number are both accepted; Count 0 returns
        // every row, joined by newlines.
        Assert.Equal("fila 0\nfila 1", gateway.AS_GetRecords("Converted", 0, out count, 0, null, ref parameters, ref owner));
        parameters = 5;
        Assert.Equal("fila 0", gateway.AS_GetRecords("Converted", 1, out count, 0, null, ref parameters, ref owner));
    }

    [Fact]
    public void AfterADroppedSessionRetryingCallsLogInAgain()
    {
        KNmMgsri gateway = Provider("Dropped");
        Restart();
        object parameters = DBNull.Value;
        // The first call after a restart still succeeds: the gateway logs in again, and the
        // provider rows survived in static data.
        Assert.Equal("fila 0", gateway.AS_GetRecords("Dropped", 1, out count, 0, "", ref parameters, ref owner));
        Restart();
        // After the second restart, Generic fails instead, with a COMException whose message ends
        // with the inactivity text.
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => gateway.Generic(new object[] { "a" }, out data)).Message);
    }

    /// <summary>
    /// Under Mono a dropped session surfaces as a TimeoutException. The server may have run a call
    /// that timed out, so a change is not sent again.
    /// </summary>
    [Fact]
    public void AfterATimeoutChangesAreNotSentAgain()
    {
        KNmMgsri gateway = Connect();
        Restart();
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[] { "select 2" }, out data, out text)).Message);
        gateway = Connect();
        Restart();
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("Timeout", "fila 0", 0, out count, ref owner)).Message);
    }

    [Fact]
    public void AfterADroppedSessionARefusedLoginIsRaised()
    {
        KNmMgsri gateway = Connect("");
        Restart();
        object parameters = DBNull.Value;
        // The gateway logs in again with the empty password, and the refusal text of ProgramLogin
        // is raised as the COMException message.
        Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => gateway.AS_GetRecords("Nadie", 1, out count, 0, "", ref parameters, ref owner)).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        KNmMgsri gateway = Connect();
        gateway.Dispose();
        Assert.Throws<COMException>(() => gateway.ActualizarSalidas("NM-cerrado"));
        // After Dispose the call fails on the client, and the code never reaches the server's
        // Salidas list.
        Assert.DoesNotContain("NM-cerrado", KNmMgsriServer.Salidas);
    }
}
