// Stand-in for the remote application server: one instance a session, every answer computed
// from what it is sent, over one in-memory SQLite database shared by all sessions (a provider
// name is a table name).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using KGnLogfiBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IKGnLogfiWCF
    {
        static readonly SqliteConnection Db = new SqliteConnection("Data Source=:memory:");

        readonly List<string> exitedPrograms = new List<string>();
        string user;
        object company;

        static AppServerService()
        {
            Db.Open();
        }

        #region Helpers
        void Received(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (user == null && operation != "ProgramLogin" && operation != "BuscarFechaServidor")
                throw new FaultException("The session is not logged in: call ProgramLogin first");
        }

        static string Show(object value)
        {
            object[] items = value as object[];
            if (items != null)
                return "{" + string.Join(", ", items.Select(Show)) + "}";
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static string Table(string providerName)
        {
            return "\"" + providerName.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Runs the statement with values bound as @p1, @p2, ...; rows come back one string a row.</summary>
        static List<string> Query(string sql, IEnumerable<object> values, out int changed)
        {
            lock (Db)
                using (SqliteCommand command = new SqliteCommand(sql, Db))
                {
                    int n = 0;
                    foreach (object value in values)
                        command.Parameters.AddWithValue("@p" + ++n, value);
                    List<string> rows = new List<string>();
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            rows.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount)
                                .Select(i => Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture))));
                        changed = reader.RecordsAffected;
                    }
                    return rows;
                }
        }

        static List<string> Query(string sql, params object[] values)
        {
            int changed;
            return Query(sql, values, out changed);
        }
        #endregion

        #region Data providers
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Received("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            string[] fields = Convert.ToString(Delta).Split(',');
            string sql = "INSERT INTO " + Table(ProviderName) + " VALUES ("
                + string.Join(", ", fields.Select((f, i) => "@p" + (i + 1))) + ")";
            try
            {
                Query(sql, fields);
                ErrorCount = 0;
                return null;
            }
            catch (SqliteException ex)
            {
                ErrorCount = 1;
                return ex.Message;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Received("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            List<string> rows = Query(CommandText == "" ? "SELECT * FROM " + Table(ProviderName) : CommandText, Params);
            if (Count != -1)
                rows = rows.Take(Count).ToList();
            RecsOut = rows.Count;
            return string.Join("\n", rows);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Received("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Received("AS_GetProviderNames");
            return string.Join(",", Query("SELECT name FROM sqlite_master WHERE type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Received("AS_GetParams", ProviderName, OwnerData);
            return string.Join(",", Query("SELECT name FROM pragma_table_info(@p1)", ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Received("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            string key = Convert.ToString(Row, CultureInfo.InvariantCulture);
            return string.Join("\n", Query("SELECT * FROM " + Table(ProviderName))
                .Where(row => row.Split(',')[0] == key));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Received("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            int changed;
            Query(CommandText, new[] { Params }, out changed);
            OwnerData = changed;
        }
        #endregion

        #region Session services
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("ProgramLogin", (object)pDataIN);
            string name = Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Login refused: the user name is empty";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Received("Generic", (object)pDataIN);
            pDataOUT = new[] { company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Received("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Received("ActualizarSalidas", pStCodProg);
            exitedPrograms.Add(pStCodProg);
            Console.WriteLine("Programs exited by " + user + ": " + string.Join(",", exitedPrograms));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Received("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(program + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Received("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Received("AsignaEmpresa", (object)pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Received("EjecutarSQL", (object)pDataIN);
            try
            {
                pDataOUT = Query(Convert.ToString(pDataIN[0]), pDataIN.Skip(1).ToArray()).ToArray<object>();
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }
        #endregion
    }
}
