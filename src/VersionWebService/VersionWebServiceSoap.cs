#pragma warning disable 1591

namespace ReadExcel.CSharp.VersionWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://tempuri.org/", ConfigurationName="VersionWebService.VersionWebServiceSoap")]
    public interface VersionWebServiceSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetHasUpdate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool GetHasUpdate(string userversion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetVersionInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BoAppVersion GetVersionInfo(string version);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetLastedVersion", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetLastedVersion();
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class BoAppVersion {
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Version { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime UpdateDate { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FileMd5 { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string UpdateInfo { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DownloadUrl { get; set; }
    }
}
#pragma warning restore 1591
