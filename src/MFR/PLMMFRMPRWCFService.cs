namespace Sellerex.MFR
{
    using System.ServiceModel;
    
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://PLMMFRMPRBizTalkWCFService", ConfigurationName="MFR.PLMMFRMPRWCFService")]
    public interface PLMMFRMPRWCFService
    {
        
        // CODEGEN: Generating message contract since message PLMMFRMPRWCFService_MFRMPRService_InputMessage does not have headers
        [System.ServiceModel.OperationContractAttribute(Action="MFRMPRService", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MFRMPRServiceResponse MFRMPRService(MFRMPRServiceRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="MFRMPRService", ReplyAction="*")]
        System.Threading.Tasks.Task<MFRMPRServiceResponse> MFRMPRServiceAsync(MFRMPRServiceRequest request);
    }
}
