// Stand-in for the Kactus application server KNmHeliqWCF, which cannot be had here.
// It lets AppServerProxy's calls run: providers are in-memory tables of text rows,
// shared by all sessions; a data packet is the rows joined by "\n".
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace KNmHeliqWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKNmHeliqWCF
    {
        private static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        private static readonly List<KeyValuePair<ServiceHostBase, IContextChannel>> Sessions = new List<KeyValuePair<ServiceHostBase, IContextChannel>>();
        private bool logged;
        private object company;

        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(Server));
            host.AddServiceEndpoint(typeof(IKNmHeliqWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/KNmHeliqWCF");
            host.Closing += (sender, e) =>
            {
                // Mono leaves a closed host's sessions open: end them, as a restart of the real server does.
                lock (Sessions)
                {
                    Sessions.FindAll(session => session.Key == host).ForEach(session => session.Value.Abort());
                    Sessions.RemoveAll(session => session.Key == host);
                }
            };
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8733;
            Start(port);
            Console.WriteLine("KNmHeliqWCF listening on net.tcp://localhost:" + port + "/KNmHeliqWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void CheckLogin()
        {
            if (!logged)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        // The provider's rows, created empty when it has none; callers hold the lock on Providers.
        private List<string> Table(string name)
        {
            CheckLogin();
            if (!Providers.TryGetValue(name, out var rows))
            {
                Providers[name] = rows = new List<string>();
            }
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Providers) Table(ProviderName).AddRange(((string)Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Providers)
            {
                var rows = Table(ProviderName);
                var records = Count < 0 ? rows.ToList() : rows.Take(Count).ToList();
                RecsOut = records.Count;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join("\n", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Providers) return string.Join("\n", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers) OwnerData = Table(ProviderName).Count;
            return company;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (Providers) return Table(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers) OwnerData = Table(ProviderName).RemoveAll(row => row == CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave invalidos";
                return 1;
            }
            logged = true;
            lock (Sessions) Sessions.Add(new KeyValuePair<ServiceHostBase, IContextChannel>(OperationContext.Current.Host, OperationContext.Current.Channel));
            pDataOUT = new object[] { pDataIN[0] };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (Providers) Table("SALIDAS").Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(program => "Programas/" + program + ".exe").ToArray<object>();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            lock (Providers) Table("RMT").AddRange(pDataIN.Select(Convert.ToString));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            lock (Providers)
            {
                pDataOUT = null;
                pStError = "";
                if (!Providers.TryGetValue((string)pDataIN[0], out var rows))
                {
                    pStError = "Tabla " + pDataIN[0] + " no existe";
                    return 1;
                }
                pDataOUT = rows.ToArray<object>();
                return 0;
            }
        }
    }
}
