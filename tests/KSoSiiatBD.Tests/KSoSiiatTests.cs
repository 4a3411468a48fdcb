using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KSoSiiatBD;
using KSoSiiatWCF;
using Xunit;

// Each test calls KSoSiiat as the Delphi host does, against the KSoSiiatWCF stand-in hosted here.
public class KSoSiiatTests : IDisposable
{
    private readonly int puerto;
    private ServiceHost host;
    private readonly Log log = new Log();
    private readonly KSoSiiat kactus = new KSoSiiat();

    public KSoSiiatTests()
    {
        // Port 0 lets the system pick a free port, and the listener stops at once so the host can
        // take it.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        // SetOut is process-wide, so the server's Console lines, including the listening message
        // from Iniciar, land in this test's log.
        Console.SetOut(log);
        host = Servidor.Iniciar(puerto);
        kactus.Set_Appserver("localhost", puerto.ToString());
    }

    public void Dispose()
    {
        // Dispose_ClosesSession has already disposed the client, so a second Dispose must not
        // throw.
        kactus.Dispose();
        host.Abort();
    }

    private object[] Login(string usuario = "ana")
    {
        Assert.Equal(0, kactus.ProgramLogin(new object[] { usuario, "clave" }, out object salida, out string error));
        Assert.Equal("", error);
        return (object[])salida;
    }

    private void DropSessions()
    {
        // Abort drops every server session, including the remembered user; the new host listens on
        // the same port.
        host.Abort();
        host = Servidor.Iniciar(puerto);
    }

    // The server logs (runs) each call, then answers after the client's operation timeout.
    private class Log : StringWriter
    {
        public int Espera;
        /// <summary>
        /// Recibe logs before the operation returns, so sleeping here delays the server's reply.
        /// </summary>
        public override void WriteLine(string linea) { base.WriteLine(linea); Thread.Sleep(Espera); }
    }

    private void ServerAnswersLate()
    {
        // Reads the private field com; if it is renamed, GetField returns null and this line
        // throws.
        var canal = (IContextChannel)typeof(KSoSiiat).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kactus);
        canal.OperationTimeout = TimeSpan.FromMilliseconds(500);
        // 2000 ms against a 500 ms timeout: later calls reach the server and are logged, but their
        // replies arrive too late.
        log.Espera = 2000;
    }

    /// <summary>
    /// Split yields one more piece than matches: text found twice gives three pieces, so 2.
    /// </summary>
    private int Veces(string texto) => log.ToString().Split(new[] { texto }, StringSplitOptions.None).Length - 1;

    [Fact]
    public void ProgramLogin_OpensSessionAndReturnsServerCode()
    {
        Assert.Equal(new object[] { "ana", "clave" }, Login());
        // The server refuses an empty user with code 1, and its error text is passed through.
        Assert.Equal(1, kactus.ProgramLogin(new object[] { "" }, out object salida, out string error));
        Assert.Contains("falta el usuario", error);
    }

    [Fact]
    public void ProgramLogin_ServerGoneGivesZeroAndErrorText()
    {
        Login();
        host.Abort();
        // With the server gone the client gives 0, also the success code, so only the non-empty
        // error marks the failure.
        Assert.Equal(0, kactus.ProgramLogin(new object[] { "ana" }, out object salida, out string error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsServerClock()
    {
        Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void Generic_SendsArrayAndDBNullAsEmptyItem()
    {
        Login();
        Assert.Equal(2, kactus.Generic(new object[] { "P1", 7 }, out object salida));
        Assert.Equal(new object[] { "P1", 7 }, salida);
        // DBNull.Value is expected to go as a one-item array holding an empty string, echoed back
        // with length 1.
        Assert.Equal(1, kactus.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
    }

    [Fact]
    public void ActualizarSalidas_AndAsignaEmpresa_ReachServer()
    {
        Login();
        kactus.ActualizarSalidas("NOMINA01");
        kactus.AsignaEmpresa(new object[] { "EMP9" });
        Assert.Contains("ActualizarSalidas (ana): NOMINA01", log.ToString());
        Assert.Contains("AsignaEmpresa (ana): EMP9", log.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsServerOutput()
    {
        Login();
        kactus.BuscarPathProgramaArreglo(new object[] { "PRG" }, "-x", "A", "U1", out object salida);
        Assert.Equal(new object[] { "PRG", "-x", "A", "U1" }, salida);
    }

    [Fact]
    public void GenerarRMT_And_EjecutarSQL_ReturnServerAnswer()
    {
        Login();
        Assert.Equal(3, kactus.GenerarRMT(new object[] { 1, 2, 3 }));
        Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out object salida, out string error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
        Assert.Equal("", error);
        ServerAnswersLate();
        var fallo = Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "INSERT 1" }, out salida, out error));
        Assert.Contains("El tiempo de inactividad ha sido superado", fallo.Message);
        // One log entry means the timed-out call reached the server once and was not sent again.
        Assert.Equal(1, Veces("EjecutarSQL (ana): INSERT 1"));
    }

    [Fact]
    public void MidasRead_ReachesServerWithArguments()
    {
        Login();
        object owner = "o", parametros = DBNull.Value;
        Assert.Equal("AS_GetProviderNames (ana): ", kactus.AS_GetProviderNames());
        Assert.Equal("AS_GetParams (ana): Prov, o", kactus.AS_GetParams("Prov", ref owner));
        Assert.Equal("AS_RowRequest (ana): Prov, fila, 2, o", kactus.AS_RowRequest("Prov", "fila", 2, ref owner));
        Assert.Equal("AS_DataRequest (ana): Prov, [a, b]", kactus.AS_DataRequest("Prov", new object[] { "a", "b" }));
        Assert.Equal("AS_DataRequest (ana): Prov, []", kactus.AS_DataRequest("Prov", DBNull.Value));
        // A null CommandText prints as an empty field; DBNull.Value arrives as the one-item array
        // holding "", which Texto prints as [], so RecsOut is 1 and parametros comes back as "".
        Assert.Equal("AS_GetRecords (ana): Prov, -1, 0, , [], o",
            kactus.AS_GetRecords("Prov", -1, out int recs, 0, null, ref parametros, ref owner));
        Assert.Equal(1, recs);
        Assert.Equal("", parametros);
    }

    [Fact]
    public void AS_GetRecords_SendsArrayAsItIsAndSingleValueAsOneItem()
    {
        Login();
        object owner = null, parametros = new object[] { "p1", "p2" };
        Assert.Contains("SQL, [p1, p2]", (string)kactus.AS_GetRecords("Prov", 5, out int recs, 0, "SQL", ref parametros, ref owner));
        Assert.Equal(2, recs);
        parametros = 42;
        // A single value is wrapped as a one-item array, so RecsOut drops to 1.
        Assert.Contains("SQL, [42]", (string)kactus.AS_GetRecords("Prov", 5, out recs, 0, "SQL", ref parametros, ref owner));
        Assert.Equal(1, recs);
    }

    [Fact]
    public void MidasWrite_ReturnsCountsOwnerDataAndParams()
    {
        Login();
        object owner = "o", parametros = null;
        // The server returns null, expected back as DBNull.Value; the byte array is not an
        // object[], so Texto logs its type name.
        Assert.Equal(DBNull.Value, kactus.AS_ApplyUpdates("Prov", new byte[] { 1, 2 }, -1, out int errores, ref owner));
        Assert.Equal(0, errores);
        Assert.Equal("o", owner);
        kactus.AS_Execute("Prov", "DELETE X", ref parametros, ref owner);
        // The server sets Params to the command text, and the ref argument carries it back.
        Assert.Equal("DELETE X", parametros);
        Assert.Contains("AS_ApplyUpdates (ana): Prov, System.Byte[], -1, o", log.ToString());
        ServerAnswersLate();
        Assert.Throws<COMException>(() => kactus.AS_ApplyUpdates("Prov", new byte[] { 3 }, -1, out errores, ref owner));
        // Two entries: the first call and the one that timed out, with no resend.
        Assert.Equal(2, Veces("AS_ApplyUpdates (ana)"));
    }

    [Fact]
    public void ServerFault_BecomesCOMExceptionWithItsMessage()
    {
        // Without a login the server throws a FaultException, whose text becomes the COMException
        // message.
        var error = Assert.Throws<COMException>(() => kactus.Generic(new object[] { "x" }, out object salida));
        Assert.Contains("la sesión no tiene un login aceptado", error.Message);
    }

    [Fact]
    public void LostSession_IsReopenedAndLoggedInAgain()
    {
        Login("luis");
        DropSessions();
        object parametros = "p", owner = null;
        // The log shows luis, so the client reopened the session and repeated the last login
        // before this call.
        Assert.Contains("AS_GetRecords (luis): Prov, 1, 0, SELECT 2, [p]",
            (string)kactus.AS_GetRecords("Prov", 1, out int recs, 0, "SELECT 2", ref parametros, ref owner));
    }

    [Fact]
    public void LostSession_RefusedLoginThrowsServerError()
    {
        Login();
        // After the drop, the reconnect repeats this refused login, so the later call fails with
        // the refusal text.
        kactus.ProgramLogin(new object[] { "" }, out object salida, out string error);
        DropSessions();
        object parametros = "p", owner = null;
        var fallo = Assert.Throws<COMException>(() => kactus.AS_GetRecords("Prov", 1, out int recs, 0, "x", ref parametros, ref owner));
        Assert.Contains("falta el usuario", fallo.Message);
    }

    [Fact]
    public void LostSession_CallWithoutRecoveryGivesInactivityMessage()
    {
        Login();
        DropSessions();
        // Unlike AS_GetRecords, Generic is expected not to reconnect here, failing with the
        // inactivity text.
        var fallo = Assert.Throws<COMException>(() => kactus.Generic(new object[] { "x" }, out object salida));
        Assert.Contains("El tiempo de inactividad ha sido superado", fallo.Message);
    }

    [Fact]
    public void Dispose_ClosesSession()
    {
        Login();
        kactus.Dispose();
        // Even a call that needs no login is expected to throw after Dispose.
        Assert.Throws<COMException>(() => kactus.BuscarFechaServidor());
    }
}
