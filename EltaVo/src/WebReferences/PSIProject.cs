// Stand-in for the generated web reference to the Project Server 2007/2010 PSI Project service
// (_vti_bin/PSI/Project.asmx): only the members MPPCentral calls.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EltaVo.PSIProject
{
    /// <summary>
    /// Invoke posts each call to the proxy's Url, which comes from SoapHttpClientProtocol, so Url
    /// needs setting before ReadProject or ReadProjectStatus is called.
    /// </summary>
    [WebServiceBinding(Name = "ProjectSoap", Namespace = Project.XmlNamespace)]
    public class Project : SoapHttpClientProtocol
    {
        /// <summary>
        /// This namespace is the request and response element namespace and the prefix of each
        /// SOAPAction, so ReadProject's action is XmlNamespace + "ReadProject".
        /// </summary>
        public const string XmlNamespace = "http://schemas.microsoft.com/office/project/server/webservices/Project/";

        [SoapDocumentMethod(XmlNamespace + "ReadProject", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ProjectDataSet ReadProject(Guid projectUid, DataStoreEnum dataStore)
        {
            // Invoke matches the arguments by position to the method's parameters, so their order
            // must stay as declared; results[0] holds the deserialized return element.
            object[] results = Invoke("ReadProject", new object[] { projectUid, dataStore });
            return (ProjectDataSet)results[0];
        }

        [SoapDocumentMethod(XmlNamespace + "ReadProjectStatus", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public ProjectDataSet ReadProjectStatus(Guid projectUid, DataStoreEnum dataStore, string projName, int projType)
        {
            object[] results = Invoke("ReadProjectStatus", new object[] { projectUid, dataStore, projName, projType });
            return (ProjectDataSet)results[0];
        }
    }

    /// <summary>
    /// Because of XmlType, the values go over the wire as member names in the Project namespace,
    /// for example PublishedStore, not as numbers.
    /// </summary>
    [System.Xml.Serialization.XmlType(Namespace = Project.XmlNamespace)]
    public enum DataStoreEnum
    {
        WorkingStore,
        PublishedStore,
        VersionsStore,
        ReportingStore
    }
}
