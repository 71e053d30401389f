/*
 * Serializes a WS-Trust RequestSecurityToken as a WCF message body: the serializer and token are
 * stored at construction, and the serializer writes the token when the body is emitted.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Xml;
using System.IdentityModel.Protocols.WSTrust;

namespace DorvaTix
{
	internal class RequestBodyWriter : BodyWriter
	{
		private WSTrustRequestSerializer _serializer;
		private RequestSecurityToken _rst;

		public RequestBodyWriter(WSTrustRequestSerializer serializer, RequestSecurityToken rst)
			: base(false)
		{
			// Only the serializer is checked here; a null token is stored as given.
			if (serializer == null)
			{
				throw new ArgumentNullException("serializer");
			}
			this._serializer = serializer;
			this._rst = rst;
		}

		protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
		{
			_serializer.WriteXml(_rst, writer, new WSTrustSerializationContext());
		}
	}
}
