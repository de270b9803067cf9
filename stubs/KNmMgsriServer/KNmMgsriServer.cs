// Stand-in for the application server behind ServiceReference.IKNmMgsriWCF, a whole business
// server with its database that is not rebuilt here. It computes each answer from what the call
// sends, as shared/DESIGN.md describes, so that KNmMgsriBD can be run and tested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmMgsriBD.ServiceReference;

namespace KNmMgsriBD.Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmMgsriServer : IKNmMgsriWCF
    {
        /// <summary>Program codes received by ActualizarSalidas, server-wide.</summary>
        public static readonly List<string> Salidas = new List<string>();
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();

        string user;
        string company;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Start(port);
            Console.WriteLine("KNmMgsriServer listening on net.tcp://localhost:" + port + "/IKNmMgsriWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmMgsriServer));
            host.AddServiceEndpoint(typeof(IKNmMgsriWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmMgsriWCF");
            host.Open();
            return host;
        }

        /// <summary>Prints the call and refuses it when the session has not logged in.</summary>
        void Call(string operation, object first)
        {
            Console.WriteLine(operation + " " + first);
            if (user == null)
                throw new FaultException("Sesión no iniciada");
        }

        /// <summary>The provider's records; the caller holds the lock on providers.</summary>
        static List<string> Records(string provider, bool create = false)
        {
            if (!providers.ContainsKey(provider))
            {
                if (!create)
                    throw new FaultException("Proveedor no encontrado: " + provider);
                providers[provider] = new List<string>();
            }
            return providers[provider];
        }

        static object Item(object[] items, int index)
        {
            return items != null && items.Length > index ? items[index] : null;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = Convert.ToString(Item(pDataIN, 0)), password = Convert.ToString(Item(pDataIN, 1));
            Console.WriteLine("ProgramLogin " + name);
            pDataOUT = new object[0];
            if (name == "" || password == "")
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            user = name;
            pStError = "";
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", Item(pDataIN, 0));
            company = Convert.ToString(Item(pDataIN, 0));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", Item(pDataIN, 0));
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Programa no indicado");
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", Item(pArrPrograma, 0));
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", Item(pDataIN, 0));
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = Convert.ToString(Item(pDataIN, 0));
            Call("EjecutarSQL", sql);
            pDataOUT = new object[0];
            if (sql == "")
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pStError = "";
            pDataOUT = new object[] { sql, company };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName);
            lock (providers)
                Records(ProviderName, true).Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName);
            lock (providers)
            {
                List<string> records = Records(ProviderName);
                string[] sent = (Count > 0 ? records.Take(Count) : records).ToArray();
                RecsOut = sent.Length;
                return string.Join("\n", sent);
            }
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames", "");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName);
            lock (providers)
                Records(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName);
            lock (providers)
                return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName);
            lock (providers)
                return Records(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName);
            lock (providers)
                Records(ProviderName).Add(CommandText);
        }
    }
}
