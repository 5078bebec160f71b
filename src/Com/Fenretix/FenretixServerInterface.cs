/*
 * Posts objects to the server as XML and turns each XML reply back into a typed object.
 * SetServerAddress has to run first, because every post builds its address from the static
 * server_url and app_name_space. Each post also carries the static sender password in a header,
 * while the sender id is passed in per call. Send runs each exchange on the thread pool and sorts
 * failures into a status error (InvalidMessage), a timeout or an unreachable server.
 * PostFenretixMessage then reads the reply only when the exchange succeeded, and downgrades an
 * unreadable reply to InvalidMessage.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Com.Fenretix
{
    /// <summary>
    /// Exchanges messages with the app's server: each message is posted as XML to
    /// {server_url}/{app_name_space}/{title}.xml with the sender beside it, and the reply is read
    /// back as XML.
    /// </summary>
    public class FenretixServerInterface
    {
        public const string SenderIdHeader = "X-Fenretix-Sender-Id";
        public const string SenderPasswordHeader = "X-Fenretix-Sender-Password";

        public static string _sender_id = "";
        static string _sender_password = "";

        public static string server_url = "";
        public static string app_name_space = "";

        /// <summary>
        /// A single client is shared by every post; an exchange that runs past 30 seconds ends with
        /// TaskCanceledException, which Send reports as Timeout.
        /// </summary>
        static readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static string SenderID
        {
            get { return _sender_id; }
            // A null sender id is stored as "", so the header is always added with a string.
            set { _sender_id = value ?? ""; }
        }

        /// <summary>
        /// Write-only: the password is never read back and only travels in the password header of
        /// each post.
        /// </summary>
        public static string SenderPassword
        {
            set { _sender_password = value ?? ""; }
        }

        public static void SetServerAddress(string ipAddress, string appName)
        {
            server_url = ipAddress.TrimEnd('/');
            app_name_space = appName;
        }

        public ObjectResult<TResult> PostFenretixMessage<TResult, TInput>(string messageTitle, string senderId, TInput message)
        {
            var result = new ObjectResult<TResult>();
            var request = new HttpRequestMessage(HttpMethod.Post, server_url + "/" + app_name_space + "/" + messageTitle + ".xml");
            request.Headers.Add(SenderIdHeader, senderId ?? "");
            request.Headers.Add(SenderPasswordHeader, _sender_password);
            request.Content = new StringContent(ToXml(message), Encoding.UTF8, "application/xml");

            HttpPostResult reply = Send(request);
            // The exchange's code and text are copied even on success, where the text is empty.
            result.error_code = reply.error_code;
            result.error_message = reply.error_message.english;
            if (reply.error_code != HttpPostErrorCode.Success)
            {
                // On a failed exchange value stays at its default, null for a reference type.
                return result;
            }
            try
            {
                using (var reader = new StringReader(reply.response_string))
                {
                    // XmlSerializer reports malformed or mismatched XML as
                    // InvalidOperationException, which is caught below.
                    result.value = (TResult)new XmlSerializer(typeof(TResult)).Deserialize(reader);
                }
            }
            catch (InvalidOperationException e)
            {
                result.error_code = HttpPostErrorCode.InvalidMessage;
                result.error_message = e.Message;
            }
            return result;
        }

        /// <summary>
        /// The server's address of a file uploaded under the given name.
        /// </summary>
        public string CreateFullImageUri(string remoteFileName)
        {
            return server_url + "/Images/" + Uri.EscapeUriString(remoteFileName ?? "");
        }

        public HttpPostResult GetWebContentByString(string url)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public static string ToXml<T>(T message)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, message);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Runs the exchange off the calling thread, so a page that blocks on it from the main
        /// thread does not deadlock.
        /// </summary>
        static HttpPostResult Send(HttpRequestMessage request)
        {
            var result = new HttpPostResult();
            try
            {
                HttpResponseMessage response = Task.Run(() => _httpClient.SendAsync(request)).GetAwaiter().GetResult();
                result.response_string = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
                // Any non-2xx status counts as InvalidMessage, but its body is still kept in
                // response_string.
                result.error_code = response.IsSuccessStatusCode ? HttpPostErrorCode.Success : HttpPostErrorCode.InvalidMessage;
                if (!response.IsSuccessStatusCode)
                {
                    // The status number and reason, e.g. "404 Not Found".
                    result.error_message.english = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (TaskCanceledException e)
            {
                result.error_code = HttpPostErrorCode.Timeout;
                result.error_message.english = e.Message;
            }
            catch (HttpRequestException e)
            {
                result.error_code = HttpPostErrorCode.Unreachable;
                result.error_message.english = e.Message;
            }
            return result;
        }
    }
}
