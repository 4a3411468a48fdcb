// Does the Delphi host's part: mono Ejemplo.exe <host> <port> <user> <password> [sql]
using System;
using KSoSiiatBD;

class Program
{
    static void Main(string[] args)
    {
        // Disposing at the end of the block closes the session.
        using (var kactus = new KSoSiiat())
        {
            kactus.Set_Appserver(args[0], args[1]);
            // The login code and error text are only printed, so the later calls run even after a
            // refused login.
            int codigo = kactus.ProgramLogin(new object[] { args[2], args[3] }, out object salida, out string error);
            Console.WriteLine("ProgramLogin: " + codigo + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
            // A fifth argument replaces the default query SELECT 1, and the output array is joined
            // into one line.
            codigo = kactus.EjecutarSQL(new object[] { args.Length > 4 ? args[4] : "SELECT 1" }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + codigo + " " + string.Join(", ", (object[])salida) + " " + error);
            // DBNull.Value as parameters is sent as one empty item, as the tests expect.
            object parametros = DBNull.Value, owner = null;
            object registros = kactus.AS_GetRecords("Proveedor", -1, out int recsOut, 0, null, ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + recsOut + " " + registros);
            kactus.ActualizarSalidas("Ejemplo");
            Console.WriteLine("ActualizarSalidas: hecho");
        }
    }
}
