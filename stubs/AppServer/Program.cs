// Stand-in del servidor de aplicaciones, que no se puede tener aquí. Atiende el contrato
// IAppServerWcfService de la biblioteca sobre net.tcp (una instancia por sesión) y guarda los datos
// en una base SQLite en memoria compartida por todas las sesiones. Un paquete de datos es texto:
// filas unidas por "\n", campos unidos por "\t", null como "".
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Mono.Data.Sqlite;
using KNmPnfedBD.ServiceReference;

namespace AppServer
{
    // Sin IncludeExceptionDetailInFaults, el WCF de Mono no envía el texto de una FaultException.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IAppServerWcfService
    {
        static readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        string usuario, empresa;

        static void Main(string[] args)
        {
            db.Open();
            Consultar("CREATE TABLE salidas(programa, usuario, fecha); CREATE TABLE programas(codigo, path); CREATE TABLE rmt(empresa, datos)");
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IAppServerWcfService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("Servidor de aplicaciones escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Ejecuta la SQL con los valores como @p1, @p2… y devuelve cada fila como fila de paquete.</summary>
        static List<string> Consultar(string sql, params object[] valores)
        {
            lock (db)
            using (SqliteCommand cmd = new SqliteCommand(sql, db))
            {
                for (int i = 0; i < valores.Length; i++) cmd.Parameters.AddWithValue("@p" + (i + 1), valores[i]);
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    List<string> filas = new List<string>();
                    while (r.Read())
                    {
                        object[] campos = new object[r.FieldCount];
                        r.GetValues(campos);
                        filas.Add(Fila(campos));
                    }
                    return filas;
                }
            }
        }

        static string Fila(object[] campos) { return string.Join("\t", campos.Select(c => Convert.ToString(c))); }

        static string Tabla(string proveedor) { return "\"" + proveedor + "\""; }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> errores = new List<string>();
            foreach (string fila in ((string)Delta).Split('\n'))
            {
                string[] campos = fila.Split('\t');
                try { Consultar("INSERT INTO " + Tabla(ProviderName) + " VALUES (" + string.Join(", ", campos.Select((c, i) => "@p" + (i + 1))) + ")", campos); }
                catch (SqliteException ex) { errores.Add(ex.Message); }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join("\n", errores);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> filas = Consultar(string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + Tabla(ProviderName) : CommandText,
                Params.Where(p => !"".Equals(p)).ToArray());
            if (Count != -1) filas = filas.Take(Count).ToList();
            RecsOut = filas.Count;
            return string.Join("\n", filas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) { return Fila(Data); }

        public object AS_GetProviderNames()
        {
            return string.Join("\n", Consultar("SELECT name FROM sqlite_master WHERE type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join("\t", Consultar("SELECT name FROM pragma_table_info(@p1)", ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return string.Join("\n", Consultar("SELECT * FROM " + Tabla(ProviderName) + " WHERE rowid = @p1", Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { Consultar(CommandText, Params == null || "".Equals(Params) ? new object[0] : new[] { Params }); }
            catch (SqliteException ex) { throw new FaultException(ex.Message); }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usu = Convert.ToString(pDataIN[0]), clave = Convert.ToString(pDataIN[1]);
            if (usu == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Debe ingresar usuario y clave";
                return 1;
            }
            usuario = usu;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() { return DateTime.Now; }

        public void ActualizarSalidas(string pStCodProg)
        {
            Consultar("INSERT INTO salidas VALUES (@p1, @p2, @p3)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(p => (object)(Consultar("SELECT path FROM programas WHERE codigo = @p1", p).FirstOrDefault() ?? "")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return int.Parse(Consultar("INSERT INTO rmt VALUES (@p1, @p2) RETURNING rowid", empresa, Fila(pDataIN))[0]);
        }

        public void AsignaEmpresa(object[] pDataIN) { empresa = Convert.ToString(pDataIN[0]); }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Consultar((string)pDataIN[0]).ToArray<object>();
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
    }
}
