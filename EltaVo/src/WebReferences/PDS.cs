// Stand-in for the generated web reference to the Project Server 2003 Project Data Service (PDS.wsdl):
// only the member MPPCentral calls.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EltaVo.PDSProxy
{
    [WebServiceBinding(Name = "PDSSoapPort", Namespace = PDS.XmlNamespace)]
    public class PDS : SoapHttpClientProtocol
    {
        public const string XmlNamespace = "http://tempuri.org/PDS/message/";

        /// <summary>Sends one PDS XML request (&lt;Request&gt;...&lt;/Request&gt;) with the logon cookie; returns the &lt;Reply&gt; XML.</summary>
        [SoapDocumentMethod("http://tempuri.org/PDS/action/PDS.SoapXMLRequest", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string SoapXMLRequest(string sCookie, string sXML)
        {
            object[] results = Invoke("SoapXMLRequest", new object[] { sCookie, sXML });
            return (string)results[0];
        }
    }
}
