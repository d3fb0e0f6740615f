/*
 * Downloads one tile over HTTP from its URI, which is also its Key; Execute runs synchronously, so
 * MapHandler queues it on the thread pool.
 */
using System;

using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public class TileDownloadCommand : TileCommand
    {
        private string m_uri;

        public TileDownloadCommand(string uri, int tileRow, int tileCol) : base(tileRow, tileCol)
        {
            m_uri = uri;
        }

        public override string Key
        {
            get
            {
                return m_uri;
            }
        }

        public override void Execute()
        {
            IHttpRequestInfo reqInfo = new HttpRequestInfo(m_uri);
            reqInfo.Retries = 5;
            reqInfo.IsBinary = true;
            reqInfo.KeepAlive = false;

            try
            {
                // The same args carry the tile into TileReady, so subscribers to both events get
                // one instance.
                TileEventArgs args = new TileEventArgs(Key, new int[] { TileRow, TileCol });
                OnTileStarted(args);

                IHttpHandler httpHandler = new StandardHttpHandler();

                byte[] buffer = httpHandler.GetResponse<byte[]>(reqInfo, new ByteDeserializer());
                
                args.Tile = new Tile(buffer);

                OnTileReady(args);
            }
            catch (Exception e)
            {
                // Also reached when a TileStarted or TileReady subscriber throws; these args are
                // built from the exception alone.
                OnTileException(new TileEventArgs(e));
            }
        }
    }
}
