/*
 * WCF client proxy for the issue operation. The constructor hands the binding and endpoint to
 * ClientBase, and BeginIssue and EndIssue forward the asynchronous pair to its channel. EndIssue
 * must receive the IAsyncResult that BeginIssue returned.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DorvaTix
{
    public class WSTrustFeb2005ContractClient : ClientBase<IWSTrustFeb2005Contract>, IWSTrustFeb2005Contract
    {
        public WSTrustFeb2005ContractClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        { }
        public IAsyncResult BeginIssue(Message request, AsyncCallback callback, object state)
        {
            return Channel.BeginIssue(request, callback, state);
        }
        public Message EndIssue(IAsyncResult asyncResult)
        {
            return Channel.EndIssue(asyncResult);
        }
    }
}
