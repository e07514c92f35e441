namespace KNmImctmBD.ServiceReference {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmImctmWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmImctmWCF {

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmImctmWCF/AS_ApplyUpdatesResponse")]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmImctmWCF/AS_GetRecordsResponse")]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmImctmWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmImctmWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_GetParams", ReplyAction="http://kactus/IKNmImctmWCF/AS_GetParamsResponse")]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmImctmWCF/AS_RowRequestResponse")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AS_Execute", ReplyAction="http://kactus/IKNmImctmWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/ProgramLogin", ReplyAction="http://kactus/IKNmImctmWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        

        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/Generic", ReplyAction="http://kactus/IKNmImctmWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmImctmWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmImctmWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmImctmWCF/BuscarPathProgramaArregloResponse")]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/GenerarRMT", ReplyAction="http://kactus/IKNmImctmWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmImctmWCF/AsignaEmpresaResponse")]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmImctmWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmImctmWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
