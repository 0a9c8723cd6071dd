namespace DPDServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="DPDServiceReference.Iproduct_api")]
    public interface Iproduct_api {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Iproduct_api/GetValidRestrictionsForProduct", ReplyAction="http://tempuri.org/Iproduct_api/GetValidRestrictionsForProductResponse")]
        DPDServiceReference.Restriction[] GetValidRestrictionsForProduct(string service_code, string product_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Iproduct_api/GetValidRestrictionsForProduct", ReplyAction="http://tempuri.org/Iproduct_api/GetValidRestrictionsForProductResponse")]
        System.Threading.Tasks.Task<DPDServiceReference.Restriction[]> GetValidRestrictionsForProductAsync(string service_code, string product_name);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Iproduct_api/GetParcelStatus", ReplyAction="http://tempuri.org/Iproduct_api/GetParcelStatusResponse")]
        DPDServiceReference.Status_response GetParcelStatus(string username, string password, string[] parcels);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Iproduct_api/GetParcelStatus", ReplyAction="http://tempuri.org/Iproduct_api/GetParcelStatusResponse")]
        System.Threading.Tasks.Task<DPDServiceReference.Status_response> GetParcelStatusAsync(string username, string password, string[] parcels);
    }
}
