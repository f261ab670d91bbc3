/*
 * Declares a view updated from a CyranoMessage, positioned by coordinates, with taskbar
 * visibility.
 */
using ValneTix.Cyrano;
using System;

namespace DorsaRen
{
    interface IMiniStripView
    {
        void UpdateState( CyranoMessage inMsg );
        void SetLocation( int x, int y );
        Boolean ShowInTaskbar { get; set; }
    }
}
