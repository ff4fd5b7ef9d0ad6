#pragma warning disable 1591

namespace ReadExcel.CSharp.VersionWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class VersionWebServiceSoapClient : System.ServiceModel.ClientBase<VersionWebServiceSoap>, VersionWebServiceSoap {
        public VersionWebServiceSoapClient() {
        }
        
        public VersionWebServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public VersionWebServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionWebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public VersionWebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool GetHasUpdate(string userversion) {
            return base.Channel.GetHasUpdate(userversion);
        }
        
        public BoAppVersion GetVersionInfo(string version) {
            return base.Channel.GetVersionInfo(version);
        }
        
        public string GetLastedVersion() {
            return base.Channel.GetLastedVersion();
        }
    }
}
#pragma warning restore 1591
