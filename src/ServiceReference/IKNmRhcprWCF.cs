namespace KNmRhcprBD.ServiceReference {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRhcprWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRhcprWCF {
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRhcprWCF/AS_ApplyUpdatesResponse")]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRhcprWCF/AS_GetRecordsResponse")]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRhcprWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRhcprWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRhcprWCF/AS_GetParamsResponse")]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRhcprWCF/AS_RowRequestResponse")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/AS_Execute", ReplyAction="http://kactus/IKNmRhcprWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRhcprWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/Generic", ReplyAction="http://kactus/IKNmRhcprWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRhcprWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRhcprWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmRhcprWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRhcprWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmRhcprWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRhcprWCF/BuscarPathProgramaArregloResponse")]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmRhcprWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRhcprWCF/GenerarRMTResponse")]
        int GenerarRMT (object[] pDataIN);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmRhcprWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRhcprWCF/AsignaEmpresaResponse")]
        void AsignaEmpresa (object[] pDataIN);

        [System.ServiceModel.ServiceKnownType(typeof(object[]))]
                [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKNmRhcprWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRhcprWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
