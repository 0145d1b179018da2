/*
 * Runs AppServerProxy against the in-process Server over net.tcp and checks what each call
 * returns. ServerFixture hosts one Server for the whole class through IClassFixture, while xUnit
 * builds a new AppServerProxyTests for each test, so every test gets its own logged-in proxy and
 * disposes it afterwards. The server's provider tables are static and shared by every session, so
 * each test uses its own provider name, and tests that read a shared table check membership rather
 * than equality.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServerBridge;
using KNmHeliqWCF;
using Xunit;

public class ServerFixture : IDisposable
{
    /// <summary>
    /// LostSessionIsOpenedAgain starts and closes its own host on 18734, so the shared host on this
    /// port is never restarted.
    /// </summary>
    public const int Port = 18733;
    private readonly ServiceHost host = Server.Start(Port);

    public void Dispose()
    {
        host.Close();
    }
}

public class AppServerProxyTests : IClassFixture<ServerFixture>, IDisposable
{
    /// <summary>
    /// Connect asserts a login result of 0, so a failed login fails the test before its body runs.
    /// </summary>
    private readonly AppServerProxy proxy = Connect();

    public void Dispose()
    {
        proxy.Dispose();
    }

    /// <summary>
    /// Sets the address but does not log in, which is what CallBeforeLoginFails needs.
    /// </summary>
    private static AppServerProxy Open(int port = ServerFixture.Port)
    {
        var proxy = new AppServerProxy();
        proxy.Set_Appserver("localhost:" + port, "KNmHeliqWCF");
        return proxy;
    }

    private static AppServerProxy Connect(int port = ServerFixture.Port)
    {
        var proxy = Open(port);
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out _, out _));
        return proxy;
    }

    /// <summary>
    /// The server splits the delta on '\n', so "a\nb" adds the two rows "a" and "b".
    /// </summary>
    private static void Save(AppServerProxy proxy, string provider, string rows)
    {
        object ownerData = null;
        proxy.AS_ApplyUpdates(provider, rows, -1, out _, ref ownerData);
    }

    /// <summary>
    /// A Count of -1 takes the server's Count &lt; 0 branch, which returns every row joined by
    /// "\n".
    /// </summary>
    private static object Records(AppServerProxy proxy, string provider)
    {
        object parameters = null, ownerData = null;
        return proxy.AS_GetRecords(provider, -1, out _, 0, "", ref parameters, ref ownerData);
    }

    [Fact]
    public void LoginChecksUserAndPassword()
    {
        Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out var dataOut, out _));
        Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        // Either an empty user or an empty password makes the server answer 1.
        Assert.Equal(1, proxy.ProgramLogin(new object[] { "ana", "" }, out _, out var error));
        Assert.Equal("Usuario o clave invalidos", error);
    }

    [Fact]
    public void AppliedRowsAreReadBack()
    {
        object ownerData = null;
        // The server returns null here, but the test expects the proxy to give DBNull.Value.
        Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("GUARDAR", "a\nb\nc", -1, out var errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        object parameters = DBNull.Value;
        // Count 2 takes the first two of "a", "b", "c", giving "a\nb" and RecsOut 2.
        Assert.Equal("a\nb", proxy.AS_GetRecords("GUARDAR", 2, out var recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
    }

    [Fact]
    public void ProviderNamesListTheProvider()
    {
        Save(proxy, "NOMBRES", "a");
        // Contains rather than Equal, because the name list also holds every other test's
        // providers.
        Assert.Contains("NOMBRES", ((string)proxy.AS_GetProviderNames()).Split('\n'));
    }

    [Fact]
    public void ParamsGiveTheCompanyAndRowCount()
    {
        proxy.AsignaEmpresa(new object[] { "ACME" });
        Save(proxy, "PARAMETROS", "a\nb");
        object ownerData = null;
        Assert.Equal("ACME", proxy.AS_GetParams("PARAMETROS", ref ownerData));
        // The server writes the table's row count, 2, into OwnerData, and returns the company that
        // AsignaEmpresa set for this session.
        Assert.Equal(2, ownerData);
    }

    [Fact]
    public void RowRequestGivesTheRowAtTheIndex()
    {
        Save(proxy, "FILAS", "a\nb");
        object ownerData = null;
        // Row is a zero-based index, so 1 selects the second row, "b".
        Assert.Equal("b", proxy.AS_RowRequest("FILAS", 1, 0, ref ownerData));
    }

    [Fact]
    public void DataRequestSendsTheItems()
    {
        // Both an empty array and a single empty item join to "", so DBNull.Value is expected to
        // give "".
        Assert.Equal("", proxy.AS_DataRequest("DATOS", DBNull.Value));
        Assert.Equal("x\ny", proxy.AS_DataRequest("DATOS", new object[] { "x", "y" }));
    }

    [Fact]
    public void ExecuteDeletesTheMatchingRows()
    {
        Save(proxy, "BORRAR", "a\nb\na");
        object parameters = null, ownerData = null;
        proxy.AS_Execute("BORRAR", "a", ref parameters, ref ownerData);
        // RemoveAll deletes both "a" rows and reports 2, which leaves only "b".
        Assert.Equal(2, ownerData);
        Assert.Equal("b", Records(proxy, "BORRAR"));
    }

    [Fact]
    public void GenericWithNoDataSendsOneEmptyItem()
    {
        // Generic echoes its input and returns its length, so 1 and { "" } show that the proxy
        // sends DBNull.Value as one empty string.
        Assert.Equal(1, proxy.Generic(DBNull.Value, out var dataOut));
        Assert.Equal(new object[] { "" }, (object[])dataOut);
    }

    [Fact]
    public void ServerDateIsNow()
    {
        // The tolerance covers the time the call takes.
        Assert.True(Math.Abs((proxy.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
    }

    [Fact]
    public void ExitsAreRecorded()
    {
        proxy.ActualizarSalidas("PRG01");
        // ActualizarSalidas appends to the shared SALIDAS table, hence Contains.
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SALIDAS" }, out var rows, out _));
        Assert.Contains("PRG01", (object[])rows);
    }

    [Fact]
    public void ProgramPathsAreGivenForEachProgram()
    {
        proxy.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "", "", "", out var paths);
        Assert.Equal(new object[] { "Programas/A.exe", "Programas/B.exe" }, (object[])paths);
    }

    [Fact]
    public void GenerarRMTCountsTheItems()
    {
        Assert.Equal(2, proxy.GenerarRMT(new object[] { "r1", "r2" }));
    }

    [Fact]
    public void EjecutarSQLGivesTheRowsOrAnError()
    {
        Save(proxy, "SQL", "a\nb");
        Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SQL" }, out var rows, out _));
        Assert.Equal(new object[] { "a", "b" }, (object[])rows);
        // EjecutarSQL does not create a missing table, so "X" must stay unsaved in every test.
        Assert.Equal(1, proxy.EjecutarSQL(new object[] { "X" }, out _, out var error));
        Assert.Equal("Tabla X no existe", error);
    }

    [Fact]
    public void LostSessionIsOpenedAgain()
    {
        const int port = 18734;
        var host = Server.Start(port);
        using (var lost = Connect(port))
        {
            Save(lost, "PERDIDA", "a");
            host.Close();
            // Closing the host aborts its sessions. Rows survive the restart because the tables
            // are static, so the read after it checks that the proxy opens a session again.
            host = Server.Start(port);
            Assert.Equal("a", Records(lost, "PERDIDA"));
            host.Close();
            // With no host listening, the test expects ProgramLogin to return 1 with a message
            // rather than throw.
            Assert.Equal(1, lost.ProgramLogin(new object[] { "ana", "clave" }, out _, out var error));
            Assert.NotEmpty(error);
        }
    }

    [Fact]
    public void CallBeforeLoginFails()
    {
        using (var fresh = Open())
        {
            // The server throws a FaultException, and the test expects it to reach the caller as a
            // COMException with the same message.
            var error = Assert.Throws<COMException>(() => fresh.AS_GetProviderNames());
            Assert.Equal("Sesion no iniciada", error.Message);
        }
    }

    [Fact]
    public void CallAfterDisposeFails()
    {
        // The class's Dispose calls proxy.Dispose again after this test, so a second Dispose must
        // not throw.
        proxy.Dispose();
        Assert.Throws<COMException>(() => proxy.GenerarRMT(new object[] { "r" }));
    }
}
