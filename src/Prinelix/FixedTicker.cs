/*
 * Drives registered IFixedTick objects from one self-creating object during Unity's physics step,
 * in registration order. A step counter thins out Half and Quarter entries, and every other rate
 * runs on each fixed step. Ticking pauses while a scene loads, inactive entries are skipped, and
 * an entry that throws is removed and logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    public class FixedTicker : MonoBehaviour
    {
        private static FixedTicker _Instance;

        private readonly List<IFixedTick> _tickables = new List<IFixedTick>();
        private int _ticks;

        public static FixedTicker Instance
        {
            get
            {
                if (_Instance == null && !Game.IsQuitting)
                {
                    _Instance = new GameObject("~FixedTicker").AddComponent<FixedTicker>();
                    _Instance.transform.SetAsFirstSibling();
                    _Instance.transform.position = Vector3.zero;
                    _Instance.transform.rotation = Quaternion.identity;
                }

                return _Instance;
            }
        }

        /// <summary>
        /// Awake runs inside AddComponent before _Instance is assigned, so the object created by
        /// Instance survives; any later FixedTicker destroys its own GameObject.
        /// </summary>
        void Awake()
        {
            if (_Instance != null)
            {
                Destroy(this.gameObject);
                return;
            }
        }

        void OnDestroy()
        {
            // Only the registered instance clears the static, so a destroyed duplicate can't wipe
            // it.
            if (_Instance != this)
            {
                return;
            }

            _Instance = null;
        }

        public void Add(IFixedTick tickable)
        {
            _tickables.Add(tickable);
        }

        public void Remove(IFixedTick tickable)
        {
            _tickables.Remove(tickable);
        }

        void FixedUpdate()
        {
            if (LevelLoader.IsLoadingScene())
            {
                return;
            }

            // _ticks cycles 1, 2, 3, 0. Half entries run when it is 2 or 0 (every second step),
            // and Quarter entries run only at 0 (every fourth step).
            _ticks++;
            if (_ticks > 3)
            {
                _ticks = 0;
            }
            bool shouldTickHalf = (_ticks % 2) == 0;
            bool shouldTickQuarter = (_ticks % 4) == 0;

            for (int i = 0; i < _tickables.Count; i++)
            {
                IFixedTick tickable = _tickables[i];

                if (tickable.Rate == FixedTickRate.Half && !shouldTickHalf)
                {
                    continue;
                }

                if (tickable.Rate == FixedTickRate.Quarter && !shouldTickQuarter)
                {
                    continue;
                }

                if (tickable.Active)
                {
                    try
                    {
                        tickable.FixedTick();
                    }
                    catch (Exception ex)
                    {
                        // Removing at i and breaking ends this step's pass, so the entries after
                        // the failing one wait until the next fixed step.
                        _tickables.RemoveAt(i);
                        Debug.LogException(ex);
                        break;
                    }
                }
            }
        }
    }
}
