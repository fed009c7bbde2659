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
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15")]
    public partial class MFRMPRAcknowledgement
    {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Status { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string MFRName { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int BOMItems { get; set; }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class MFRMPRServiceRequest
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15", Order=0)]
        public Sellerex.MFR.MasterFormulationRecord MasterFormulationRecord;
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class MFRMPRServiceResponse
    {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sal.eai.biztalk/plm/mfrmprmasterdata/07/15", Order=0)]
        public MFRMPRAcknowledgement MFRMPRAcknowledgement;
    }
    
    public partial class PLMMFRMPRWCFServiceClient : System.ServiceModel.ClientBase<PLMMFRMPRWCFService>, PLMMFRMPRWCFService
    {
        
        MFRMPRServiceResponse PLMMFRMPRWCFService.MFRMPRService(MFRMPRServiceRequest request)
        {
            return base.Channel.MFRMPRService(request);
        }
        
        public MFRMPRAcknowledgement MFRMPRService(Sellerex.MFR.MasterFormulationRecord MasterFormulationRecord)
        {
            MFRMPRServiceRequest inValue = new MFRMPRServiceRequest();
            inValue.MasterFormulationRecord = MasterFormulationRecord;
            MFRMPRServiceResponse retVal = ((PLMMFRMPRWCFService)(this)).MFRMPRService(inValue);
            return retVal.MFRMPRAcknowledgement;
        }
        
        System.Threading.Tasks.Task<MFRMPRServiceResponse> PLMMFRMPRWCFService.MFRMPRServiceAsync(MFRMPRServiceRequest request)
        {
            return base.Channel.MFRMPRServiceAsync(request);
        }
    }
}
