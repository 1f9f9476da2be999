/*
 * Event data pairing a new view ID with a tile GUID, both fixed at construction.
 */
using System;

namespace IceShell.Apps
{
    public class NewDiscoveryViewEventArgs : EventArgs
    {
        public string NewViewId { get; }

        public string TileGuid { get; }

        public NewDiscoveryViewEventArgs(string newViewId, string tileGuid) {
            this.NewViewId = newViewId;
            this.TileGuid = tileGuid;
        }
    }
}
