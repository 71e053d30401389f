// Stand-in for the generated web references to the Project Server 2007/2010 PSI logon services
// (_vti_bin/PSI/LoginWindows.asmx and LoginForms.asmx): only the members MPPCentral calls.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EltaVo.PSILoginWindows
{
    [WebServiceBinding(Name = "LoginWindowsSoap", Namespace = LoginWindows.XmlNamespace)]
    public class LoginWindows : SoapHttpClientProtocol
    {
        public const string XmlNamespace = "http://schemas.microsoft.com/office/project/server/webservices/LoginWindows/";

        /// <summary>Logs on with the proxy's Credentials; true when the server accepted them.</summary>
        [SoapDocumentMethod(XmlNamespace + "Login", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Login()
        {
            object[] results = Invoke("Login", new object[0]);
            return (bool)results[0];
        }
    }
}

namespace EltaVo.PSILoginForms
{
    [WebServiceBinding(Name = "LoginFormsSoap", Namespace = LoginForms.XmlNamespace)]
    public class LoginForms : SoapHttpClientProtocol
    {
        public const string XmlNamespace = "http://schemas.microsoft.com/office/project/server/webservices/LoginForms/";

        /// <summary>Logs on with a Project Server user; the session cookie lands in CookieContainer.</summary>
        [SoapDocumentMethod(XmlNamespace + "Login", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool Login(string username, string password)
        {
            object[] results = Invoke("Login", new object[] { username, password });
            return (bool)results[0];
        }
    }
}
