/*
 * Declares operations for holding markers keyed by string, creating person markers, and drawing or
 * hiding markers at x, y positions.
 */
using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador.Presenters.Interfaces
{
    public interface IMarkerController
    {
        Dictionary<String, IMarker> Markers { get; }
        IPersonMarker CreatePersonMarker();

        void HideMarker(IMarker marker);
        void DrawMarker(IMarker marker, int x, int y);
        void DrawMe(int x, int y, ILocation location);
    }
}
