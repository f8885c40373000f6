// The COM caller's part, as a Delphi MIDAS client plays it: dotnet run --project example -- HOST PORT USER PASSWORD
using System;
using KNmRcuvaBD;

public static class Program
{
    public static int Main(string[] args)
    {
        KNmRcuva appServer = new KNmRcuva();
        appServer.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        // ProgramLogin reports a refused login by returning 1 with the server's text in error
        // rather than by throwing, and the calls below need the session that a successful login
        // opens.
        if (appServer.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine("Fecha del servidor: " + appServer.BuscarFechaServidor());

        int errorCount, recsOut;
        // Both values are passed by ref below and may come back changed.
        object ownerData = null, parameters = DBNull.Value;
        object[] delta = { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
        appServer.AS_ApplyUpdates("dspEjemplo", delta, 0, out errorCount, ref ownerData);
        // A Count of -1 asks for every row of the provider, which here are the two rows just
        // applied, each an object[] printed on its own line.
        object[] rows = (object[])appServer.AS_GetRecords("dspEjemplo", -1, out recsOut, 0, null, ref parameters, ref ownerData);
        foreach (object[] row in rows) Console.WriteLine(string.Join(", ", row));
        Console.WriteLine("Proveedores: " + appServer.AS_GetProviderNames());
        appServer.Dispose();
        return 0;
    }
}
