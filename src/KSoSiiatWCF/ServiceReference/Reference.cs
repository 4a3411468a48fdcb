namespace KSoSiiatBD.ServiceReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKSoSiiatWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKSoSiiatWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKSoSiiatWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_GetRecords", ReplyAction="http://kactus/IKSoSiiatWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_DataRequest", ReplyAction="http://kactus/IKSoSiiatWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKSoSiiatWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
                
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_GetParams", ReplyAction="http://kactus/IKSoSiiatWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_RowRequest", ReplyAction="http://kactus/IKSoSiiatWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AS_Execute", ReplyAction="http://kactus/IKSoSiiatWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/ProgramLogin", ReplyAction="http://kactus/IKSoSiiatWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
                
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/Generic", ReplyAction="http://kactus/IKSoSiiatWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKSoSiiatWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/ActualizarSalidas", ReplyAction="http://kactus/IKSoSiiatWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKSoSiiatWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/GenerarRMT", ReplyAction="http://kactus/IKSoSiiatWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/AsignaEmpresa", ReplyAction="http://kactus/IKSoSiiatWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKSoSiiatWCF/EjecutarSQL", ReplyAction="http://kactus/IKSoSiiatWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
