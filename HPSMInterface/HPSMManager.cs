/*
 * Calls the server's JSON REST API under api/v1 with HttpWebRequest. Each public method picks a
 * verb and a path. Send serializes the body with Json.NET and returns the raw answer text, and the
 * caller deserializes it. The single Instance holds the base address from Initialize, which every
 * call except isAuthenticated needs. The token and user name live in ApplicationDataManager:
 * SignIn sets them and SignOut clears them. Send turns every failed request into an HPSMException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.Hpsm.Web.SystemMgmt;
using Newtonsoft.Json;

namespace IXVEVO.SCCM.HPSMInterface
{
    /// <summary>
    /// The client of the Security Manager server's REST API. Every call but sign-in carries the
    /// kept token as a bearer token.
    /// </summary>
    public class HPSMManager
    {
        public static HPSMManager Instance { get; } = new HPSMManager();

        /// <summary>
        /// Null until Initialize; until then, Api throws an HPSMException instead of building an
        /// address.
        /// </summary>
        private Uri baseUri;

        /// <summary>
        /// Keeps the base address for the calls below; a malformed address throws. No server is
        /// called.
        /// </summary>
        public void Initialize(string url)
        {
            // UriKind.Absolute also rejects a relative address such as "api".
            baseUri = new Uri(url, UriKind.Absolute);
        }

        /// <summary>
        /// False when no token is kept, the server refuses it or cannot be reached; never throws.
        /// </summary>
        public async Task<bool> isAuthenticated(string url)
        {
            // Checked before any request, so with no token nothing is sent.
            if (string.IsNullOrEmpty(ApplicationDataManager.Instance.HPSM_Token))
                return false;
            try
            {
                await Send("GET", new Uri(new Uri(url, UriKind.Absolute), "api/v1/session"), null, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task SignIn(string username, string password)
        {
            string answer = await Send("POST", Api("signin"),
                new SignInRequest { username = username, password = password }, false);
            var data = ApplicationDataManager.Instance;
            // A refused sign-in throws in Send, and an answer that is not a token object throws
            // here; both happen before anything is stored, so the earlier token stays.
            data.HPSM_Token = JsonConvert.DeserializeObject<Token>(answer).token;
            data.HPSM_Username = username;
            data.SaveConfig();
        }

        public async Task SignOut()
        {
            var data = ApplicationDataManager.Instance;
            // The finally block clears the local session even when the server is unreachable or
            // refuses; the HPSMException still reaches the caller.
            try
            {
                // The body repeats the token that the Authorization header already carries.
                await Send("POST", Api("signout"),
                    new Token { tokenType = "Bearer", token = data.HPSM_Token, tokenUsageType = "Access" }, true);
            }
            finally
            {
                data.HPSM_Token = null;
                data.HPSM_Username = null;
                data.SaveConfig();
            }
        }

        public async Task<List<SmtpSettings>> GetSMTPSettings()
        {
            return JsonConvert.DeserializeObject<List<SmtpSettings>>(await Send("GET", Api("smtpsettings"), null, true));
        }

        public async Task<SmtpVerificationResult> VerifySMTPBeforeConfiguration(SmtpSettings settings)
        {
            return JsonConvert.DeserializeObject<SmtpVerificationResult>(
                await Send("POST", Api("smtpsettings/verify"), settings, true));
        }

        public Task UpdateSMTPSettings(string id, SmtpSettings settings)
        {
            // The id is escaped into one path segment: "a/b" is sent as smtpsettings/a%2Fb, and a
            // null id gives an empty segment.
            return Send("PUT", Api("smtpsettings/" + Uri.EscapeDataString(id ?? "")), settings, true);
        }

        public async Task<GlobalCredentials> GetGlobalCredentials()
        {
            return JsonConvert.DeserializeObject<GlobalCredentials>(await Send("GET", Api("globalcredentials"), null, true));
        }

        public Task SetGlobalCredentials(GlobalCredentials credentials)
        {
            return Send("PUT", Api("globalcredentials"), credentials, true);
        }

        private Uri Api(string path)
        {
            if (baseUri == null)
                throw new HPSMException("The server address is not set.");
            return new Uri(baseUri, "api/v1/" + path);
        }

        /// <summary>
        /// Sends one request and returns the answer's body. A refusal throws HPSMException with the
        /// server's errorMessage; a failure to reach the server throws it with the failure's
        /// message.
        /// </summary>
        private async Task<string> Send(string method, Uri uri, object body, bool authorize)
        {
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.Method = method;
            httpWebRequest.Timeout = 30000;
            httpWebRequest.Accept = "application/json";
            if (authorize)
                httpWebRequest.Headers.Add("Authorization", "Bearer " + ApplicationDataManager.Instance.HPSM_Token);

            try
            {
                if (body != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                    httpWebRequest.ContentType = "application/json";
                    // The length is the UTF-8 byte count, not the string length, so secrets with
                    // non-ASCII characters are framed correctly.
                    httpWebRequest.ContentLength = bytes.Length;
                    using (Stream requestStream = await httpWebRequest.GetRequestStreamAsync())
                        requestStream.Write(bytes, 0, bytes.Length);
                }

                // Only success answers arrive here; HttpWebRequest raises a WebException for error
                // statuses, which is handled below.
                using (var response = (HttpWebResponse)await httpWebRequest.GetResponseAsync())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (WebException e)
            {
                var response = e.Response as HttpWebResponse;
                // No response means the server was never reached (refused connection, name lookup,
                // TLS or timeout), so the WebException's text becomes the message.
                if (response == null)
                    throw new HPSMException(e.Message);
                string message = null;
                using (response)
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    try
                    {
                        // A body that is not JSON, or JSON without errorMessage, falls back to the
                        // status line, for example "The server answered 404 Not Found."
                        message = JsonConvert.DeserializeObject<ErrorAnswer>(reader.ReadToEnd())?.errorMessage;
                    }
                    catch (JsonException)
                    {
                    }
                    if (string.IsNullOrEmpty(message))
                        message = "The server answered " + (int)response.StatusCode + " " + response.StatusDescription + ".";
                }
                throw new HPSMException(message);
            }
        }
    }
}
