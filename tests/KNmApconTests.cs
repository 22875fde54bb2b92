/*
 * Runs each test against an AppServer host opened in-process on a free loopback port, with a
 * KNmApcon pointed at it by the constructor. xUnit builds a new instance per test, so each test
 * gets its own port, host and client, and Dispose tears both down. Provider records sit in a
 * static dictionary shared by every host in the process, so writing tests use their own provider
 * names to keep their counts apart. Every server call except ProgramLogin faults until the session
 * has a user, so most tests call Login first.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmApconBD;
using Xunit;

// Each test drives KNmApcon over net.tcp against the stand-in server of stubs/AppServer, opened
// in-process on a free loopback port.
public class KNmApconTests : IDisposable
{
    readonly int port;
    ServiceHost host;
    readonly KNmApcon apcon = new KNmApcon();

    public KNmApconTests()
    {
        // Port 0 makes the OS pick a free port; the probe is stopped so the host can bind that
        // same number.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        host = AppServer.Program.Open(port);
        apcon.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        // DisposeClosesTheChannel has already disposed the client once, so this second Dispose
        // must not throw for that test to pass.
        apcon.Dispose();
        host.Abort();
    }

    /// <summary>
    /// The server fills the output with the user name and its session id.
    /// </summary>
    object[] Login(string user = "ana", string password = "clave")
    {
        object output;
        string error;
        Assert.Equal(0, apcon.ProgramLogin(new object[] { user, password }, out output, out error));
        return (object[])output;
    }

    [Fact]
    public void ConnectAndLogin()
    {
        object[] output = Login();
        Assert.Equal("ana", output[0]);
        Assert.False(string.IsNullOrEmpty((string)output[1]));

        object none;
        string error;
        Assert.Equal(1, apcon.ProgramLogin(new object[] { "ana", "" }, out none, out error));
        Assert.Equal("user and password are required", error);
    }

    [Fact]
    public void ProviderReads()
    {
        Login();
        int errors, recsOut;
        object owner = null, param = DBNull.Value;
        apcon.AS_ApplyUpdates("lecturas", "uno", 0, out errors, ref owner);
        // Two records in one provider: GetRecords with Count 1 returns only "uno", and GetParams
        // returns the record count, 2.
        apcon.AS_ApplyUpdates("lecturas", "dos", 0, out errors, ref owner);

        Assert.Contains("lecturas", ((string)apcon.AS_GetProviderNames()).Split(','));
        Assert.Equal("uno", apcon.AS_GetRecords("lecturas", 1, out recsOut, 0, "", ref param, ref owner));
        Assert.Equal(1, recsOut);
        Assert.Equal(2, apcon.AS_GetParams("lecturas", ref owner));
        Assert.Equal("lecturas:fila:3", apcon.AS_RowRequest("lecturas", "fila", 3, ref owner));
        Assert.Equal("lecturas:2:a,7", apcon.AS_DataRequest("lecturas", new object[] { "a", 7 }));
    }

    [Fact]
    public void ProviderWritesAndNullResultBecomesDBNull()
    {
        Login();
        int errors;
        object owner = null;
        // The server returns null here, so this checks the DBNull conversion; owner comes back as
        // the provider's record count, 1.
        Assert.Same(DBNull.Value, apcon.AS_ApplyUpdates("escrituras", "fila", 0, out errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Equal(1, owner);

        object param = 42;
        apcon.AS_Execute("escrituras", "borrar", ref param, ref owner);
        Assert.Equal("escrituras:borrar:42", owner);
    }

    [Fact]
    public void Generic()
    {
        Login();
        object output;
        Assert.Equal(2, apcon.Generic(new object[] { "x", 3 }, out output));
        Assert.Equal(new object[] { "x", 3 }, (object[])output);
    }

    [Fact]
    public void BuscarFechaServidor()
    {
        Login();
        Assert.InRange(apcon.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ProgramCalls()
    {
        Login();
        // Company and program are per-session state that BuscarPathProgramaArreglo reads back as
        // "E01/NM001", so all three calls must share one session.
        apcon.AsignaEmpresa(new object[] { "E01" });
        apcon.ActualizarSalidas("NM001");
        object output;
        apcon.BuscarPathProgramaArreglo(new object[] { "a", "b" }, "p", "T", "U1", out output);
        Assert.Equal(new object[] { "E01/NM001", "a,b", "p", "T", "U1" }, (object[])output);
        Assert.Equal(3, apcon.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void SqlAndProcedures()
    {
        Login();
        object output;
        string error;
        Assert.Equal(0, apcon.EjecutarSQL(new object[] { "select", 1 }, out output, out error));
        Assert.Equal("select 1", ((object[])output)[3]);
        // The result counts the arguments after the procedure name: three elements minus one gives
        // 2.
        Assert.Equal(2, apcon.EjecutaProcedure(new object[] { "sp_total", 5, "x" }, out output, out error));
        Assert.Equal(new object[] { "sp_total(5,x)" }, (object[])output);
    }

    [Fact]
    public void ReconnectsAndLogsInAgain()
    {
        string firstSession = (string)Login("luis")[1];
        // Reads the private field named com by reflection; renaming that field breaks this test.
        var oldChannel = (ICommunicationObject)typeof(KNmApcon).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(apcon);
        // Restarting the host on the same port drops the session, and the new session has no user.
        host.Close();
        host = AppServer.Program.Open(port);

        object output;
        string error;
        // There is no new Login here, so this passes only if KNmApcon reconnects and logs in again
        // as luis on a new session, closing the old channel.
        Assert.Equal(0, apcon.EjecutarSQL(new object[] { "select" }, out output, out error));
        object[] answer = (object[])output;
        Assert.Equal("luis", answer[0]);
        Assert.NotEqual(firstSession, answer[1]);
        Assert.Equal("select", answer[3]);
        Assert.Equal(CommunicationState.Closed, oldChannel.State);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        apcon.Dispose();
        Assert.Throws<COMException>(() => apcon.GenerarRMT(new object[] { 1 }));
    }

    [Fact]
    public void GetRecordsWrapsParamsAndSendsNullCommandTextAsEmpty()
    {
        Login();
        int errors, recsOut;
        object owner = null;
        apcon.AS_ApplyUpdates("params", "fila", 0, out errors, ref owner);

        object param = DBNull.Value;
        // Null CommandText must arrive as "", since the server's Contains would throw on null;
        // DBNull param arrives as one empty element, giving owner "1:".
        Assert.Equal("fila", apcon.AS_GetRecords("params", 5, out recsOut, 0, null, ref param, ref owner));
        Assert.Equal("1:", owner);
        Assert.Equal("", param);
        param = 5;
        // A scalar is wrapped into a one-element array (owner "1:5"), and an array is passed as it
        // is ("2:a,2").
        apcon.AS_GetRecords("params", 5, out recsOut, 0, "", ref param, ref owner);
        Assert.Equal("1:5", owner);
        param = new object[] { "a", 2 };
        apcon.AS_GetRecords("params", 5, out recsOut, 0, "", ref param, ref owner);
        Assert.Equal("2:a,2", owner);
        Assert.Equal("", param);
    }

    [Fact]
    public void DataRequestAndGenericSendDBNullAsEmptyAndRejectNonArrays()
    {
        Login();
        Assert.Equal("p:1:", apcon.AS_DataRequest("p", DBNull.Value));
        object output;
        Assert.Equal(1, apcon.Generic(DBNull.Value, out output));
        Assert.Equal(new object[] { "" }, (object[])output);

        // A value that is neither DBNull nor an array fails with InvalidCastException rather than
        // COMException.
        Assert.Throws<InvalidCastException>(() => apcon.AS_DataRequest("p", "texto"));
        Assert.Throws<InvalidCastException>(() => apcon.Generic("texto", out output));
    }

    [Fact]
    public void ServerFaultBecomesComExceptionWithItsText()
    {
        // Without a login the server faults, and its text must come through as the COMException
        // message.
        var e = Assert.Throws<COMException>(() => apcon.GenerarRMT(new object[] { 1 }));
        Assert.Equal("not logged in: call ProgramLogin first", e.Message);
    }

    [Fact]
    public void CallBeforeSetAppserverFails()
    {
        Assert.Throws<COMException>(() => new KNmApcon().BuscarFechaServidor());
    }
}
