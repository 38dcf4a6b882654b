/*
 * Runs the in-game clock. Tick counts real seconds into the current game day; Update advances it
 * by Time.deltaTime unless paused, then derives normalized time, hours, minutes and seconds from
 * it. With TIME_SCALE at 36, a game day lasts 2400 real seconds. The Tick setter is where day
 * boundaries are detected: it raises DayTick when the tick wraps past the day's length, and
 * NewDayTick once the clock next passes 9:00. GameCalendar advances its date from these events. In
 * multiplayer the server periodically broadcasts its tick through nested message classes, and a
 * client can ask for a broadcast. Save and Load keep the tick and the session duration.
 */
using System;
using System.Globalization;
using Prinelix.GeoClipmap;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

namespace Prinelix
{
    // --------------------------------------------------------------------------------------------------------------
    public class GameTime : Singleton<GameTime>, IPersistentSaveable 
    {
        private const int MINUTES_IN_ONE_HOUR    = 60;
        private const int SECONDS_IN_ONE_HOUR    = 60 * MINUTES_IN_ONE_HOUR;
        private const int SECONDS_IN_ONE_DAY     = 24 * SECONDS_IN_ONE_HOUR;

        /// <summary>
        /// Real seconds between the server's repeated tick broadcasts.
        /// </summary>
        private const float GAME_TIME_TICK_SYNC_INTERVAL = 12.5f;
        
        private static int GAME_DAY_DURATION
        {
            get
            {
                // Integer division: 86400 / 36 = 2400 real seconds per game day. TIME_SCALE is a
                // public mutable static, so changing it changes this length and every value
                // derived from it.
                return SECONDS_IN_ONE_DAY / TIME_SCALE;
            }
        }
        
        // ----------------------------------------------------------------------------------------------------------
        #region Private Members
        
        public static int    TIME_SCALE = 36;
        /// <summary>
        /// Evaluated at construction with the TIME_SCALE of that moment: 2400 / 2 = 1200 ticks, so
        /// a new clock starts at noon.
        /// </summary>
        private        float  _tick = GAME_DAY_DURATION / 2.0f;
        [SerializeField]
        private bool _paused;
        private float  _normalizedTime;
        [SerializeField]
        private  int    _hours;
        [SerializeField]
        private int    _minutes;
        [SerializeField]
        private  int    _seconds;
        private float  _sessionDuration;
        /// <summary>
        /// Set when the tick wraps at midnight, or on load before the start hour. It is cleared
        /// when NewDayTick is raised, which limits NewDayTick to once per wrap.
        /// </summary>
        private bool _newDay;

        private static float NEW_DAY_START_HOUR = 9.0f;
        
        private static float NEW_DAY_START_TICKS
        {
            get
            {
                // 3600 * 9 / 36 = 900 ticks. NewDayTick fires once the tick goes past this point.
                return SECONDS_IN_ONE_HOUR * NEW_DAY_START_HOUR / TIME_SCALE;
            }
        }
        
        #endregion

        // ----------------------------------------------------------------------------------------------------------
        #region Public Properties
        
        public bool Paused
        {
            get { return _paused; }
            set { _paused = value;}
        }
        
        public static float RealDeltaTime
        {
            get
            {
                float result;
                
                // Uses the fixed step when called from the physics loop and the frame delta
                // otherwise.
                if (Time.inFixedTimeStep == false)
                {
                    result = Time.deltaTime;
                }
                else
                {
                    result = Time.fixedDeltaTime;
                }

                return result;
            }
        } 

        public static float DeltaTimeSecond
        {
            get
            {
                float result;
                
                if (Singleton<GameTime>.Instance.Paused == false)
                {
                    // Game seconds that pass this frame: for example, 1/60 s of real time * 36 =
                    // 0.6 game seconds. It is zero while paused, so anything scaled by it stops
                    // along with the clock.
                    result = RealDeltaTime * TIME_SCALE;
                }
                else
                {
                    result = 0;
                }
                
                return result;
            }
        }
        
        public static float DeltaTimeMinute
        {
            get
            {
                return DeltaTimeSecond / MINUTES_IN_ONE_HOUR;
            }
        }

        public static float DeltaTimeHour
        {
            get
            {
                return DeltaTimeMinute / MINUTES_IN_ONE_HOUR;
            }
        }

        public static float DeltaTimeDay
        {
            get
            {
                return DeltaTimeHour / 24;
            }
        }
        
        public static float OneGameMinute
        {
            get
            {
                // Real seconds per game minute: 60 / 36 ≈ 1.67. That makes 100 for an hour and
                // 2400 for a day, the same units as Tick.
                return (float)MINUTES_IN_ONE_HOUR / TIME_SCALE;
            }
        }

        public static float OneGameHour
        {
            get
            {
                return OneGameMinute * MINUTES_IN_ONE_HOUR;
            }
        }

        public static float OneGameDay
        {
            get
            {
                return OneGameHour * 24;
            }
        }

        public static DateTime Now
        {
            get 
            {
                // The calendar's month and day are zero-based, hence the +1 for DateTime.
                return new DateTime(
                    Singleton<GameCalendar>.Instance.Year,
                    Singleton<GameCalendar>.Instance.Month + 1,
                    Singleton<GameCalendar>.Instance.Day + 1,
                    Singleton<GameTime>.Instance.Hours,
                    Singleton<GameTime>.Instance.Minutes,
                    Singleton<GameTime>.Instance.Seconds,
                    0,
                    CultureInfo.InvariantCulture.Calendar);
            }
        }
        
        public static float GetMinutesSince(DateTime timestamp)
        {
            TimeSpan elapsed = Now - timestamp;
            // Duration makes the result non-negative, so a future timestamp gives the same value
            // as one equally far in the past; the two methods below behave the same way.
            elapsed = elapsed.Duration();

            return (float)elapsed.TotalMinutes;
        }
        
        public static float GetHoursSince(DateTime timestamp)
        {
            TimeSpan elapsed = Now - timestamp;
            elapsed = elapsed.Duration();

            return (float)elapsed.TotalHours;
        }
        
        public static float GetDaysSince(DateTime timestamp)
        {
            TimeSpan elapsed = Now - timestamp;
            elapsed = elapsed.Duration();

            return (float)elapsed.TotalDays;
        }
        
        public float NormalizedTime
        {
            get { return _normalizedTime; }
        }

        public float NormalizedPingPongTime
        {
            // 0 at midnight, rising to 1 at noon and falling back to 0. For example, normalized
            // time 0.75 gives PingPong(1.5, 1) = 0.5.
            get { return Mathf.PingPong(_normalizedTime * 2.0f, 1.0f); }
        }
        
        public float MilitaryTime
        {
            get { return _normalizedTime * 24; }
            set
            {
                var prevTime      = _normalizedTime * 24;
                var delta         = value;
                // Only forward jumps within a day are reported; setting an earlier time reports 0.
                // Example: moving from 8.0 to 14.5 raises HourChanged with 6.5. The event fires
                // before Tick changes, so handlers still see the old time.
                var deltaHours    = Mathf.Clamp(delta - prevTime, 0, 24);                
                OnHourChanged(deltaHours);

                // Converts hours to ticks, for example 14.5 / 24 * 2400 = 1450. The Tick setter
                // can still raise DayTick or NewDayTick here, and UpdateProperties can raise
                // HourTick.
                Tick              =  value/24 * GAME_DAY_DURATION;
                UpdateProperties();
            }
        }

        public float MilitaryTime_NoEvents
        {
            set
            {
                // Skips only HourChanged. The Tick and Hours setters can still raise their own
                // events.
                Tick              =  value/24 * GAME_DAY_DURATION;
                UpdateProperties();
            }
        }
        
        
        
        public int Hours
        {
            get { return _hours; }
            set
            {
                // HourTick fires on any change of hour, including a jump of several hours or a
                // wrap to 0, and it is raised before the new value is stored.
                if (_hours - value != 0)
                {
                    OnHourTick();
                }
                _hours = value;
            }
        }
        
        public int Minutes
        {
            get { return _minutes; }
        }

        public int Seconds
        {
            get { return _seconds; }
        }

        public float SessionDuration
        {
            get { return _sessionDuration; }
        }

        public float Tick
        {
            get { return _tick; }
            set
            {
                _tick = value;
                
                if (_tick < 0)
                {
                    // A negative tick is placed one second before the day ends rather than wrapped
                    // by its amount, and no DayTick is raised.
                    _tick = (GAME_DAY_DURATION - 1);
                }

                // This check runs before the wrap test, so it cannot fire on the same set that
                // wraps the tick to 0. NewDayTick waits for a later set that passes 900 ticks.
                if (_tick > NEW_DAY_START_TICKS && _newDay)
                {
                    OnNewDayTick();
                    _newDay = false;
                }
                
                if (_tick >= GAME_DAY_DURATION)
                {
                    // Any overshoot past the day's length is dropped: for example, 2399.9 + 0.2
                    // gives 0, not 0.1.
                    _tick = 0;
                    OnDayTick();
                    _newDay = true;

                    return;
                    
                }
            }
        }

        #endregion

        // ----------------------------------------------------------------------------------------------------------
        #region Public Methods

        public event EmptyEventHandler DayTick;
        protected virtual void OnDayTick()
        {
            DayTick?.Invoke();
        }
        
        public event EmptyEventHandler NewDayTick;
        protected virtual void OnNewDayTick()
        {
            NewDayTick?.Invoke();
        }
        
        public event EmptyEventHandler HourTick;
        protected virtual void OnHourTick()
        {
            HourTick?.Invoke();
        }

        public event FloatEventHandler HourChanged;
        protected virtual void OnHourChanged(float hours)
        {
            HourChanged?.Invoke(hours);
        }
        
        protected override void OnDestroy()
        {
            // Clearing the events releases every subscriber, and cancelling the repeating
            // broadcast stops InvokeRepeating from calling a destroyed object.
            DayTick = null;
            HourTick = null;
            HourChanged = null;
            NewDayTick = null;
            
            CancelInvoke(nameof(ReplicateTickRepeating_));
            
            base.OnDestroy();
        }

        void Update()
        {
            if (_paused == false)
            {
                Tick += Time.deltaTime;
                _sessionDuration += Time.deltaTime;
            }

            // Runs even while paused, so the derived fields follow Tick after it is set from
            // outside.
            UpdateProperties();
        }

        private void UpdateProperties()
        {
            _normalizedTime = Tick/GAME_DAY_DURATION;
            // Example: tick 1200 gives normalized time 0.5, which is 43200 seconds, or 12:00:00.
            var elapsedSeconds = Mathf.FloorToInt(_normalizedTime * SECONDS_IN_ONE_DAY);
            // Assigned through the property so that a change of hour raises HourTick.
            Hours = elapsedSeconds/SECONDS_IN_ONE_HOUR;
            _minutes = (elapsedSeconds % SECONDS_IN_ONE_HOUR)/MINUTES_IN_ONE_HOUR;
            _seconds = elapsedSeconds % SECONDS_IN_ONE_HOUR % MINUTES_IN_ONE_HOUR;
        }

        public void ForceUpdateTick(float _tick)
        {
            // The parameter shadows the _tick field. This line assigns the argument through the
            // Tick setter, so day events still apply.
            Tick = _tick;
            UpdateProperties();
        }

        public static string GetFormattedTime()
        {
            return $"{Singleton<GameTime>.Instance.Hours.ToString().PadLeft(2, '0')}:{Singleton<GameTime>.Instance.Minutes.ToString().PadLeft(2, '0')}";
        }

        public void PostReplicateTick()
        {
            // A client does not broadcast the tick itself. The posted message runs ReplicateTick
            // on the receiving peer, which sends only when that peer is the server.
            if (Game.Mode.IsClient())
            {
                var msg = new PostReplicateTick_();
                msg.Post();
            }
        }

        public void ReplicateTickRepeating()
        {
            if (Game.Mode.IsServer())
            {
                // Broadcasts at once and then every 12.5 seconds until OnDestroy cancels it.
                InvokeRepeating(nameof(ReplicateTickRepeating_), 0.0f, GAME_TIME_TICK_SYNC_INTERVAL);
            }
        }

        private void ReplicateTickRepeating_()
        {
            if (Singleton<GameTime>.Instance.Paused == false)
            {
                ReplicateTick();
            }
        }
        
        public void ReplicateTick()
        {
            if (Game.Mode.IsServer())
            {
                var msg = new ReplicateTick_();
                // Sends the raw field; receivers apply it through their own Tick setter.
                msg.Tick = _tick;
                msg.Post();
            }
        }

        private void ReplicatedAddToTick(float delta)
        {
            if (Game.Mode.IsMultiplayer())
            {
                var msg = new ReplicateAddToTick();
                msg.Delta = delta;
                msg.Post();
            }
            // The delta is always applied locally. In multiplayer it is also posted so that peers
            // add the same amount.
            Tick += delta;
        }
        
        public JObject Save()
        {
            var jObject = new JObject();
            jObject.AddField("Tick", Tick);
            jObject.AddField("SessionDuration", _sessionDuration);

            return jObject;
        }

        public void Load(JObject data)
        {
            var tick = data.GetField("Tick");
            
            // A missing Tick or SessionDuration field leaves the current value in place.
            if (tick != null)
            {
                Tick = tick.GetValue<float>();
                
                // A save taken before the start hour still owes that day's NewDayTick, so the flag
                // is set and the event fires once 900 ticks is passed. At or after that point the
                // flag is left as it was.
                if (Tick < NEW_DAY_START_TICKS)
                {
                    _newDay = true;
                }
                
                UpdateProperties();
            }

            var sessionDuration = data.GetField("SessionDuration");
            
            if (sessionDuration != null)
            {
                _sessionDuration = sessionDuration.GetValue<float>();
            }
        }
        
        #endregion
        
        private class PostReplicateTick_ : MultiplayerMessage
        {
            public override void OnPeer()
            {
                Singleton<GameTime>.Instance.ReplicateTick();
            }
        }

        private class ReplicateTick_ : MultiplayerMessage
        {
            [Replicate]
            public float Tick;
		
            public override void OnPeer()
            {
                if (Singleton<GameTime>.Instance != null)
                {
                    // Going through the setter means a received tick at or past the day's length,
                    // or below zero, is wrapped, and it can raise day events on the receiver.
                    Singleton<GameTime>.Instance.Tick = Tick;
                }
            }
        }
        
        private class ReplicateAddToTick : MultiplayerMessage
        {
            [Replicate]
            public float Delta;
		
            public override void OnPeer()
            {
                Singleton<GameTime>.Instance.Tick += Delta;
            }
        }
    }
}
