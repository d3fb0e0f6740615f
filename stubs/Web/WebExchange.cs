// The web stand-in for every outside web server: one request and its answer, with the host, path
// and parameters (query string and form body) already taken apart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Evvador.Web
{
    public class WebExchange
    {
        private HttpListenerContext m_context;
        private string m_host;
        private string m_path;
        private string m_query = string.Empty;
        private Dictionary<string, string> m_params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private byte[] m_body = new byte[0];
        private int m_status;
        private bool m_isSent;

        public WebExchange(HttpListenerContext context)
        {
            m_context = context;
            HttpListenerRequest request = context.Request;

            // A proxied request names the real host in its request line (or the Host header).
            string raw = request.RawUrl ?? "/";
            string hostAndPath = raw;
            int scheme = raw.IndexOf("://", StringComparison.Ordinal);
            if (scheme > 0 && scheme < 8)
                hostAndPath = raw.Substring(scheme + 3);
            else
                hostAndPath = request.Url.Host + (raw.StartsWith("/") ? raw : "/" + raw);

            int question = hostAndPath.IndexOf('?');
            if (question >= 0)
            {
                m_query = hostAndPath.Substring(question + 1);
                hostAndPath = hostAndPath.Substring(0, question);
            }
            int slash = hostAndPath.IndexOf('/');
            m_host = (slash < 0 ? hostAndPath : hostAndPath.Substring(0, slash)).ToLowerInvariant();
            m_path = slash < 0 ? "/" : hostAndPath.Substring(slash);
            int colon = m_host.IndexOf(':');
            if (colon >= 0 && m_host.IndexOf(']') < colon)
                m_host = m_host.Substring(0, colon);

            // Direct form for tests: http://127.0.0.1:port/{host}/{path}.
            if (IsLoopback(m_host))
            {
                string[] parts = m_path.Split(new char[] { '/' }, 3);
                if (parts.Length > 1 && parts[1].IndexOf('.') > 0)
                {
                    m_host = parts[1].ToLowerInvariant();
                    m_path = parts.Length > 2 ? "/" + parts[2] : "/";
                }
            }
            m_path = Uri.UnescapeDataString(m_path);

            AddParams(m_query);
            if (request.HasEntityBody)
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    byte[] chunk = new byte[4096];
                    int read;
                    while ((read = request.InputStream.Read(chunk, 0, chunk.Length)) > 0)
                        memory.Write(chunk, 0, read);
                    m_body = memory.ToArray();
                }
                string contentType = request.ContentType ?? string.Empty;
                if (contentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                    AddParams(Encoding.ASCII.GetString(m_body));
            }
        }

        private static bool IsLoopback(string host)
        {
            return host == "127.0.0.1" || host == "localhost" || host == "[::1]" || host == "0.0.0.0";
        }

        /// <summary>Adds name=value pairs; a later empty value never hides an earlier one.</summary>
        private void AddParams(string text)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int equals = pair.IndexOf('=');
                string name = Decode(equals < 0 ? pair : pair.Substring(0, equals));
                string value = equals < 0 ? string.Empty : Decode(pair.Substring(equals + 1));
                string old;
                if (value.Length > 0 || !m_params.TryGetValue(name, out old))
                    m_params[name] = value;
            }
        }

        private static string Decode(string text)
        {
            try
            {
                return Uri.UnescapeDataString(text.Replace('+', ' '));
            }
            catch (Exception)
            {
                return text;
            }
        }

        public string Method
        {
            get { return m_context.Request.HttpMethod; }
        }

        /// <summary>The real host the request was meant for, lower case, without port.</summary>
        public string Host
        {
            get { return m_host; }
        }

        /// <summary>The unescaped path, starting with '/'.</summary>
        public string Path
        {
            get { return m_path; }
        }

        public string Url
        {
            get { return "http://" + m_host + m_path + (m_query.Length > 0 ? "?" + m_query : string.Empty); }
        }

        /// <summary>The port this stand-in received the request on.</summary>
        public int LocalPort
        {
            get { return m_context.Request.LocalEndPoint.Port; }
        }

        public byte[] Body
        {
            get { return m_body; }
        }

        public string Header(string name)
        {
            return m_context.Request.Headers[name];
        }

        /// <summary>A query-string or form parameter, or null when absent or empty.</summary>
        public string Param(string name)
        {
            string value;
            if (m_params.TryGetValue(name, out value) && value.Trim().Length > 0)
                return value.Trim();
            return null;
        }

        public int Status
        {
            get { return m_status; }
        }

        public bool IsSent
        {
            get { return m_isSent; }
        }

        public void Send(int status, string contentType, byte[] data)
        {
            m_isSent = true;
            m_status = status;
            HttpListenerResponse response = m_context.Response;
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = data.Length;
            response.KeepAlive = false;
            // Mono's client reads a proxied answer's Proxy-Connection header, not Connection, to
            // learn that the connection closes.
            response.AddHeader("Proxy-Connection", "close");
            try
            {
                if (Method != "HEAD")
                    response.OutputStream.Write(data, 0, data.Length);
            }
            finally
            {
                response.Close();
            }
        }

        public void SendText(int status, string text)
        {
            Send(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text + "\n"));
        }

        public void SendXml(string xml)
        {
            Send(200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        }

        public void AddHeader(string name, string value)
        {
            m_context.Response.AddHeader(name, value);
        }
    }
}
