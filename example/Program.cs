// Plays the COM client's part: `Example.exe HOST PORT USER` creates the proxy and calls it
// through its COM interfaces, printing one line a call.
using System;
using KGnLogfiBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Renders a value for printing: an object array becomes its items in braces, nested arrays
        /// recursively, so { "ana" } prints as {ana}; anything else goes through Convert.ToString,
        /// which gives an empty string for null.
        /// </summary>
        static string Show(object value)
        {
            object[] items = value as object[];
            return items != null ? "{" + string.Join(", ", Array.ConvertAll(items, Show)) + "}" : Convert.ToString(value);
        }

        public static int Main(string[] args)
        {
            // One proxy object is used through both its COM interfaces: IKGnLogfi for the session
            // services and Midas.IAppServer for the data providers.
            KGnLogfi proxy = new KGnLogfi();
            IKGnLogfi client = proxy;
            Midas.IAppServer provider = proxy;

            // Host and port come from args[0] and args[1] and are set before any other call; with
            // fewer than three arguments the program stops with an IndexOutOfRangeException.
            client.Set_Appserver(args[0], args[1]);
            object data;
            string error;
            // The login array holds the user name from args[2] and a fixed password.
            int result = client.ProgramLogin(new object[] { args[2], "secret" }, out data, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(data) + " " + error);
            // A nonzero result means the login failed, so the program exits with 1 before any of
            // the calls that follow.
            if (result != 0)
                return 1;

            client.AsignaEmpresa(new object[] { "ACME" });
            Console.WriteLine("AsignaEmpresa: ACME");
            result = client.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS clients (code TEXT, name TEXT)" }, out data, out error);
            Console.WriteLine("EjecutarSQL create: " + result + " " + error);
            // Element 0 is the statement text and the remaining elements are the values for @p1 to
            // @p4, in order.
            result = client.EjecutarSQL(new object[] { "INSERT INTO clients VALUES (@p1, @p2), (@p3, @p4)", "C1", "Ana", "C2", "Luis" }, out data, out error);
            Console.WriteLine("EjecutarSQL insert: " + result + " " + error);

            int count;
            // parameters and owner go by ref and count by out, so all three must be variables;
            // parameters starts as DBNull.Value and owner as null.
            object parameters = DBNull.Value, owner = null;
            object records = provider.AS_GetRecords("clients", -1, out count, 0, null, ref parameters, ref owner);
            // The rows come back as one string with a newline between rows; the newlines are
            // replaced so that all rows print on one line.
            Console.WriteLine("AS_GetRecords: " + count + " rows: " + records.ToString().Replace("\n", "; "));
            // The delta is one row given as comma-separated fields.
            object errors = provider.AS_ApplyUpdates("clients", "C3,Eva", 0, out count, ref owner);
            Console.WriteLine("AS_ApplyUpdates: " + count + " errors " + errors);
            Console.WriteLine("AS_GetProviderNames: " + provider.AS_GetProviderNames());
            Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());
            client.ActualizarSalidas("P01");
            Console.WriteLine("ActualizarSalidas: P01");
            proxy.Dispose();
            Console.WriteLine("Dispose: done");
            return 0;
        }
    }
}
