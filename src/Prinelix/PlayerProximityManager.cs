/*
 * Tracks which registered handlers have at least one player within their proximity distance, and
 * fires enter and leave callbacks when that changes. A per-scene singleton, created lazily,
 * registers itself with the Ticker on construction and unregisters when the scene is destroyed.
 * Each tick checks every handler against all players and keeps the InProximity flag on the handler
 * itself. Callbacks receive one shared PlayerData object, which is overwritten with the pose of
 * the player being examined.
 */
using System.Collections.Generic;
using Prinelix.Registry;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    public class PlayerData : IHavePosition
    {
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
    }
    
    public class PlayerProximityManager : ITick, ISceneClassInstance
    {
        /// <summary>
        /// Cleared in OnSceneDestroy, so the next Instance access builds a new manager for the new
        /// scene.
        /// </summary>
        private static PlayerProximityManager _Instance;
        public static PlayerProximityManager Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = Game.CreateSceneClassInstance<PlayerProximityManager>();
                return _Instance;
            }
        }
        
        private readonly List<IPlayerProximityHandler> _handlers = new List<IPlayerProximityHandler>();
        /// <summary>
        /// One instance is reused for every callback: handlers always receive the same object, and
        /// its values change on the next check.
        /// </summary>
        private PlayerData _playerData = new PlayerData();
        
        public PlayerProximityManager()
        {
            Ticker.Instance?.Add(this);
        }
        
        void ISceneClassInstance.OnSceneDestroy()
        {
            Ticker.Instance?.Remove(this);
            _Instance = null;
        }

        public void Subcribe(IPlayerProximityHandler handler)
        {
            // There is no duplicate check, so a handler added twice is processed twice per tick.
            _handlers.Add(handler);
        }

        public void Unsubscribe(IPlayerProximityHandler handler)
        {
            // Handlers still marked as in range get a final leave callback, so every enter is
            // matched by a leave; the PlayerData passed holds whatever pose was written last.
            if (handler.InProximity)
            {
                handler.OnLeftPlayerProximity(_playerData);
                handler.InProximity = false;
            }
            _handlers.Remove(handler);
        }

        bool ITick.Active => true;
        
        void ITick.Tick()
        {
            // Iterates backwards so that RemoveAt on a dead handler does not skip the next one.
            for (int i = _handlers.Count - 1; i >= 0; i--)
            {
                var handler = _handlers[i];
                if (BravaNia.IsNullOrDestroyed(handler))
                {
                    _handlers.RemoveAt(i);
                    continue;
                }
                
                bool foundAPlayer = false;
                for (int j = 0; j < PlayerRegistry.AllPlayers.Count; j++)
                {
                    var player = PlayerRegistry.AllPlayers[j];
                    {
                        _playerData.Position = player.transform.position;
                        _playerData.Rotation = player.transform.rotation;
                    }
                    // Squared comparison; for example, with ProximityDistance 10, a player 4 units
                    // away (16 < 100) counts as near, and finding one near player ends the search.
                    if ((player.transform.position - handler.Position).sqrMagnitude < (handler.ProximityDistance * handler.ProximityDistance))
                    {
                        if (!handler.InProximity)
                        {
                            handler.OnEnteredPlayerProximity(_playerData);
                            handler.InProximity = true;
                        }
                        foundAPlayer = true;
                        break;
                    }
                }
                
                // The leave check below runs only when no player is within range. With no players
                // at all, neither loop runs and the flag stays unchanged.
                if(foundAPlayer) continue;
                
                for (int j = 0; j < PlayerRegistry.AllPlayers.Count; j++)
                {
                    var player = PlayerRegistry.AllPlayers[j];
                    {
                        _playerData.Position = player.transform.position;
                        _playerData.Rotation = player.transform.rotation;
                    }
                    // At this point every player is out of range or exactly at the edge. The first
                    // player strictly beyond the distance triggers the leave, and its pose is what
                    // the handler receives.
                    if ((player.transform.position - handler.Position).sqrMagnitude > (handler.ProximityDistance * handler.ProximityDistance))
                    {
                        if (handler.InProximity)
                        {
                            handler.OnLeftPlayerProximity(_playerData);
                            handler.InProximity = false;
                            break;
                        }
                    }
                }
            }
        }
    }
}
