namespace LanguageServiceReference {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LanguageServiceReference.IAdminService")]
    public interface IAdminService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserAdd", ReplyAction="http://tempuri.org/IAdminService/UserAddResponse")]
        LanguageServiceReference.User UserAdd(System.Guid adminId, string securityTicket, LanguageServiceReference.User user, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserAdd", ReplyAction="http://tempuri.org/IAdminService/UserAddResponse")]
        System.Threading.Tasks.Task<LanguageServiceReference.User> UserAddAsync(System.Guid adminId, string securityTicket, LanguageServiceReference.User user, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserRemove", ReplyAction="http://tempuri.org/IAdminService/UserRemoveResponse")]
        void UserRemove(System.Guid adminId, string securityTicket, System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserRemove", ReplyAction="http://tempuri.org/IAdminService/UserRemoveResponse")]
        System.Threading.Tasks.Task UserRemoveAsync(System.Guid adminId, string securityTicket, System.Guid userId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserUpdate", ReplyAction="http://tempuri.org/IAdminService/UserUpdateResponse")]
        LanguageServiceReference.User UserUpdate(System.Guid adminId, string securityTicket, LanguageServiceReference.User user, string newPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserUpdate", ReplyAction="http://tempuri.org/IAdminService/UserUpdateResponse")]
        System.Threading.Tasks.Task<LanguageServiceReference.User> UserUpdateAsync(System.Guid adminId, string securityTicket, LanguageServiceReference.User user, string newPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserSetActive", ReplyAction="http://tempuri.org/IAdminService/UserSetActiveResponse")]
        LanguageServiceReference.User UserSetActive(System.Guid adminId, string securityTicket, System.Guid userId, byte active);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/UserSetActive", ReplyAction="http://tempuri.org/IAdminService/UserSetActiveResponse")]
        System.Threading.Tasks.Task<LanguageServiceReference.User> UserSetActiveAsync(System.Guid adminId, string securityTicket, System.Guid userId, byte active);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/AddUserLanguage", ReplyAction="http://tempuri.org/IAdminService/AddUserLanguageResponse")]
        void AddUserLanguage(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid langId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/AddUserLanguage", ReplyAction="http://tempuri.org/IAdminService/AddUserLanguageResponse")]
        System.Threading.Tasks.Task AddUserLanguageAsync(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid langId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/RemoveUserLanguage", ReplyAction="http://tempuri.org/IAdminService/RemoveUserLanguageResponse")]
        void RemoveUserLanguage(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid langId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/RemoveUserLanguage", ReplyAction="http://tempuri.org/IAdminService/RemoveUserLanguageResponse")]
        System.Threading.Tasks.Task RemoveUserLanguageAsync(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid langId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/AddUserProject", ReplyAction="http://tempuri.org/IAdminService/AddUserProjectResponse")]
        void AddUserProject(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/AddUserProject", ReplyAction="http://tempuri.org/IAdminService/AddUserProjectResponse")]
        System.Threading.Tasks.Task AddUserProjectAsync(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/RemoveUserProject", ReplyAction="http://tempuri.org/IAdminService/RemoveUserProjectResponse")]
        void RemoveUserProject(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/RemoveUserProject", ReplyAction="http://tempuri.org/IAdminService/RemoveUserProjectResponse")]
        System.Threading.Tasks.Task RemoveUserProjectAsync(System.Guid adminId, string securityTicket, System.Guid userId, System.Guid projectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/SyncDavoGroupAndFreqsByUrmium", ReplyAction="http://tempuri.org/IAdminService/SyncDavoGroupAndFreqsByUrmiumResponse")]
        bool SyncDavoGroupAndFreqsByUrmium(System.Guid adminId, string securityTicket, System.Guid[] appFreqList);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAdminService/SyncDavoGroupAndFreqsByUrmium", ReplyAction="http://tempuri.org/IAdminService/SyncDavoGroupAndFreqsByUrmiumResponse")]
        System.Threading.Tasks.Task<bool> SyncDavoGroupAndFreqsByUrmiumAsync(System.Guid adminId, string securityTicket, System.Guid[] appFreqList);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Tools.ServiceModel.Svcutil", "2.1.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LanguageServiceReference.IAuthenticateService")]
    public interface IAuthenticateService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Authenticate", ReplyAction="http://tempuri.org/IAuthenticateService/AuthenticateResponse")]
        LanguageServiceReference.User Authenticate(string login, string pass);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Authenticate", ReplyAction="http://tempuri.org/IAuthenticateService/AuthenticateResponse")]
        System.Threading.Tasks.Task<LanguageServiceReference.User> AuthenticateAsync(string login, string pass);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Logout", ReplyAction="http://tempuri.org/IAuthenticateService/LogoutResponse")]
        bool Logout(System.Guid userId, string securityTicket);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Logout", ReplyAction="http://tempuri.org/IAuthenticateService/LogoutResponse")]
        System.Threading.Tasks.Task<bool> LogoutAsync(System.Guid userId, string securityTicket);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Ping", ReplyAction="http://tempuri.org/IAuthenticateService/PingResponse")]
        bool Ping(System.Guid userId, string securityTicket);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthenticateService/Ping", ReplyAction="http://tempuri.org/IAuthenticateService/PingResponse")]
        System.Threading.Tasks.Task<bool> PingAsync(System.Guid userId, string securityTicket);
    }
}
