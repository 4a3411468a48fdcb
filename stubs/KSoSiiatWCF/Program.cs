// Stand-in for KSoSiiatWCF, the Kactus application server (a host program outside this project): it hosts the
// contract IKSoSiiatWCF per session over net.tcp and answers each call from what it receives, logging it.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KSoSiiatBD.ServiceReference;

namespace KSoSiiatWCF
{
    // Mono's WCF passes a FaultException's text to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKSoSiiatWCF
    {
        private string usuario;

        public static void Main(string[] args)
        {
            Iniciar(args.Length > 0 ? int.Parse(args[0]) : 8733);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(int puerto)
        {
            var host = new ServiceHost(typeof(Servidor));
            string address = "net.tcp://localhost:" + puerto + "/KSoSiiatWCF";
            host.AddServiceEndpoint(typeof(IKSoSiiatWCF), new NetTcpBinding(SecurityMode.Transport), address);
            host.Open();
            Console.WriteLine("KSoSiiatWCF escuchando en " + address);
            return host;
        }

        private static string Texto(object[] args) =>
            string.Join(", ", args.Select(a => a is object[] arr ? "[" + Texto(arr) + "]" : Convert.ToString(a)));

        // Logs the call; every operation but ProgramLogin and BuscarFechaServidor needs an accepted login.
        private string Recibe(string op, params object[] args)
        {
            string linea = op + " (" + usuario + "): " + Texto(args);
            Console.WriteLine(linea);
            if (usuario == null && op != "ProgramLogin" && op != "BuscarFechaServidor")
                throw new FaultException(op + ": la sesión no tiene un login aceptado");
            return linea;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibe("ProgramLogin", pDataIN);
            pDataOUT = pDataIN;
            string user = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pStError = user == "" ? "Login rechazado: falta el usuario" : "";
            if (user == "")
                return 1;
            usuario = user;
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibe("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibe("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg) => Recibe("ActualizarSalidas", pStCodProg);

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibe("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibe("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN) => Recibe("AsignaEmpresa", pDataIN);

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibe("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Recibe("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Params.Length;
            return Recibe("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
        }

        public object AS_DataRequest(string ProviderName, object[] Data) => Recibe("AS_DataRequest", ProviderName, Data);

        public object AS_GetProviderNames() => Recibe("AS_GetProviderNames");

        public object AS_GetParams(string ProviderName, ref object OwnerData) => Recibe("AS_GetParams", ProviderName, OwnerData);

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) =>
            Recibe("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Recibe("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = CommandText;
        }
    }
}
