// Does the Delphi MIDAS client's part: creates AppServerProxy, logs in,
// saves the given rows in a provider and reads them back.
// Example.exe host:port service user password provider [row ...]
using System;
using System.Linq;
using AppServerBridge;

public static class Program
{
    public static int Main(string[] args)
    {
        var proxy = new AppServerProxy();
        proxy.Set_Appserver(args[0], args[1]);
        // A return of 1 means the login failed, and error holds the reason.
        if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out _, out var error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());

        object ownerData = null;
        if (args.Length > 5)
        {
            // Rows from the sixth argument on are sent as one delta, joined by newlines. With no
            // rows given, nothing is saved.
            proxy.AS_ApplyUpdates(args[4], string.Join("\n", args.Skip(5)), -1, out _, ref ownerData);
        }
        object parameters = DBNull.Value;
        // A Count of -1 asks for every row.
        Console.WriteLine(proxy.AS_GetRecords(args[4], -1, out var recsOut, 0, null, ref parameters, ref ownerData));
        Console.WriteLine("Registros: " + recsOut);
        proxy.Dispose();
        return 0;
    }
}
