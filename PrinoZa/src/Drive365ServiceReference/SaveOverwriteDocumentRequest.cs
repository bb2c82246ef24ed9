namespace PrinoZa.Drive365ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="SaveOverwriteDocument", WrapperNamespace="https://www.service-host.example/drive365service/")]
    public class SaveOverwriteDocumentRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=0)]
        public string email;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=1)]
        public string token;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=2)]
        public bool useBetaVersion;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] content;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=4)]
        public string fileId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="https://www.service-host.example/drive365service/", Order=5)]
        public string contentType;
        
        public SaveOverwriteDocumentRequest() {
        }
        
        public SaveOverwriteDocumentRequest(string email, string token, bool useBetaVersion, byte[] content, string fileId, string contentType) {
            this.email = email;
            this.token = token;
            this.useBetaVersion = useBetaVersion;
            this.content = content;
            this.fileId = fileId;
            this.contentType = contentType;
        }
    }
}
