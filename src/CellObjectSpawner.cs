/*
 * Base class for spawners that follow a Transform handed to Initialize. It listens for player
 * disconnections from Start until OnDestroy. When the followed object's IPlayer has the
 * disconnected id, it stops following. Subclasses that override Start or OnDestroy must call the
 * base versions to keep the listener added and removed in pairs.
 */
using Prinelix;
using Prinelix.Events;
using Prinelix.Utilities;
using Renmelia;
using Sirenix.OdinInspector;
using UnityEngine;


namespace Prinelix {
public abstract class CellObjectSpawner : SerializedMonoBehaviour
{
    private Transform _following;

    protected Transform Following => _following;

    protected T GetFollowing<T>()
    {
        // Checks both a null reference and a destroyed GameObject; either way it yields default,
        // which is null for reference types.
        if (_following != null && !_following.gameObject.IsNullOrDestroyed())
        {
            return _following.gameObject.GetComponent<T>();
        }
        return default;
    }

    public virtual void Initialize(Transform follow)
    {
        _following = follow;
    }

    // Here to make eventing works with inherited script
    protected virtual void Start()
    {
        EventManager.AddListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);
    }

    // Here to make eventing works with inherited script
    protected virtual void OnDestroy()
    {
        EventManager.RemoveListener<PlayerDisconnectedEvent>(EventManager_PlayerDisconnected);   
    }

    private void EventManager_PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
    {
        OnPlayerDisconnect(disconnectedEvent);
    }

    protected virtual void OnPlayerDisconnect(PlayerDisconnectedEvent disconnectedEvent)
    {
        var follow = GetFollowing<IPlayer>();
        // Stops only if the followed object is a live player with the same id; anything else keeps
        // the current target.
        if (follow.IsNullOrDestroyed() || follow.Id != disconnectedEvent.PlayerId)
        {
            return;
        }

        _following = null;
    }
}
}
