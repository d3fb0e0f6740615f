/*
 * Fetches the tiles for one map view. Fetch gets a queue of tile commands from MapService, answers
 * cached tiles at once by raising TileReady, and sends the rest to the thread pool, relaying their
 * events as its own. A shared counter holds the tiles of the current fetch that are still
 * outstanding. Each cache hit, finished download or failed download decrements it, and the
 * decrement that reaches zero raises MapFinished. Fetch refuses while the counter is above zero,
 * MapService must be set before calling it, and events for downloaded tiles are raised on pool
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public delegate void MapEventHandler(object sender, MapEventArgs e);

    public class MapHandler
    {
        /// <summary>
        /// Static because CommandInvoker needs no instance, so one delegate serves every queued
        /// command.
        /// </summary>
        private static WaitCallback dynamicInvokeShim = new WaitCallback(CommandInvoker);

        private IMapService m_mapService;
        public IMapService MapService
        {
            get
            {
                return m_mapService;
            }
            set
            {
                m_mapService = value;
            }
        }
        
        /// <summary>
        /// Tiles of the current fetch not yet ready or failed; changed only through Interlocked.
        /// </summary>
        private int m_remainingWorkItems;
        private ICache<string, ITile> m_cache;
        private ILogger m_logger;
        public event MapEventHandler MapStarted;
        public event MapEventHandler MapFinished;
        public event TileEventHandler TileStarted;
        public event TileEventHandler TileReady;

        /// <summary>
        /// Kept so MapFinished, raised from whichever thread finishes last, reports this fetch's
        /// coordinate and zoom.
        /// </summary>
        private ICoordinate m_coordinate;
        private int m_zoom;

        public MapHandler(ICache<string, ITile> cache, ILogger logger)
        {
            m_cache = cache;
            m_logger = logger;
        }

        public bool Fetch(ICoordinate coord, int zoom)
        {
            // A fetch still in progress makes this call return false without raising any event.
            if (m_remainingWorkItems > 0) return false;

            this.OnStarted(new MapEventArgs(coord, zoom));
            
            m_coordinate = coord;
            m_zoom = zoom;

            Queue<ITileCommand> commands = m_mapService.GetTileCommandQueue(coord, zoom);

            // If the queue is empty, MapStarted is raised but MapFinished never is.
            // Every tile is counted before the first dispatch, so the count reaches zero only when
            // the last tile of this fetch is done, whatever order they finish in.
            Interlocked.Add(ref m_remainingWorkItems, commands.Count);
            while (commands.Count > 0)
            {
                ITileCommand command = commands.Dequeue();

                if (m_cache.ContainsKey(command.Key))
                {
                    //DO NOT DOWNLOAD and DO NOT CONNECT NOTIFIERS just raise the tileready event
                    if (TileReady != null) TileReady(this, new TileEventArgs(command.Key, m_cache[command.Key], new int[] { command.TileRow, command.TileCol }));
                    // If every tile is cached, the count reaches zero here and MapFinished is
                    // raised before Fetch returns.
                    CheckAllDone();
                    continue;
                }
                else
                {
                    //Send the commands to the work pool and attach the notifiers
                    //Tile download notifiers used here only
                    command.TileStarted += new TileEventHandler(tileStarted);
                    command.TileReady += new TileEventHandler(tileReady);
                    command.TileException += new TileEventHandler(tileException);

                    ThreadPool.QueueUserWorkItem(dynamicInvokeShim, command);
                }

                
            }

            return true;
        }

        private static void CommandInvoker(object state)
        {
            TileCommand command = state as TileCommand;
            command.Execute();
        }

        private void CheckAllDone()
        {
            // Exactly one caller sees zero, even when several tiles finish at once.
            if (Interlocked.Decrement(ref m_remainingWorkItems) == 0)
            {
                OnFinished(new MapEventArgs(m_coordinate, m_zoom));
            }
        }

        private void OnStarted(MapEventArgs e)
        {
            if (MapStarted != null) MapStarted(this, e);
        }

        private void OnFinished(MapEventArgs e)
        {
            if (MapFinished != null) MapFinished(this, e);
        }

        private void tileStarted(object sender, TileEventArgs e)
        {
            if (TileStarted != null) TileStarted(this, e);
        }

        private void tileReady(object sender, TileEventArgs e)
        {
            if (TileReady != null) TileReady(this, e);
            
            CheckAllDone();

            // Only downloaded tiles are added. Failed ones are not, so a later fetch requests them
            // again.
            m_cache.Add(e.Key, e.Tile);
        }

        private void tileException(object sender, TileEventArgs e)
        {
            m_logger.Log(e.Exception);

            CheckAllDone();
        }


    }
}
