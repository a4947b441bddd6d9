/*
 * Writes crash reports, user identity and session changes as text lines to the platform's device
 * log, or to debugger output when no IDS_Tools is registered. Only SendErrorReport reaches the
 * network. It posts a zip built by its caller, authenticated with the setup's login, to a fixed
 * path on the setup's server.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using solbeRel.DependencyServices;
using zenteNix;
using zenteNix.Helpers;

namespace solbeRel.iMobInsights
{
    /// <summary>
    /// Error reporting. Reports, identity and sessions go to the device log; an error report zip
    /// is posted to /ErrorReport on the host of the setup's web-service URL.
    /// </summary>
    public static class iMobInsightsClient
    {
        public const string ErrorReportPath = "/ErrorReport";

        #region Methods

        public static void Report(Exception exception, Severity severity = Severity.Error, bool handled = true)
        {
            // The line opens with the severity, plus unhandled when so flagged, for example
            // Insights report [Critical, unhandled], followed by the full message and stack trace.
            StringBuilder message = new StringBuilder("Insights report [" + severity + (handled ? "" : ", unhandled") + "] " + exception.GetFullMessageExceptionWithStacktrace());
            // Each entry of exception.Data is appended on its own line as key = value.
            foreach (DictionaryEntry entry in exception.Data)
            {
                message.Append(Environment.NewLine + entry.Key + " = " + entry.Value);
            }
            WriteLog(message.ToString());
        }

        public static void Identify(string name, string userId, string login, string appVersion, string appName, string email, string url, string serverVersion)
        {
            WriteLog($"Insights identify: name = {name}, user = {userId}, login = {login}, app = {appName} {appVersion}, email = {email}, url = {url}, server version = {serverVersion}");
        }

        public static void StartSession(string sessionName, bool force)
        {
            WriteLog("Insights session started: " + sessionName + (force ? " (forced)" : ""));
        }

        public static void ChangeSessionState(SessionState state)
        {
            WriteLog("Insights session " + state);
        }

        /// <summary>
        /// Posts the zip with the setup's login as basic credentials.
        /// </summary>
        public static async Task SendErrorReport(byte[] zipData)
        {
            if (zipData == null)
            {
                // Null data is refused before any network use; the translatable key is handed to
                // NorsarixException.
                throw new NorsarixException("IS_error_report_unavailable");
            }

            // Falls back to a plain HttpClientHandler when no native provider is registered.
            HttpMessageHandler handler = PlatformServices.Get<IDS_NativeHttpMessageHandlerProvider>()?.GetHttpMessageHandler() ?? new HttpClientHandler();
            // A new client is built for each report; the handler and the content are disposed with
            // it.
            using (HttpClient client = new HttpClient(handler))
            using (ByteArrayContent content = new ByteArrayContent(zipData))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(App.Setup.Login + ":" + App.Setup.Password)));

                // The path starts with a slash, so it replaces any path in the setup URL. A base
                // ending in /service/api still posts to /ErrorReport on the same host and port.
                HttpResponseMessage response = await client.PostAsync(new Uri(new Uri(App.Setup.Url), ErrorReportPath), content);
                // A non-success status throws, so the sent line below is logged only after a
                // successful post.
                response.EnsureSuccessStatusCode();
            }
            WriteLog("Insights error report sent (" + zipData.Length + " bytes)");
        }

        private static void WriteLog(string message)
        {
            IDS_Tools tools = PlatformServices.Get<IDS_Tools>();
            if (tools != null)
            {
                tools.DebugDeviceLogging(message);
            }
            else
            {
                Debug.WriteLine(message);
            }
        }

        #endregion
    }
}
