/*
 * Plays one music or ambience track at a time on a single AudioSource, driven by TrackEvents from
 * EventManager and by a ten-second poll that picks ambience when nothing is playing. Three MEC
 * coroutines (start, transition and fade-out) can set the volume, and each entry point kills all
 * three before starting its own, so only one runs at once. A request loses to a playing track of
 * higher priority, and _currentTrackType records which track the source holds.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Events;
using MEC;
using System.Linq;
using Prinelix.Utilities;

namespace Prinelix
{
    [RequireComponent(typeof(AudioSource))]
    public class SoundtrackManager : Singleton<SoundtrackManager>
    {
        private const float POLL_INTERVAL_SECONDS = 10f;
        /// <summary>
        /// At 1/3 volume per second, a fade between silence and full volume takes about 3 s, and a
        /// full crossfade takes about 6 s.
        /// </summary>
        private const float FADE_IN_RATE = 0.3333333333f;
        private const float FADE_OUT_RATE = 0.3333333333f;
        private const float AMBIENCE_DELAY_MINUTES = 2f;
        /// <summary>
        /// 120 s of idle time must build up, in 10 s poll steps, before the poll starts an ambience
        /// track.
        /// </summary>
        private const float AMBIENCE_DELAY_SECONDS = AMBIENCE_DELAY_MINUTES * 60f;

        [SerializeField] private List<Track> _tracks = new List<Track>();

        private TrackType _currentTrackType = TrackType.None;
        private float _ambienceTimer = 0f;

        private AudioSource _audio;

        private CoroutineHandle _startCoroutine;
        private CoroutineHandle _transitionCoroutine;
        private CoroutineHandle _fadeOutCoroutine;

        private bool _isRaining = false;
        
        private bool _passiveWildlife = false;

        private void Awake()
        {
            _audio = GetComponent<AudioSource>();
            _audio.volume = 0f;
        }

        private void Start()
        {
            EventManager.AddListener<TrackEvent>(EventManager_TrackEvent);

            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted += AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped += AtmosphereStorm_WeatherStopped;

                if (AtmosphereStorm.Instance.CurrentWeatherEvent != null)
                {
                    AtmosphereStorm_WeatherStarted(AtmosphereStorm.Instance.CurrentWeatherEvent);
                }
            }

            // Powerup and Cinematic start no music and no poll, and MainMenu plays its track but
            // never polls. Intro, Playing and any other state start the poll after 1 s.
            if (Game.State != GameState.Powerup)
            {
                if (Game.State == GameState.MainMenu)
                {
                    PlayTrack(TrackType.MainMenu);
                }
                else if (Game.State != GameState.Cinematic)
                {
                    if (Game.State == GameState.Intro)
                    {
                        PlayTrack(TrackType.Ambience_First_Arrival);
                    }
                    else if (Game.State == GameState.Playing)
                    {
                        // Pre-filling the timer makes the first poll exceed the delay (120 + 10 =
                        // 130 > 120), so ambience starts at once if nothing plays. Other states
                        // need 13 polls, about 121 s.
                        _ambienceTimer = AMBIENCE_DELAY_SECONDS;
                    }

                    InvokeRepeating("PollSoundtrack_InvokeRepeating", 1f, POLL_INTERVAL_SECONDS);
                }
            }
            
            // Used to mute shark soundtrack in "Passive Wildlife" mode
            SetDifficultyParams();
        }


        /// <summary>
        /// Passive wildlife or creative difficulty sets the flag. It is only ever set, never
        /// cleared, and is read once from Start.
        /// </summary>
        private void SetDifficultyParams()
        {
            bool passive = PlayerUtilities.GetServerWildlifeMode() == EGameWildlifeMode.Passive;

            if (PlayerUtilities.GetServerGameDifficulty() == EGameDifficultyMode.Creative)
            {
                passive = true;
            }
            
            if(passive)
                _passiveWildlife = true;
        }


        protected override void OnDestroy()
        {
            Timing.KillCoroutines(_startCoroutine);
            Timing.KillCoroutines(_transitionCoroutine);
            Timing.KillCoroutines(_fadeOutCoroutine);

            if (AtmosphereStorm.Instance != null)
            {
                AtmosphereStorm.Instance.WeatherStarted -= AtmosphereStorm_WeatherStarted;
                AtmosphereStorm.Instance.WeatherStopped -= AtmosphereStorm_WeatherStopped;
            }

            EventManager.RemoveListener<TrackEvent>(EventManager_TrackEvent);

            base.OnDestroy();
        }


        private void EventManager_TrackEvent(TrackEvent ev)
        {
            // If passive wildlife mode do not play the shark sound
            if (_passiveWildlife && ev.TrackType == TrackType.Ambience_Shark)
                return;

            if (ev.EventType == TrackEventType.Play)
            {
                PlayTrack(ev.TrackType);
            }
            else if (ev.EventType == TrackEventType.Play_Instantly)
            {
                PlayTrackInstantly(ev.TrackType);
            }
            else
            {
                // Any event type other than Play and Play_Instantly is handled as a stop.
                StopTrack(ev.TrackType);
            }
        }


        private void PollSoundtrack_InvokeRepeating()
        {
            if (LevelLoader.IsServerJoinInProgress)
                return;

            // Counts idle time when no track is set or a non-looping track has ended. The timer is
            // not reset when ambience starts, only by a later poll that finds a non-shark track
            // playing, so a playing shark track leaves it untouched.
            if ((_currentTrackType == TrackType.None || !_audio.isPlaying))
            {
                _ambienceTimer += POLL_INTERVAL_SECONDS;
                if (_ambienceTimer > AMBIENCE_DELAY_SECONDS)
                {
                    // Checked in order: a dying player wins, rain suppresses ambience for this
                    // poll, then vehicle use, then day or night; each pair of variants is a 50/50
                    // choice.
                    if (PlayerRegistry.AllPlayers.Any_NonAlloc(IsPlayerDying))
                    {
                        PlayTrack(TrackType.Ambience_Life_Threatening);
                    }
                    else if (_isRaining)
                    {
                        return;
                    }
                    else if (PlayerRegistry.AllPlayers.Any_NonAlloc(IsPlayerOperating))
                    {
                        if (Random.value < 0.5f)
                        {
                            PlayTrack(TrackType.Ambience_Sailing_1);
                        }
                        else
                        {
                            PlayTrack(TrackType.Ambience_Sailing_2);
                        }
                    }
                    else if (Atmosphere.Instance.DayTime)
                    {
                        if (Random.value < 0.5f)
                        {
                            PlayTrack(TrackType.Ambience_Sunny_1);
                        }
                        else
                        {
                            PlayTrack(TrackType.Ambience_Sunny_2);
                        }
                    }
                    else if (!Atmosphere.Instance.DayTime)
                    {
                        PlayTrack(TrackType.Ambience_Night);
                    }
                }
            }
            else if (_currentTrackType != TrackType.Ambience_Shark)
            {
                _ambienceTimer = 0f;
                return;
            }
        }


        /// <summary>
        /// With no current track, the new one fades in from silence; otherwise the old one fades
        /// out first.
        /// </summary>
        public void PlayTrack(TrackType trackType)
        {
            if (_currentTrackType == TrackType.None)
            {
                StartTrack(trackType, FADE_IN_RATE);
            }
            else
            {
                TransitionTrack(trackType);
            }
        }


        public void PlayTrackInstantly(TrackType trackType)
        {
            // A rate of 100 per second reaches full volume in about 0.01 s, and any playing track
            // is cut rather than faded.
            StartTrack(trackType, 100f);
        }


        public void PauseTracks()
        {
            // Only the source pauses; a running fade coroutine keeps changing the volume
            // meanwhile.
            if (_audio.isPlaying)
            {
                _audio.Pause();
            }
        }


        public void ResumeTracks()
        {
            _audio.UnPause();
        }


        private void StopTrack(TrackType trackType)
        {
            // A stop for a track other than the current one is ignored.
            if (_currentTrackType != trackType)
                return;

            Timing.KillCoroutines(_fadeOutCoroutine);
            Timing.KillCoroutines(_transitionCoroutine);
            Timing.KillCoroutines(_startCoroutine);
            _fadeOutCoroutine = Timing.RunCoroutine(FadeOutTrack_Sequence());
        }


        private void StartTrack(TrackType trackType, float fadeInRate = FADE_IN_RATE)
        {
            // Same-track requests are dropped, and a playing track of higher priority blocks the
            // new one. Equal priority can replace it, and a finished non-looping track no longer
            // blocks because isPlaying is false.
            if (_currentTrackType == trackType ||
            (_audio.isPlaying && GetTrackPriority(_currentTrackType) > GetTrackPriority(trackType)))
                return;

            Track track = GetTrack(trackType);
            if (track == null)
                return;

            Timing.KillCoroutines(_startCoroutine);
            Timing.KillCoroutines(_fadeOutCoroutine);
            Timing.KillCoroutines(_transitionCoroutine);
            _startCoroutine = Timing.RunCoroutine(StartTrack_Sequence(track, fadeInRate));
        }


        private IEnumerator<float> StartTrack_Sequence(Track track, float fadeInRate)
        {
            _audio.volume = 0f;
            _audio.clip = track.Clip;
            _audio.loop = track.Loop;
            _audio.Play();

            // The type is set as soon as playback starts, so a repeated request for this track is
            // dropped during the fade.
            _currentTrackType = track.Type;

            while (_audio.volume < 1f)
            {
                _audio.volume += fadeInRate * Time.deltaTime;
                yield return 0f;
            }

            // Clamps the last step's overshoot; for example, 0.98 + 0.05 would leave 1.03.
            _audio.volume = 1f;
        }


        private void TransitionTrack(TrackType trackType)
        {
            // No need of transition
            if (_currentTrackType == trackType ||
            // Can't interrupt higher priority track
            (_audio.isPlaying && GetTrackPriority(_currentTrackType) > GetTrackPriority(trackType)))
                return;

            Track track = GetTrack(trackType);
            if (track == null)
                return;

            Timing.KillCoroutines(_startCoroutine);
            Timing.KillCoroutines(_fadeOutCoroutine);
            Timing.KillCoroutines(_transitionCoroutine);
            _transitionCoroutine = Timing.RunCoroutine(TransitionTrack_Sequence(track));
        }


        /// <summary>
        /// Lowers the current clip at 1/3 per second. At zero it swaps in the new clip and type,
        /// and the same loop then raises the volume until it is full. Starting from a lower volume
        /// shortens the fade-out.
        /// </summary>
        private IEnumerator<float> TransitionTrack_Sequence(Track track)
        {
            while (true)
            {
                // Fade out
                if (_currentTrackType != track.Type)
                {
                    _audio.volume -= FADE_OUT_RATE * Time.deltaTime;

                    if (_audio.volume <= 0f)
                    {
                        _audio.volume = 0f;
                        _audio.clip = track.Clip;
                        _audio.loop = track.Loop;
                        _audio.Play();
                        _currentTrackType = track.Type;
                    }
                }
                // Fade in
                else
                {
                    _audio.volume += FADE_IN_RATE * Time.deltaTime;

                    if (_audio.volume >= 1f)
                    {
                        _audio.volume = 1f;
                        break;
                    }
                }

                yield return 0f;
            }
        }


        /// <summary>
        /// Fades to silence, then clears the clip and resets the type to None, so the next
        /// PlayTrack fades in fresh instead of crossfading.
        /// </summary>
        private IEnumerator<float> FadeOutTrack_Sequence()
        {
            while (true)
            {
                _audio.volume -= FADE_OUT_RATE * Time.deltaTime;

                if (_audio.volume <= 0f)
                {
                    _audio.Stop();
                    _audio.volume = 0f;
                    _audio.clip = null;
                    _audio.loop = false;
                    _currentTrackType = TrackType.None;
                    break;
                }

                yield return 0f;
            }
        }


        private Track GetTrack(TrackType trackType)
        {
            // Returns the first entry whose Type matches, or null, in which case the request is
            // ignored.
            return _tracks.FirstOrDefault(t => t.Type == trackType);
        }


        /// <summary>
        /// While the source plays, a higher number can't be interrupted by a lower one. For
        /// example, with Boss_Shark (2) playing, Ambience_Sunny_1 (0) is refused, while
        /// Player_Death (100) overrides everything.
        /// </summary>
        private int GetTrackPriority(TrackType trackType)
        {
            switch (trackType)
            {
                case TrackType.Player_Death: return 100;
                case TrackType.Ambience_Cockpit:
                case TrackType.Cockpit_Crash:
                case TrackType.Cockpit_TakeOff: return 10;
                case TrackType.Boss_Victory:
                case TrackType.Boss_Failed:
                case TrackType.Boss_Shark:
                case TrackType.Boss_Eel:
                case TrackType.Boss_Squid:
                case TrackType.Boss_Shark_Intro:
                case TrackType.Boss_Eel_Intro:
                case TrackType.Boss_Squid_Intro: return 2;
                case TrackType.Ambience_Shark: return 1;
                default: return 0;
            }
        }


        private void AtmosphereStorm_WeatherStarted(WeatherEvent weather)
        {
            // Only weather at about 100 humidity counts as rain. Drier weather leaves the flag as
            // it is, and only WeatherStopped clears it.
            if (Mathf.Approximately(weather.Humidity, 100f))
            {
                _isRaining = true;
            }
        }


        private void AtmosphereStorm_WeatherStopped()
        {
            _isRaining = false;
        }


        private bool IsPlayerDying(IPlayer player)
        {
            // Uninitialized players are skipped by this check and by IsPlayerOperating.
            return player.IsInitialized && player.Statistics.HealthPercent < 0.15f;
        }


        private bool IsPlayerOperating(IPlayer player)
        {
            return player.IsInitialized && player.Movement.Vehicle != null;
        }
    }
}
