namespace Zalrenix.Patching.PatchService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="DownloadFileRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    public class DownloadFileRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        public DownloadFileRequest() {
        }
        public DownloadFileRequest(string FileName) {
            this.FileName = FileName;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PatchServiceClient : System.ServiceModel.ClientBase<IPatchService>, IPatchService {
        public PatchServiceClient() {
        }
        public PatchServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        public PatchServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public PatchServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        public PatchServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        public GetPatchPoolDetailsResponse GetPatchPoolDetails(GetPatchPoolDetailsRequest request) {
            return base.Channel.GetPatchPoolDetails(request);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UploadFileResponse IPatchService.UploadFile(FileStreamMessage request) {
            return base.Channel.UploadFile(request);
        }
        public void UploadFile(string FileName, long Length, string PoolName, System.IO.Stream Stream) {
            FileStreamMessage inValue = new FileStreamMessage();
            inValue.FileName = FileName;
            inValue.Length = Length;
            inValue.PoolName = PoolName;
            inValue.Stream = Stream;
            UploadFileResponse retVal = ((IPatchService)(this)).UploadFile(inValue);
        }
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        FileStreamMessage IPatchService.DownloadFile(DownloadFileRequest request) {
            return base.Channel.DownloadFile(request);
        }
        public long DownloadFile(ref string FileName, out string PoolName, out System.IO.Stream Stream) {
            DownloadFileRequest inValue = new DownloadFileRequest();
            inValue.FileName = FileName;
            FileStreamMessage retVal = ((IPatchService)(this)).DownloadFile(inValue);
            FileName = retVal.FileName;
            PoolName = retVal.PoolName;
            Stream = retVal.Stream;
            return retVal.Length;
        }
    }
}
