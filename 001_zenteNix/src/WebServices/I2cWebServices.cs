/*
 * Sends each operation as a SOAP envelope over one lazily created HttpClient and turns the reply
 * into a typed response. GetLogs and SetLogs both go through Call. Call serialises the request and
 * wraps it under the operation element in the service namespace, then posts it. It retries once
 * with basic credentials when a 401 offers Basic, and maps failures to the app's exceptions.
 * ReadAnswer then finds the answer element, checks for a fault and deserialises it with a cached
 * per-type serializer that skips BindableObject.Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using solbeRel.DependencyServices;
using zenteNix.Helpers;
using zenteNix.Models;

namespace zenteNix.WebServices
{
    /// <summary>
    /// Client of the "i2c" web service: SOAP 1.1 document/literal posted to Url, the requests and answers
    /// (de)serialised by XmlSerializer, the credentials given as HTTP basic when the service asks for them.
    /// </summary>
    public class I2cWebServices : IDS_I2cWebServices
    {
        #region Fields

        private const string _ServiceNamespace = "https://norsarix/";
        private static readonly XNamespace _Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// This time limit is applied per call through a linked token. The client's own Timeout is
        /// infinite, so this is the only limit.
        /// </summary>
        private static readonly TimeSpan _TimeOut = TimeSpan.FromSeconds(100);

        /// <summary>
        /// Built on the first Call from the platform's native handler and reused for every later
        /// call.
        /// </summary>
        private HttpClient _Client;

        #endregion

        #region Properties

        public string Url { get; set; }

        public ICredentials Credentials { get; set; }

        #endregion

        #region Methods

        public async Task<GetLogsResponse> GetLogs(GetLogsRequest request, CancellationToken token)
        {
            GetLogsResponse response = await Call<GetLogsRequest, GetLogsResponse>("GetLogs", request, token);
            // A missing Logs list is replaced by an empty one, so callers can enumerate it without
            // a null check.
            if (response.Logs == null)
            {
                response.Logs = new List<Log>();
            }

            return response;
        }

        public Task<SetLogsResponse> SetLogs(SetLogsRequest request, CancellationToken token)
        {
            return Call<SetLogsRequest, SetLogsResponse>("SetLogs", request, token);
        }

        /// <summary>
        /// 401 gives InvalidUserOrPasswordException, the time-out TimeOutException, the caller's cancellation an
        /// OperationCanceledException, any other HTTP error or SOAP fault NorsarixHttpResponseException.
        /// </summary>
        private async Task<TResponse> Call<TRequest, TResponse>(string operation, TRequest request, CancellationToken token)
        {
            XDocument payload = new XDocument();
            using (XmlWriter writer = payload.CreateWriter())
            {
                // Serialising into an XDocument writer lets the root be renamed before it is
                // placed in the envelope.
                Serializer<TRequest>.Instance.Serialize(writer, request);
            }

            // The serializer names the root after the request type; it is renamed here. A
            // GetLogsRequest therefore ends up as Body/GetLogs/request, all in the service
            // namespace.
            payload.Root.Name = XName.Get("request", _ServiceNamespace);
            string envelope = new XElement(_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", _Soap.NamespaceName),
                new XElement(_Soap + "Body", new XElement(XName.Get(operation, _ServiceNamespace), payload.Root))).ToString(SaveOptions.DisableFormatting);

            Uri uri = new Uri(Url);
            if (_Client == null)
            {
                // Timeout is infinite because the limit comes from the linked token below. That
                // lets the catch tell the caller's cancellation apart from the time-out.
                _Client = new HttpClient(PlatformServices.Get<IDS_NativeHttpMessageHandlerProvider>().GetHttpMessageHandler()) { Timeout = Timeout.InfiniteTimeSpan };
            }

            using (CancellationTokenSource timeOut = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                // Cancels after 100 seconds; the caller's own token also cancels this linked
                // source.
                timeOut.CancelAfter(_TimeOut);
                try
                {
                    // The first attempt carries no Authorization header; credentials are sent only
                    // after a Basic challenge.
                    HttpResponseMessage response = await Post(uri, operation, envelope, null, timeOut.Token);
                    NetworkCredential credential = Credentials?.GetCredential(uri, "Basic");
                    // Retries only when three things hold: the reply is 401, credentials exist for
                    // this URI, and a WWW-Authenticate header offers Basic. Otherwise the first
                    // reply is kept.
                    if (response.StatusCode == HttpStatusCode.Unauthorized && credential != null
                        && response.Headers.WwwAuthenticate.Any(challenge => string.Equals(challenge.Scheme, "Basic", StringComparison.OrdinalIgnoreCase)))
                    {
                        // The first reply is disposed here because only the reply that replaces it
                        // is disposed by the using block below.
                        response.Dispose();
                        // The header value is Base64 of the UTF-8 text user:password, and the same
                        // envelope string is posted again.
                        response = await Post(uri, operation, envelope, new AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(credential.UserName + ":" + credential.Password))), timeOut.Token);
                    }

                    using (response)
                    {
                        // A 401 still standing after the retry, or one that could not be retried,
                        // means the login is refused.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                        {
                            throw new InvalidUserOrPasswordException();
                        }

                        return ReadAnswer<TResponse>(operation, response, await response.Content.ReadAsStringAsync());
                    }
                }
                catch (OperationCanceledException exception) when (!token.IsCancellationRequested)
                {
                    // Reached only when the caller's token was not cancelled, that is when the
                    // 100-second timer fired. A cancellation by the caller passes through
                    // unchanged.
                    throw new TimeOutException(exception);
                }
            }
        }

        private Task<HttpResponseMessage> Post(Uri uri, string operation, string envelope, AuthenticationHeaderValue authorization, CancellationToken token)
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(envelope, Encoding.UTF8, "text/xml")
            };
            // SOAPAction is the service namespace followed by the operation name, wrapped in
            // double quotes.
            message.Headers.Add("SOAPAction", "\"" + _ServiceNamespace + operation + "\"");
            // Null on the first attempt, which then sends no Authorization header.
            message.Headers.Authorization = authorization;

            return _Client.SendAsync(message, token);
        }

        /// <summary>
        /// The answer is the first element inside the operation's response element of the SOAP body.
        /// </summary>
        private static TResponse ReadAnswer<TResponse>(string operation, HttpResponseMessage response, string content)
        {
            XElement body;
            try
            {
                XElement root = XDocument.Parse(content).Root;
                // Without a SOAP Body the root itself is searched, so a bare reply document is
                // also accepted.
                body = root.Elements(_Soap + "Body").FirstOrDefault() ?? root;
            }
            catch (XmlException exception)
            {
                // Content that cannot be parsed is reported with the HTTP status, the reason
                // phrase and the parser's message.
                throw new NorsarixHttpResponseException(operation, (int)response.StatusCode, response.ReasonPhrase + " : " + exception.Message);
            }

            XElement fault = body.Elements(_Soap + "Fault").FirstOrDefault();
            // Two levels down: the body's first child is the operation's response element, and its
            // first child is the answer.
            XElement answer = body.Elements().FirstOrDefault()?.Elements().FirstOrDefault();
            // An error status fails even when the XML parses, and a success without an answer
            // element fails too.
            if (fault != null || !response.IsSuccessStatusCode || answer == null)
            {
                // The fault's faultstring is preferred as the message; without a fault the reason
                // phrase is used.
                throw new NorsarixHttpResponseException(operation, (int)response.StatusCode, (string)fault?.Element("faultstring") ?? response.ReasonPhrase);
            }

            // Renamed to the response type's name, with no namespace, whatever the service called
            // it, so the element is read as the root of TResponse.
            answer.Name = XName.Get(typeof(TResponse).Name);
            using (XmlReader reader = answer.CreateReader())
            {
                return (TResponse)Serializer<TResponse>.Instance.Deserialize(reader);
            }
        }

        #endregion

        /// <summary>
        /// Log is a BindableObject: .NET's XmlSerializer reads its Dispatcher (an interface) from BindableObject, where
        /// BaseModel's XmlIgnore is not seen, so it is ignored here.
        /// </summary>
        private static class Serializer<T>
        {
            /// <summary>
            /// Built once per type T on first use and shared by every call, because constructing an
            /// XmlSerializer is costly.
            /// </summary>
            public static readonly XmlSerializer Instance = new XmlSerializer(typeof(T), IgnoreDispatcher());

            private static XmlAttributeOverrides IgnoreDispatcher()
            {
                XmlAttributeOverrides overrides = new XmlAttributeOverrides();
                overrides.Add(typeof(Xamarin.Forms.BindableObject), nameof(Xamarin.Forms.BindableObject.Dispatcher), new XmlAttributes { XmlIgnore = true });
                return overrides;
            }
        }
    }
}
