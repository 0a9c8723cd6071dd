#pragma warning disable 1591

namespace DPDServiceReference {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dpdcz.cz/", ConfigurationName="DPDServiceReference.Iproduct_api")]
    public interface Iproduct_api {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://dpdcz.cz/Iproduct_api/GetValidRestrictionsForProduct", ReplyAction="http://dpdcz.cz/Iproduct_api/GetValidRestrictionsForProductResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="GetValidRestrictionsForProductResult")]
        DPDServiceReference.Restriction[] GetValidRestrictionsForProduct(string service_code, string product_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://dpdcz.cz/Iproduct_api/GetValidRestrictionsForProduct", ReplyAction="http://dpdcz.cz/Iproduct_api/GetValidRestrictionsForProductResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Threading.Tasks.Task<DPDServiceReference.Restriction[]> GetValidRestrictionsForProductAsync(string service_code, string product_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://dpdcz.cz/Iproduct_api/GetParcelStatus", ReplyAction="http://dpdcz.cz/Iproduct_api/GetParcelStatusResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [return: System.ServiceModel.MessageParameterAttribute(Name="GetParcelStatusResult")]
        DPDServiceReference.Status_response GetParcelStatus(string username, string password, string[] parcels);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://dpdcz.cz/Iproduct_api/GetParcelStatus", ReplyAction="http://dpdcz.cz/Iproduct_api/GetParcelStatusResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        System.Threading.Tasks.Task<DPDServiceReference.Status_response> GetParcelStatusAsync(string username, string password, string[] parcels);
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public interface Iproduct_apiChannel : DPDServiceReference.Iproduct_api, System.ServiceModel.IClientChannel {
    }
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    public class Iproduct_apiClient : System.ServiceModel.ClientBase<DPDServiceReference.Iproduct_api>, DPDServiceReference.Iproduct_api {
        
        public Iproduct_apiClient(Iproduct_apiClient.EndpointConfiguration endpointConfiguration) : 
                base(Iproduct_apiClient.GetBindingForEndpoint(endpointConfiguration), Iproduct_apiClient.GetEndpointAddress(endpointConfiguration)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Iproduct_apiClient(Iproduct_apiClient.EndpointConfiguration endpointConfiguration, string remoteAddress) : 
                base(Iproduct_apiClient.GetBindingForEndpoint(endpointConfiguration), new System.ServiceModel.EndpointAddress(remoteAddress)) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Iproduct_apiClient(Iproduct_apiClient.EndpointConfiguration endpointConfiguration, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(Iproduct_apiClient.GetBindingForEndpoint(endpointConfiguration), remoteAddress) {
            this.Endpoint.Name = endpointConfiguration.ToString();
        }
        
        public Iproduct_apiClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public DPDServiceReference.Restriction[] GetValidRestrictionsForProduct(string service_code, string product_name) {
            return base.Channel.GetValidRestrictionsForProduct(service_code, product_name);
        }
        
        public System.Threading.Tasks.Task<DPDServiceReference.Restriction[]> GetValidRestrictionsForProductAsync(string service_code, string product_name) {
            return base.Channel.GetValidRestrictionsForProductAsync(service_code, product_name);
        }
        
        public DPDServiceReference.Status_response GetParcelStatus(string username, string password, string[] parcels) {
            return base.Channel.GetParcelStatus(username, password, parcels);
        }
        
        public System.Threading.Tasks.Task<DPDServiceReference.Status_response> GetParcelStatusAsync(string username, string password, string[] parcels) {
            return base.Channel.GetParcelStatusAsync(username, password, parcels);
        }
        
        public virtual System.Threading.Tasks.Task OpenAsync() {
            return System.Threading.Tasks.Task.Factory.FromAsync(((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(null, null), new System.Action<System.IAsyncResult>(((System.ServiceModel.ICommunicationObject)(this)).EndOpen));
        }
        
        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(Iproduct_apiClient.EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == Iproduct_apiClient.EndpointConfiguration.BasicHttpBinding_Iproduct_api)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                return result;
            }
            if ((endpointConfiguration == Iproduct_apiClient.EndpointConfiguration.BasicHttpsBinding_Iproduct_api)) {
                System.ServiceModel.BasicHttpBinding result = new System.ServiceModel.BasicHttpBinding();
                result.MaxBufferSize = int.MaxValue;
                result.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                result.MaxReceivedMessageSize = 2147483647;
                result.AllowCookies = true;
                result.Security.Mode = System.ServiceModel.BasicHttpSecurityMode.Transport;
                return result;
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        private static System.ServiceModel.EndpointAddress GetEndpointAddress(Iproduct_apiClient.EndpointConfiguration endpointConfiguration) {
            if ((endpointConfiguration == Iproduct_apiClient.EndpointConfiguration.BasicHttpBinding_Iproduct_api)) {
                return new System.ServiceModel.EndpointAddress("http://dpd-hennessy.dpd.cz/Product_api/Product_api.svc");
            }
            if ((endpointConfiguration == Iproduct_apiClient.EndpointConfiguration.BasicHttpsBinding_Iproduct_api)) {
                return new System.ServiceModel.EndpointAddress("https://reg-prijemce.dpd.cz/Product_api/Product_api.svc");
            }
            throw new System.InvalidOperationException(string.Format("Could not find endpoint with name \'{0}\'.", endpointConfiguration));
        }
        
        public enum EndpointConfiguration {
            
            BasicHttpBinding_Iproduct_api,
            
            BasicHttpsBinding_Iproduct_api,
        }
    }
}
#pragma warning restore 1591
