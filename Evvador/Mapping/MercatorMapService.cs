/*
 * Base for tile map services on a Mercator projection. A subclass supplies pixels per degree for
 * each zoom and the URI of each tile, and the Mercator helpers do the projection. The viewport
 * size places the requested coordinate at the viewport's centre. GetTileCommandQueue queues a
 * download command for each tile covering the viewport, the positioning methods give a tile's
 * top-left corner in viewport pixels, and the other methods forward to Mercator with
 * DegreePixels(zoom).
 */
using System.Collections.Generic;

using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public abstract class MercatorMapService : IMapService
    {
        public abstract int DegreePixels(int zoom);
        protected abstract string GetTileUri(int tileX, int tileY, int zoom);

        #region Instance fields

            /// <summary>
            /// Replaced by the constructor's tileSize.
            /// </summary>
            protected int m_tileSize = 256;
            protected string m_uri = string.Empty;

            /// <summary>
            /// Both are zero until the viewport size is set.
            /// </summary>
            private int m_mapWidth;
            private int m_mapHeight;

        #endregion

        #region Constructor
            public MercatorMapService(string uri, int tileSize)
            {
                m_uri = uri;
                m_tileSize = tileSize;
            }
        #endregion

        #region Tile positioning

            /// <summary>
            /// Example: with TileSize 256, a tile one column right of tileCoords and an x offset of
            /// -100, xPosition is 256 * 1 - 100 = 156.
            /// </summary>
            public IPosition GetPositionOfCoordinateOnTile(ICoordinate coord,
                                                                int zoom,
                                                                int tileX,
                                                                int tileY)
            {
                int degreePixels = this.DegreePixels(zoom);

                int[] tileCoords = Mercator.GetTileXY(coord,
                                                                this.TileSize,
                                                                degreePixels);

                int[] originOffset = this.OffsetFromOrigin(coord, degreePixels);

                int xPosition = (this.TileSize * (tileX - tileCoords[0])) + originOffset[0];
                int yPosition = (this.TileSize * (tileY - tileCoords[1])) + originOffset[1];

                return new Position(xPosition, yPosition, TileSize, TileSize);

            }

            /// <summary>
            /// Gives the screen position of world pixel 0, which is how far world pixels shift so
            /// the coordinate sits at the viewport centre; e.g. MapWidth 800 and pixel x 1000 give
            /// 400 - 1000 = -600.
            /// </summary>
            public int[] OffsetFromOrigin(ICoordinate coord, int degreePixels)
            {
                int[] coordPixelCoords = Mercator.GetPixelCoords(coord, TileSize, degreePixels);

                int[] result = new int[2];

                result[0] = (MapWidth / 2) - coordPixelCoords[0];
                result[1] = (MapHeight / 2) - coordPixelCoords[1];

                return result;

            }

            public IPosition GetTilePosition(int[] tileXY,
                                                    Coordinate origin,
                                                    int zoom)
            {
                IPosition result = GetPositionOfCoordinateOnTile(origin,
                                                                        zoom,
                                                                        tileXY[0],
                                                                        tileXY[1]);

                // Tiles that would not be visible come back as Position.Empty.
                if (IsTileOnScreen(result)) return result;

                return Position.Empty;
            }

            private bool IsTileOnScreen(IPosition position)
            {
                // Strict bounds: a tile at X = -TileSize ends at the left edge and one at X =
                // MapWidth starts at the right edge, so both count as off-screen, while partly
                // visible tiles count as on it.
                if ((position.X > -TileSize) &&
                    (position.X < MapWidth) &&
                    (position.Y > -TileSize) &&
                    (position.Y < MapHeight)) return true;

                return false;
            }

        #endregion

        #region Tiles

            public Queue<ITileCommand> GetTileCommandQueue(ICoordinate coord, int zoom)
            {
                Queue<ITileCommand> queue = new Queue<ITileCommand>();

                int degreePixels = DegreePixels(zoom);

                //Row/column of central tile
                int[] tileCoords = Mercator.GetTileXY(coord, TileSize, degreePixels);

                //Offset of desired coords from origin (so shift the map back if negative)
                int[] originOffset = OffsetFromOrigin(coord, degreePixels);

                //Find first TL offset
                int firstTileLeft = originOffset[0] < 0
                                        ? originOffset[0]
                                        : originOffset[0] - TileSize * (1 + originOffset[0] / TileSize);
                // Same rule as firstTileLeft: a negative offset is used as it is, otherwise whole
                // tiles are subtracted until it drops below zero; e.g. offset 300 with TileSize
                // 256 gives 300 - 256 * (1 + 1) = -212, and offset 256 gives -256.
                int firstTileTop = originOffset[1] < 0
                                        ? originOffset[1]
                                        : originOffset[1] - TileSize * (1 + originOffset[1] / TileSize);


                //Generate tile Uris - we only generate enough to fill what is on screen
                for (int x = firstTileLeft; x < MapWidth; x += TileSize)
                {
                    // Tiles are queued column by column, each column from top to bottom; with
                    // MapWidth 800 and a first x of -212, x takes -212, 44, 300 and 556, giving
                    // four columns.
                    for (int y = firstTileTop; y < MapHeight; y += TileSize)
                    {

                        // x always differs from the offset by whole tiles, so the division is
                        // exact; with offset 300 and x = -212 it gives 2, fetching the column two
                        // left of tileCoords[0].
                        int tileXToFetch = tileCoords[0] - ((originOffset[0] - x) / TileSize);
                        int tileYToFetch = tileCoords[1] - ((originOffset[1] - y) / TileSize);

                        string uri = GetTileUri(tileXToFetch, tileYToFetch, zoom);

                        // The x index goes in as the command's TileRow and the y index as TileCol,
                        // and MapHandler reports them in that order.
                        queue.Enqueue(new TileDownloadCommand(uri, tileXToFetch, tileYToFetch));
                        

                    }//For y
                }//For x

                return queue;
                
            }
        #endregion

        /// <summary>
        /// Like the next four methods, this passes the zoom's DegreePixels to the matching Mercator
        /// helper; GetBoundingBox also passes the viewport size.
        /// </summary>
        public ICoordinate Shift(ICoordinate coord, int zoom, int bearing, int pixelDistance)
        {
            return Mercator.Shift(coord, bearing, pixelDistance, DegreePixels(zoom));
        }

        public double MetresPerPixel(int zoom, double lat)
        {
            return Mercator.MetresPerPixel(DegreePixels(zoom), lat);
        }

        public ICoordinate Move(ICoordinate coord, int zoom, int x, int y)
        {
            return Mercator.Move(coord, x, y, DegreePixels(zoom));
        }

        public int[] GetOffsetMeasuredInPixels(ICoordinate coord1, ICoordinate coord2, int zoom)
        {
            return Mercator.GetPixelVector(coord1,
                                                coord2,
                                                TileSize,
                                                DegreePixels(zoom));
        }

        public ICoordinateRectangle GetBoundingBox(ICoordinate coord, int zoom)
        {
            return Mercator.GetBoundingBox(coord, MapWidth, MapHeight, DegreePixels(zoom));
        }

        public int TileSize
        {
            get
            {
                return m_tileSize;
            }
        }

        public int MapWidth
        {
            get
            {
                return m_mapWidth;
            }
            set
            {
                m_mapWidth = value;
            }
        }

        public int MapHeight
        {
            get
            {
                return m_mapHeight;
            }
            set
            {
                m_mapHeight = value;
            }
        }

        /// <summary>
        /// Set this before positioning or queuing tiles, since OffsetFromOrigin, IsTileOnScreen and
        /// the tile loops all read both values.
        /// </summary>
        public void SetMapDimensions(int width, int height)
        {
            this.MapWidth = width;
            this.MapHeight = height;
        }
    }
}
