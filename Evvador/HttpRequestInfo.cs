/*
 * Carries the settings of one HTTP request as mutable properties. The defaults work without
 * further setup: GET, an empty body, an empty header collection, keep-alive on, and zero timeout
 * and retries.
 */
using System.Net;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// What StandardHttpHandler needs to send one request. Headers is never null.
    /// </summary>
    public class HttpRequestInfo : IHttpRequestInfo
    {
        private string m_url;
        private HttpMethod m_method = HttpMethod.Get;
        private IUserInfo m_userInfo;
        /// <summary>
        /// The body is empty rather than null, so its length reads 0 for a request that sends
        /// nothing.
        /// </summary>
        private byte[] m_data = new byte[0];
        private WebHeaderCollection m_headers = new WebHeaderCollection();
        private bool m_isBinary;
        private int m_timeout;
        private bool m_keepAlive = true;
        private int m_retries;

        public HttpRequestInfo(string url)
        {
            // With this constructor the method stays Get.
            m_url = url;
        }

        public HttpRequestInfo(string url, HttpMethod method)
        {
            m_url = url;
            m_method = method;
        }

        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public HttpMethod Method
        {
            get { return m_method; }
            set { m_method = value; }
        }

        public IUserInfo UserInfo
        {
            get { return m_userInfo; }
            set { m_userInfo = value; }
        }

        public byte[] Data
        {
            get { return m_data; }
            set { m_data = value; }
        }

        public WebHeaderCollection Headers
        {
            get { return m_headers; }
            set { m_headers = value ?? new WebHeaderCollection(); }
        }

        public bool IsBinary
        {
            get { return m_isBinary; }
            set { m_isBinary = value; }
        }

        public int Timeout
        {
            get { return m_timeout; }
            set { m_timeout = value; }
        }

        public bool KeepAlive
        {
            get { return m_keepAlive; }
            set { m_keepAlive = value; }
        }

        public int Retries
        {
            get { return m_retries; }
            set { m_retries = value; }
        }

        public void Retrying()
        {
        }
    }
}
