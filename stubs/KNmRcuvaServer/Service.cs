// Stand-in for the Kactus application server: the service object of one session. The providers' rows
// are one store for the whole server, kept under its lock.
using System;
using System.Collections.Generic;
using System.Linq;
using KNmRcuvaBD.ServiceReference;

namespace KNmRcuvaServer
{
    public class Service : IKNmRcuvaWCF
    {
        readonly Dictionary<string, List<object>> providers;

        public Service(Dictionary<string, List<object>> providers)
        {
            this.providers = providers;
        }

        public bool LoggedIn { get; private set; }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN[0]);
            if (user == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no valido";
                return 1;
            }
            pDataOUT = new object[] { user };
            pStError = "";
            LoggedIn = true;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Console.WriteLine("AsignaEmpresa " + pDataIN[0]);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object DiasTrabajados(object[] pDataIn, out object[] pDataOut)
        {
            pDataOut = pDataIn;
            return ((DateTime)pDataIn[1] - (DateTime)pDataIn[0]).Days + 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (providers)
            {
                List<object> rows;
                if (!providers.TryGetValue(ProviderName, out rows)) providers[ProviderName] = rows = new List<object>();
                rows.AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (providers)
            {
                List<object> rows = Rows(ProviderName);
                object[] records = rows.Take(Count == -1 ? rows.Count : Count).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_GetProviderNames()
        {
            lock (providers) return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (providers) return Rows(ProviderName).Count;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = CommandText;
        }

        List<object> Rows(string ProviderName)
        {
            List<object> rows;
            if (!providers.TryGetValue(ProviderName, out rows)) throw new InvalidOperationException("Proveedor " + ProviderName + " no existe");
            return rows;
        }
    }
}
