/*
 * Sends HTTP requests described by an IHttpRequestInfo and either deserializes the reply into a
 * typed object or returns the response stream. Both methods share one retry loop. Each failure
 * first closes any error reply attached to the exception, and only the first failure is logged.
 * The exception is then rethrown once the attempt count passes requestInfo.Retries or when
 * IsRetryAllowed rejects it. Otherwise requestInfo.Retrying is called and the request is rebuilt
 * from scratch.
 */
using System;
using System.Text;
using Evvador.Interfaces;
using System.IO;
using System.Net;

namespace Evvador
{
    public class StandardHttpHandler : IHttpHandler
    {
        private ILogger m_logger;
        /// <summary>
        /// The parameterless form takes its logger from IoC.Resolve, while the other form lets a
        /// caller pass one in.
        /// </summary>
        public StandardHttpHandler() : this(IoC.Resolve<ILogger>()) { }
        public StandardHttpHandler(ILogger logger)
        {
            m_logger = logger;
        }

        //should only mock HttpWebResponse type.
        #region IHttpHandler Members
        public T GetResponse<T>(IHttpRequestInfo requestInfo, IStreamDeserializer deserializer) where T : class
        {
            // Counts failed attempts. With Retries = 2, the first and second failures raise the
            // count to 1 and 2 and the request is retried; the third failure raises it to 3, which
            // is above 2, so the exception is rethrown. That gives three attempts in all, and
            // Retries = 0 gives just one.
            int retryCount = 0;
            while (true)
            {
                try
                {
                    HttpWebRequest http = (HttpWebRequest)WebRequest.Create(new Uri(requestInfo.Url, UriKind.Absolute));
                    // Headers are replaced only when the request info carries some, so an empty
                    // collection leaves the request's default headers in place.
                    if (requestInfo.Headers.Count > 0)
                    {
                        http.Headers = requestInfo.Headers;
                    }
                    // The method enum's name is upper-cased, so Post becomes "POST", which the
                    // lower-case comparison below then matches.
                    http.Method = requestInfo.Method.ToString().ToUpper();
                    http.KeepAlive = requestInfo.KeepAlive;
                    http.Pipelined = false;
                    // This sets a process-wide ServicePointManager flag rather than a per-request
                    // one, so every later request also skips the Expect: 100-continue handshake.
                    System.Net.ServicePointManager.Expect100Continue = false;

                    // A zero or negative Timeout keeps the HttpWebRequest default.
                    if (requestInfo.Timeout > 0)
                    {
                        http.Timeout = requestInfo.Timeout;
                    }
                    // Only POST sends a body: Data goes out form-encoded, and its length is set
                    // before the request stream is opened.
                    if (http.Method.ToLower() == "post")
                    {
                        http.ContentType = "application/x-www-form-urlencoded";
                        http.ContentLength = requestInfo.Data.Length;
                        Stream requestStream = http.GetRequestStream();
                        requestStream.Write(requestInfo.Data, 0, requestInfo.Data.Length);
                        requestStream.Close();
                    }
                    HttpWebResponse response = (HttpWebResponse)http.GetResponse();
                    Stream stream = response.GetResponseStream();
                    // With a null deserializer, returnValue stays null, so the method returns null
                    // after closing the reply.
                    object returnValue = null;
                    try
                    {
                        if (deserializer != null)
                        {
                            returnValue = deserializer.Deserialize(stream);
                        }
                    }
                    finally
                    {
                        // The finally block closes the reply even if deserialization throws; that
                        // exception then reaches the retry handler below.
                        response.Close();
                        stream.Close();
                    }
                    // The "as" cast returns null instead of throwing when the deserialized object
                    // is not a T.
                    return returnValue as T;
                }
                catch (Exception ex)
                {
                    // Only the first failure is logged, so repeated retries of one request do not
                    // flood the log.
                    if (retryCount == 0)
                    {
                        m_logger.Log(ex);
                    }
                    CloseErrorResponse(ex);
                    retryCount++;
                    if (retryCount > requestInfo.Retries)
                    {
                        throw;
                    }
                    // An error that is not retryable is rethrown at once, even when attempts
                    // remain.
                    if (this.IsRetryAllowed(ex))
                    {
                        requestInfo.Retrying();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
        #endregion

        #region IHttpHandler Members

        public Stream GetResponseStream(IHttpRequestInfo requestInfo)
        {
            int retryCount = 0;
            while (true)
            {
                try
                {
                    HttpWebResponse response = null;
                    HttpWebRequest http = (HttpWebRequest)WebRequest.Create(new Uri(requestInfo.Url, UriKind.Absolute));
                    if (requestInfo.Headers.Count > 0)
                    {
                        http.Headers = requestInfo.Headers;
                    }
                    http.Method = requestInfo.Method.ToString().ToUpper();
                    http.KeepAlive = requestInfo.KeepAlive;
                    http.Pipelined = false;
                    System.Net.ServicePointManager.Expect100Continue = false;
                    // Unlike GetResponse, this path sets an empty proxy, so the request goes
                    // straight to the server and bypasses any configured proxy.
                    http.Proxy = System.Net.GlobalProxySelection.GetEmptyWebProxy();
                    if (requestInfo.Timeout > 0)
                    {
                        http.Timeout = requestInfo.Timeout;
                    }
                    if (http.Method.ToLower() == "post")
                    {
                        http.ContentType = "application/x-www-form-urlencoded";
                        http.ContentLength = requestInfo.Data.Length;
                        Stream requestStream = http.GetRequestStream();
                        requestStream.Write(requestInfo.Data, 0, requestInfo.Data.Length);
                        requestStream.Close();
                    }
                    response = (HttpWebResponse)http.GetResponse();
                    // The response is not closed here, so whoever receives the stream is
                    // responsible for closing it.
                    if (requestInfo.IsBinary)
                    {
                        return response.GetResponseStream();
                    }
                    // BaseStream is the response stream the reader wraps, so the caller reads the
                    // raw bytes, just as on the binary path.
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);
                    StreamReader responseReader = new StreamReader(response.GetResponseStream(), enc);
                    return responseReader.BaseStream;
                }
                catch (Exception ex)
                {
                    if (retryCount == 0)
                    {
                        m_logger.Log(ex);
                    }
                    CloseErrorResponse(ex);
                    retryCount++;
                    if (retryCount > requestInfo.Retries)
                    {
                        throw;
                    }
                    if (this.IsRetryAllowed(ex))
                    {
                        requestInfo.Retrying();
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// An HTTP error reply comes with the WebException; it is closed so that its connection is
        /// free for the next attempt.
        /// </summary>
        private static void CloseErrorResponse(Exception exception)
        {
            WebException webException = exception as WebException;
            if (webException != null && webException.Response != null)
                webException.Response.Close();
        }
        private bool IsRetryAllowed(Exception exception)
        {
            // Retrying is allowed for a WebException with status ReceiveFailure or ProtocolError
            // (an HTTP error status), or for a SocketException whose ErrorCode is 0. Any other
            // status, such as Timeout, counts as final.
            bool returnValue = false;
            try
            {
                WebException webException = exception as WebException;
                if (webException != null)
                {
                    switch (webException.Status)
                    {
                        case WebExceptionStatus.ReceiveFailure:
                        case WebExceptionStatus.ProtocolError:
                            returnValue = true;
                            break;
                    }
                }
                System.Net.Sockets.SocketException socketException = exception as System.Net.Sockets.SocketException;
                if (socketException != null && socketException.ErrorCode == 0)
                {
                    returnValue = true;
                }
            }
            catch (Exception)
            {
                // If inspecting the exception throws, the error is treated as not retryable.
                returnValue = false;
            }
            return returnValue;
        }
    }
}
