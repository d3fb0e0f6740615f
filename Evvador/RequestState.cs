/*
 * Bundles what an asynchronous web request carries into its callback: the request, completion and
 * exception delegates, and a ManualResetEvent wait handle. All fields are public and can be
 * reassigned after construction.
 */
using System.Net;
using System.Threading;
using Evvador.Interfaces;

namespace Evvador
{
    internal class RequestState 
    {
        public CompleteDelegate CompleteCallback;
		public ExceptionDelegate ExceptionCallback;
        public WebRequest Request;
        public ManualResetEvent WaitHandle;

        public RequestState(CompleteDelegate completeCallback, ExceptionDelegate exceptionCallback, WebRequest request, ManualResetEvent waitHandle)
        {
			CompleteCallback = completeCallback;
			ExceptionCallback = exceptionCallback;
            Request = request;
            WaitHandle = waitHandle;
        }
    }
}
