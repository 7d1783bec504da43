namespace CaldaVel.EnterpriseServices {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.ServiceModel.Web;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;

    /// <summary>
    /// WebHttp behaviour of the clients: the framework's own, with requests and replies formatted by
    /// <see cref="ClientFormatter"/> in the XML form of WCF's WebHttp formatter, since Mono's WebHttp client
    /// supports neither out parameters, wrapped bodies nor query values of type <see cref="Uri"/>, and leaves
    /// '&amp;', '+' and '#' unescaped in query values.
    /// </summary>
    internal class WebHttpClientBehavior : WebHttpBehavior {

        /// <summary>
        /// Gets the converter of query values, which also converts <see cref="Uri"/> values.
        /// </summary>
        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription) {
            return new UriQueryStringConverter();
        }

        /// <summary>
        /// Gets the request formatter of an operation.
        /// </summary>
        protected override IClientMessageFormatter GetRequestClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint) {
            return new ClientFormatter(operationDescription, endpoint, GetQueryStringConverter(operationDescription));
        }

        /// <summary>
        /// Gets the reply formatter of an operation.
        /// </summary>
        protected override IClientMessageFormatter GetReplyClientFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint) {
            return new ClientFormatter(operationDescription, endpoint, GetQueryStringConverter(operationDescription));
        }

        /// <summary>
        /// Query string converter that also converts <see cref="Uri"/> values.
        /// </summary>
        private sealed class UriQueryStringConverter : QueryStringConverter {
            public override bool CanConvert(Type type) {
                return (type == typeof(Uri)) || base.CanConvert(type);
            }

            public override string ConvertValueToString(object parameter, Type parameterType) {
                if(parameterType == typeof(Uri))
                    return (parameter == null) ? null : ((Uri)parameter).ToString();
                return base.ConvertValueToString(parameter, parameterType);
            }
        }

        /// <summary>
        /// Formats an operation as WCF's WebHttp formatter does in XML: the parameters named by the URI template go
        /// into the address, the others into the body, inside an element named after the operation when the request
        /// is wrapped; a wrapped reply is an element named after the operation's response holding the return value
        /// and the out parameters, a bare one the return value alone.
        /// </summary>
        private sealed class ClientFormatter : IClientMessageFormatter {
            private readonly OperationDescription _operation;
            private readonly ServiceEndpoint _endpoint;
            private readonly QueryStringConverter _converter;
            private readonly string _template;
            private readonly string _method;
            private readonly bool _wrappedRequest;
            private readonly bool _wrappedResponse;
            private readonly int[] _inIndexes;
            private readonly int[] _outIndexes;

            public ClientFormatter(OperationDescription operation, ServiceEndpoint endpoint, QueryStringConverter converter) {
                this._operation = operation;
                this._endpoint = endpoint;
                this._converter = converter;
                var get = operation.Behaviors.Find<WebGetAttribute>();
                var invoke = operation.Behaviors.Find<WebInvokeAttribute>();
                var style = (get != null) ? get.BodyStyle : (invoke != null) ? invoke.BodyStyle : WebMessageBodyStyle.Bare;
                this._method = (get != null) ? "GET" : ((invoke != null) ? invoke.Method : null) ?? "POST";
                this._template = ((get != null) ? get.UriTemplate : (invoke != null) ? invoke.UriTemplate : null) ?? operation.Name;
                this._wrappedRequest = (style == WebMessageBodyStyle.Wrapped) || (style == WebMessageBodyStyle.WrappedRequest);
                this._wrappedResponse = (style == WebMessageBodyStyle.Wrapped) || (style == WebMessageBodyStyle.WrappedResponse);
                var parameters = operation.SyncMethod.GetParameters();
                this._inIndexes = Enumerable.Range(0, parameters.Length).Where(i => !parameters[i].IsOut).ToArray();
                this._outIndexes = Enumerable.Range(0, parameters.Length).Where(i => parameters[i].ParameterType.IsByRef).ToArray();
            }

            public Message SerializeRequest(MessageVersion messageVersion, object[] parameters) {
                // Mono hands in every argument of the method, WCF on .NET the input arguments alone
                var all = parameters.Length == this._operation.SyncMethod.GetParameters().Length;
                var body = this._operation.Messages[0].Body;
                var variables = new HashSet<string>(Regex.Matches(this._template, @"\{(\w+)\}").Cast<Match>().Select(m => m.Groups[1].Value), StringComparer.OrdinalIgnoreCase);
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var bodyParts = new List<KeyValuePair<MessagePartDescription, object>>();
                for(int i = 0; i < body.Parts.Count; i++) {
                    var part = body.Parts[i];
                    var value = parameters[all ? this._inIndexes[i] : i];
                    if(variables.Contains(part.Name))
                        values[part.Name] = (value == null) ? string.Empty : this._converter.ConvertValueToString(value, part.Type);
                    else
                        bodyParts.Add(new KeyValuePair<MessagePartDescription, object>(part, value));
                } // for

                var message = (bodyParts.Count == 0)
                    ? Message.CreateMessage(messageVersion, (string)null)
                    : Message.CreateMessage(messageVersion, (string)null, new RequestBodyWriter(this._wrappedRequest ? body.WrapperName : null, body.WrapperNamespace, bodyParts));
                var relative = Regex.Replace(this._template, @"\{(\w+)\}", m => Uri.EscapeDataString(values.ContainsKey(m.Groups[1].Value) ? values[m.Groups[1].Value] : string.Empty));
                message.Headers.To = new Uri(this._endpoint.Address.Uri.AbsoluteUri.TrimEnd('/') + "/" + relative.TrimStart('/'));
                var http = new HttpRequestMessageProperty { Method = this._method };
                if(bodyParts.Count != 0)
                    http.Headers["Content-Type"] = "application/xml; charset=utf-8";
                else
                    http.SuppressEntityBody = true;
                message.Properties.Add(HttpRequestMessageProperty.Name, http);
                message.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Xml));
                return message;
            }

            public object DeserializeReply(Message message, object[] parameters) {
                var body = this._operation.Messages[1].Body;
                var all = parameters.Length == this._operation.SyncMethod.GetParameters().Length;
                var returnType = (body.ReturnValue == null) ? typeof(void) : body.ReturnValue.Type;
                var returnValue = (returnType.IsValueType && (returnType != typeof(void))) ? Activator.CreateInstance(returnType) : null;
                if(message.IsEmpty || ((returnType == typeof(void)) && (body.Parts.Count == 0)))
                    return returnValue;

                using(var reader = message.GetReaderAtBodyContents()) {
                    if(!this._wrappedResponse)
                        return new DataContractSerializer(returnType).ReadObject(reader);
                    reader.ReadStartElement(body.WrapperName, body.WrapperNamespace);
                    while(reader.MoveToContent() == XmlNodeType.Element) {
                        if((body.ReturnValue != null) && (reader.LocalName == body.ReturnValue.Name)) {
                            returnValue = Read(reader, body.ReturnValue);
                            continue;
                        } // if
                        var index = body.Parts.IndexOf(body.Parts.FirstOrDefault(it => it.Name == reader.LocalName));
                        if(index < 0)
                            reader.Skip();
                        else
                            parameters[all ? this._outIndexes[index] : index] = Read(reader, body.Parts[index]);
                    } // while
                } // using
                return returnValue;
            }

            private static object Read(XmlDictionaryReader reader, MessagePartDescription part) {
                return new DataContractSerializer(part.Type, part.Name, reader.NamespaceURI).ReadObject(reader);
            }
        }

        /// <summary>
        /// Writes the body parameters of a request, inside the operation's wrapper element when it has a name.
        /// </summary>
        private sealed class RequestBodyWriter : BodyWriter {
            private readonly string _name;
            private readonly string _namespace;
            private readonly IList<KeyValuePair<MessagePartDescription, object>> _parts;

            public RequestBodyWriter(string name, string ns, IList<KeyValuePair<MessagePartDescription, object>> parts)
                : base(true) {
                this._name = name;
                this._namespace = ns;
                this._parts = parts;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer) {
                if(this._name == null) {
                    new DataContractSerializer(this._parts[0].Key.Type).WriteObject(writer, this._parts[0].Value);
                    return;
                } // if
                writer.WriteStartElement(this._name, this._namespace);
                foreach(var part in this._parts)
                    new DataContractSerializer(part.Key.Type, part.Key.Name, part.Key.Namespace ?? this._namespace).WriteObject(writer, part.Value);
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// Runs a call of a channel without the caller's synchronization context, restored on disposal: Mono's WCF
    /// client posts the reply to that context, so a call from a UI thread would wait on itself.
    /// </summary>
    internal sealed class NoSynchronizationContextScope : IDisposable {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        public NoSynchronizationContextScope() {
            SynchronizationContext.SetSynchronizationContext(null);
        }

        public void Dispose() {
            SynchronizationContext.SetSynchronizationContext(this._context);
        }
    }
}
