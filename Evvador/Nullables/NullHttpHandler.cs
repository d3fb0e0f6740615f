/*
 * Shared empty HTTP handler, created once by the static constructor behind a private constructor.
 * Both request methods throw NotSupportedException, so any call through it fails at once rather
 * than returning a stream or object.
 */
using System;
using Evvador.Interfaces;

namespace Evvador.Nullables
{
	public class NullHttpHandler : IHttpHandler
	{
        private static NullHttpHandler m_instance;
        public static NullHttpHandler Instance
        {
            get { return m_instance; }
        }

        static NullHttpHandler()
		{
            m_instance = new NullHttpHandler();
		}

        private NullHttpHandler()
        {}

        public System.IO.Stream GetResponseStream(IHttpRequestInfo requestInfo)
        {
            throw new NotSupportedException();
        }

        public T GetResponse<T>(IHttpRequestInfo requestInfo, IStreamDeserializer deserializer) where T : class
        {
            throw new NotSupportedException();
        }
    }
}
