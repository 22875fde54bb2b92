// Stand-in for the application server that KNmApcon calls over IAppServerWcf. The real server is
// another program that can't be had here; this one only lets the library's code run: its answers
// are computed from the arguments that arrive and the session's state, and its provider records
// live in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmApconBD.ServiceReference;

namespace AppServer
{
    // Mono's server sends a FaultException's own text only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerWcf
    {
        static readonly Dictionary<string, List<string>> records = new Dictionary<string, List<string>>();

        string user;
        string company = "";
        string program = "";

        string LoggedIn()
        {
            if (user == null)
                throw new FaultException("not logged in: call ProgramLogin first");
            return user;
        }

        List<string> Provider(string name)
        {
            List<string> list;
            if (!records.TryGetValue(name, out list))
                records[name] = list = new List<string>();
            return list;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            string name = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[0]) : "";
            if (name == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "user and password are required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (records)
            {
                var list = Provider(ProviderName);
                list.Add(Convert.ToString(Delta));
                OwnerData = list.Count;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            string[] found;
            lock (records)
                found = Provider(ProviderName).Where(r => r.Contains(CommandText)).Take(Count).ToArray();
            RecsOut = found.Length;
            OwnerData = Params.Length + ":" + string.Join(",", Params);
            return string.Join(",", found);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (records)
                return string.Join(",", records.Where(p => p.Value.Count > 0).Select(p => p.Key).OrderBy(n => n));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            lock (records)
                return Provider(ProviderName).Count;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return ProviderName + ":" + Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn();
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            OwnerData = ProviderName + ":" + CommandText + ":" + Params;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            program = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = new object[] { company + "/" + program, string.Join(",", pArrPrograma), pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { LoggedIn(), OperationContext.Current.SessionId, company, string.Join(" ", pDataIN) };
            pStError = "";
            return 0;
        }

        public int EjecutaProcedure(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            LoggedIn();
            pDataOut = new object[] { pDataIn[0] + "(" + string.Join(",", pDataIn.Skip(1)) + ")" };
            pStError = "";
            return pDataIn.Length - 1;
        }
    }

    public static class Program
    {
        /// <summary>Opens the stand-in on net.tcp://localhost:{port}/; the tests call it too.</summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService), new Uri("net.tcp://localhost:" + port + "/"));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var host = Open(int.Parse(args[0]));
            Console.WriteLine("AppServer stand-in listening on " + host.BaseAddresses[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
