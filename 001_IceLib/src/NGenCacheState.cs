using System;

namespace Ice.Lib
{
    /// <summary>
    /// Where an assembly stands in the native image cache; an assembly can have an image and a
    /// pending (queued) entry at once.
    /// </summary>
    [Flags]
    public enum NGenCacheState
    {
        None = 0,
        Image = 1,
        Queue = 2
    }
}
