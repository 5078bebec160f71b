namespace Com.Fenretix
{
    /// <summary>
    /// The head every message to and from the server carries. An empty error_message means success.
    /// </summary>
    public class FenretixMessageHead
    {
        public LocaleString error_message = new LocaleString();
        public LocaleString success_message = new LocaleString();

        /// <summary>
        /// The name of an HttpPostErrorCode, or empty.
        /// </summary>
        public string error_code = "";

        public string extra_key = "";
        public string extra_value = "";
    }

    /// <summary>
    /// The outcome of one message exchange: the reply, and how the exchange went.
    /// </summary>
    public class ObjectResult<T>
    {
        public T value;
        public HttpPostErrorCode error_code = HttpPostErrorCode.Unknown;
        public string error_message = "";
    }

    public class HttpPostResult
    {
        public HttpPostErrorCode error_code = HttpPostErrorCode.Unknown;
        public LocaleString error_message = new LocaleString();
        public string response_string = "";
    }
}
