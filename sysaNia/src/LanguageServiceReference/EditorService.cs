#pragma warning disable 1591

namespace LanguageServiceReference {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://translate.cyvotro.example/", ConfigurationName="LanguageServiceReference.IEditorService")]
    public interface IEditorService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/AddProcess", ReplyAction="http://translate.cyvotro.example/IEditorService/AddProcessResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool AddProcess(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId, string value, string extended);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/AddProcess", ReplyAction="http://translate.cyvotro.example/IEditorService/AddProcessResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<bool> AddProcessAsync(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId, string value, string extended);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/EditProcessGroup", ReplyAction="http://translate.cyvotro.example/IEditorService/EditProcessGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool EditProcessGroup(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/EditProcessGroup", ReplyAction="http://translate.cyvotro.example/IEditorService/EditProcessGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<bool> EditProcessGroupAsync(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/RemoveProcess", ReplyAction="http://translate.cyvotro.example/IEditorService/RemoveProcessResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool RemoveProcess(System.Guid adminId, string securityTicket, System.Guid processId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/RemoveProcess", ReplyAction="http://translate.cyvotro.example/IEditorService/RemoveProcessResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<bool> RemoveProcessAsync(System.Guid adminId, string securityTicket, System.Guid processId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/AddSoftwareLang", ReplyAction="http://translate.cyvotro.example/IEditorService/AddSoftwareLangResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool AddSoftwareLang(System.Guid langId, string softwareName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/AddSoftwareLang", ReplyAction="http://translate.cyvotro.example/IEditorService/AddSoftwareLangResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<bool> AddSoftwareLangAsync(System.Guid langId, string softwareName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/RemoveSoftwareLang", ReplyAction="http://translate.cyvotro.example/IEditorService/RemoveSoftwareLangResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool RemoveSoftwareLang(System.Guid langId, string softwareName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://translate.cyvotro.example/IEditorService/RemoveSoftwareLang", ReplyAction="http://translate.cyvotro.example/IEditorService/RemoveSoftwareLangResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Threading.Tasks.Task<bool> RemoveSoftwareLangAsync(System.Guid langId, string softwareName);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface IEditorServiceChannel : LanguageServiceReference.IEditorService, System.ServiceModel.IClientChannel {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class EditorServiceClient : System.ServiceModel.ClientBase<LanguageServiceReference.IEditorService>, LanguageServiceReference.IEditorService {
        
        public EditorServiceClient() : 
                base(EditorServiceClient.GetDefaultBinding(), EditorServiceClient.GetDefaultEndpointAddress()) {
            this.Endpoint.Name = EndpointConfiguration.BasicHttpBinding_IEditorService.ToString();
        }
        
        public EditorServiceClient(EditorServiceClient.EndpointConfiguration endpointConfiguration) : 
                base(EditorServiceClient.GetBindingForEndpoint(endpointConfiguration), EditorServiceClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public EditorServiceClient(EditorServiceClient.EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(EditorServiceClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public EditorServiceClient(EditorServiceClient.EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(EditorServiceClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public EditorServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool AddProcess(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId, string value, string extended) {
            return base.Channel.AddProcess(adminId, securityTicket, processGroup, processId, value, extended);
        }
        
        public System.Threading.Tasks.Task<bool> AddProcessAsync(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId, string value, string extended) {
            return base.Channel.AddProcessAsync(adminId, securityTicket, processGroup, processId, value, extended);
        }
        
        public bool EditProcessGroup(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId) {
            return base.Channel.EditProcessGroup(adminId, securityTicket, processGroup, processId);
        }
        
        public System.Threading.Tasks.Task<bool> EditProcessGroupAsync(System.Guid adminId, string securityTicket, System.Guid processGroup, System.Guid processId) {
            return base.Channel.EditProcessGroupAsync(adminId, securityTicket, processGroup, processId);
        }
        
        public bool RemoveProcess(System.Guid adminId, string securityTicket, System.Guid processId) {
            return base.Channel.RemoveProcess(adminId, securityTicket, processId);
        }
        
        public System.Threading.Tasks.Task<bool> RemoveProcessAsync(System.Guid adminId, string securityTicket, System.Guid processId) {
            return base.Channel.RemoveProcessAsync(adminId, securityTicket, processId);
        }
        
        public bool AddSoftwareLang(System.Guid langId, string softwareName) {
            return base.Channel.AddSoftwareLang(langId, softwareName);
        }
        
        public System.Threading.Tasks.Task<bool> AddSoftwareLangAsync(System.Guid langId, string softwareName) {
            return base.Channel.AddSoftwareLangAsync(langId, softwareName);
        }
        
        public bool RemoveSoftwareLang(System.Guid langId, string softwareName) {
            return base.Channel.RemoveSoftwareLang(langId, softwareName);
        }
        
        public System.Threading.Tasks.Task<bool> RemoveSoftwareLangAsync(System.Guid langId, string softwareName) {
            return base.Channel.RemoveSoftwareLangAsync(langId, softwareName);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EditorServiceClient.EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EditorServiceClient.EndpointConfiguration.BasicHttpBinding_IEditorService)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EditorServiceClient.EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == EditorServiceClient.EndpointConfiguration.BasicHttpBinding_IEditorService)) {
                return new System.ServiceModel.EndpointAddress(System.Environment.GetEnvironmentVariable("SYSANIA_LANG_SERVICE") ?? "http://translate.cyvotro.example/CyvotroLanguageService.svc");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.Channels.Binding GetDefaultBinding() {
            return EditorServiceClient.GetBindingForEndpoint(EditorServiceClient.EndpointConfiguration.BasicHttpBinding_IEditorService);
        }
        
        private static System.ServiceModel.EndpointAddress GetDefaultEndpointAddress() {
            return EditorServiceClient.GetEndpointAddress(EditorServiceClient.EndpointConfiguration.BasicHttpBinding_IEditorService);
        }
        
        public enum EndpointConfiguration {
            
            BasicHttpBinding_IEditorService,
        }
    }
}
#pragma warning restore 1591
