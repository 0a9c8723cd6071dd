#pragma warning disable 1591

namespace LanguageServiceReference {
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://translate.cyvotro.example/")]
    public partial class Language {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.Guid Id { get; set; }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://translate.cyvotro.example/")]
    public partial class ProjectItem {
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Key { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Value { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ExtendedData { get; set; }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://translate.cyvotro.example/")]
    public partial class ProjectLanguage {
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public ProjectItem[] Data { get; set; }
    }
    
    /// <remarks/>
    [System.Runtime.Serialization.DataContractAttribute(Name="User", Namespace="http://schemas.datacontract.org/2004/07/LanguageService")]
    public partial class User {
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://translate.cyvotro.example/", ConfigurationName="LanguageServiceReference.IInfoService")]
    public interface IInfoService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IInfoService/GetSoftwareLanguageList", ReplyAction="http://translate.cyvotro.example/IInfoService/GetSoftwareLanguageListResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LanguageServiceReference.Language[] GetSoftwareLanguageList(string softwareName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IInfoService/GetLanguage", ReplyAction="http://translate.cyvotro.example/IInfoService/GetLanguageResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        LanguageServiceReference.ProjectLanguage GetLanguage(System.Guid projectId, System.Guid langId);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface IInfoServiceChannel : LanguageServiceReference.IInfoService, System.ServiceModel.IClientChannel {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class InfoServiceClient : System.ServiceModel.ClientBase<LanguageServiceReference.IInfoService>, LanguageServiceReference.IInfoService {
        
        /// <summary>
        /// The address comes from the SYSANIA_LANG_SERVICE setting, else the service's own.
        /// </summary>
        public InfoServiceClient() : 
                base(InfoServiceClient.GetDefaultBinding(), new System.ServiceModel.EndpointAddress(System.Environment.GetEnvironmentVariable("SYSANIA_LANG_SERVICE") ?? "http://translate.cyvotro.example/CyvotroLanguageService.svc")) {
        }
        
        public InfoServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public LanguageServiceReference.Language[] GetSoftwareLanguageList(string softwareName) {
            return base.Channel.GetSoftwareLanguageList(softwareName);
        }
        
        public LanguageServiceReference.ProjectLanguage GetLanguage(System.Guid projectId, System.Guid langId) {
            return base.Channel.GetLanguage(projectId, langId);
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
            result.MaxBufferSize = int.MaxValue;
            result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            result.MaxReceivedMessageSize = 2147483647;
            result.AllowCookies = true;
            return result;
        }
    }
}
#pragma warning restore 1591
