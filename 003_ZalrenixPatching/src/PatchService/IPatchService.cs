namespace Zalrenix.Patching.PatchService {
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PatchService.IPatchService")]
    public interface IPatchService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPatchService/GetPatchPoolDetails", ReplyAction="http://tempuri.org/IPatchService/GetPatchPoolDetailsResponse")]
        GetPatchPoolDetailsResponse GetPatchPoolDetails(GetPatchPoolDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPatchService/UploadFile", ReplyAction="http://tempuri.org/IPatchService/UploadFileResponse")]
        UploadFileResponse UploadFile(FileStreamMessage request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPatchService/DownloadFile", ReplyAction="http://tempuri.org/IPatchService/DownloadFileResponse")]
        FileStreamMessage DownloadFile(DownloadFileRequest request);
    }
}
