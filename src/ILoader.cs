// The game's contract for a loader (LevelLoader, ZoneLoader, MapLoader, ...): the actions that objects defer until their load is done.
using System;
using System.Collections.Generic;

/// <summary>
/// While IsLoading, objects being loaded queue work here instead of running it at once:
/// DeferredLoading runs after every object of the load exists, PostLoading after that, and
/// PhysicalLoading last, once physics and assets are ready.
/// </summary>
public interface ILoader
{
    IList<Action> DeferredLoading { get; }
    IList<Action> PostLoading { get; }
    IList<Action> PhysicalLoading { get; }
    bool IsLoading { get; set; }
}
