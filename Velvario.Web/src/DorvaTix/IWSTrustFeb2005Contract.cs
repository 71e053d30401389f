using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DorvaTix
{
    /// <summary>
    /// WCF contract of the WS-Trust Feb 2005 issue operation (a security token request answered by a
    /// security token response), in the async Begin and End pattern.
    /// </summary>
    [ServiceContract]
    public interface IWSTrustFeb2005Contract
    {
        [OperationContract(AsyncPattern = true, Action = "http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue", ReplyAction = "http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue")]
        IAsyncResult BeginIssue(Message request, AsyncCallback callback, object state);
        Message EndIssue(IAsyncResult asyncResult);
    }
}
