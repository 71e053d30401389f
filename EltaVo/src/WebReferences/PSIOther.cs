// Stand-in for the generated web references to the Project Server 2007/2010 PSI Resource and WinProj services
// (_vti_bin/PSI/Resource.asmx, _vti_bin/psi/winproj.asmx): only the members MPPCentral uses.
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EltaVo.PSIResource
{
    /// <summary>MPPCentral only sets Url, Credentials and CookieContainer on it.</summary>
    [WebServiceBinding(Name = "ResourceSoap", Namespace = "http://schemas.microsoft.com/office/project/server/webservices/Resource/")]
    public class Resource : SoapHttpClientProtocol
    {
    }
}

namespace EltaVo.PSIWinProj
{
    [WebServiceBinding(Name = "WinProjSoap", Namespace = WinProj.XmlNamespace)]
    public class WinProj : SoapHttpClientProtocol
    {
        public const string XmlNamespace = "http://schemas.microsoft.com/office/project/server/webservices/WinProj/";

        [SoapDocumentMethod(XmlNamespace + "ReadProjectCoreData", RequestNamespace = XmlNamespace, ResponseNamespace = XmlNamespace,
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public byte[] ReadProjectCoreData(Guid projectUid, int projectType, int versionNumber, string versionNumbers,
            short projectVersion, ushort[] lookupTables, int lcid, Guid sessionUid, string sessionDescription, bool checkOut)
        {
            object[] results = Invoke("ReadProjectCoreData", new object[] {
                projectUid, projectType, versionNumber, versionNumbers, projectVersion, lookupTables, lcid, sessionUid, sessionDescription, checkOut });
            return (byte[])results[0];
        }
    }
}
