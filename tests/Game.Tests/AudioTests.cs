// Jobs of the audio: AudioManager plays a clip through a pooled audio actor on a mixer channel and stops it by its handle;
// a 3D sound is heard by its roll-off over the distance to the players; the soundtrack manager fades from one track to the next when a track event asks for it, by the tracks' priorities.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prinelix;
using Prinelix.Events;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own audio objects through the helpers below and moves time by
    /// EngineLoop steps; step counts are written as multiples of Second (60 steps).
    /// </summary>
    public class AudioTests : GameTest
    {
        /// <summary>The audio manager of the boot scene, its mixer groups filled as the scene holds them.</summary>
        static AudioManager Manager()
        {
            // One step is run before the manager is returned, so the new components have been
            // through a frame before any clip is played.
            var manager = Host.SceneWiring.Create("Managers", null, typeof(EventManager), typeof(AudioManager)).GetComponent<AudioManager>();
            EngineLoop.Step();
            return manager;
        }

        /// <summary>
        /// Reads a private mixer-group field by its name; if that name is not a field, GetField
        /// returns null and GetValue throws a NullReferenceException.
        /// </summary>
        static AudioMixerGroup Group(AudioManager manager, string field) =>
            (AudioMixerGroup)typeof(AudioManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);

        [Fact]
        public void AClipPlaysThroughAnActorOnItsChannelAndStopsByItsHandle()
        {
            AudioManager manager = Manager();
            // 44100 samples on one channel at 44100 Hz, not streamed, gives a one-second clip.
            var clip = AudioClip.Create("shot", 44100, 1, 44100, false);

            // The persistent mode is what the loop check below expects: the source is set to loop.
            AudioActorHandle handle = manager.Play2D(clip, AudioMixerChannel.FX, AudioPlayMode.Persistent);

            // Single needs exactly one active actor with this handle, and throws on none or on
            // more than one.
            AudioActor actor = AudioActorFactory<AudioActor>.GetActiveActors().Single(a => a.Handle == handle);
            Assert.Same(clip, actor.Source.Clip);
            Assert.True(actor.Source.IsPlaying);
            Assert.True(actor.Source.Loop);
            Assert.Same(Group(manager, "_fxMixerGroup"), actor.Source.OutputAudioMixerGroup);

            manager.Stop(handle);
            // The check comes after a step, so the actor only has to leave the active set within
            // the next frame, not at once.
            EngineLoop.Step();
            Assert.DoesNotContain(AudioActorFactory<AudioActor>.GetActiveActors(), a => a.Handle == handle);
            Assert.False(actor.Source.IsPlaying);
        }

        /// <summary>
        /// The Master row expects no mixer group at all, so the source's output group is null.
        /// </summary>
        [Theory]
        [InlineData(AudioMixerChannel.Music, "_musicMixerGroup")]
        [InlineData(AudioMixerChannel.Environment, "_environmentMixerGroup")]
        [InlineData(AudioMixerChannel.Voice, "_voiceMixerGroup")]
        [InlineData(AudioMixerChannel.UI, "_uiMixerGroup")]
        [InlineData(AudioMixerChannel.Master, null)]
        public void EachChannelGoesToItsMixerGroup(AudioMixerChannel channel, string group)
        {
            AudioManager manager = Manager();
            // No play mode is passed here, so the call takes its default mode.
            AudioActorHandle handle = manager.Play2D(AudioClip.Create("c", 1, 1, 44100, false), channel);
            AudioActor actor = AudioActorFactory<AudioActor>.GetActiveActors().Single(a => a.Handle == handle);
            Assert.Same(group == null ? null : Group(manager, group), actor.Source.OutputAudioMixerGroup);
        }

        [Fact]
        public void NoClipPlaysNothing()
        {
            // A null clip still returns a handle, and that handle is not valid.
            Assert.False(Manager().Play2D(null, AudioMixerChannel.FX).IsValid());
        }
    
        const int Second = 60;

        /// <summary>The soundtrack manager of the boot scene with one track of each type these tests ask for, in the main menu.</summary>
        static (SoundtrackManager manager, AudioSource audio) Soundtrack()
        {
            // The global state and mode are set before the build, and the fade test expects the
            // main menu track to be playing 4 seconds later without any track event.
            Prinelix.Game.State = GameState.MainMenu;
            Prinelix.Game.Mode = GameMode.Singleplayer;
            SoundtrackManager manager = null;
            // The build wraps the creation so the _tracks list is in place before the components
            // wake; the step then runs their first frame.
            EngineLoop.Build(() =>
            {
                var go = Host.SceneWiring.Create("Managers", null, typeof(EventManager), typeof(AudioSource));
                manager = Host.SceneWiring.Add<SoundtrackManager>(go);
                // Each track gets a one-second clip named after its TrackType, so the tests can
                // tell which track is on from the clip name alone.
                var tracks = new[] { TrackType.MainMenu, TrackType.Ambience_Shark, TrackType.Player_Death, TrackType.Ambience_First_Arrival }
                    .Select(t => new Track { Type = t, Clip = AudioClip.Create(t.ToString(), 44100, 1, 44100, false) }).ToList();
                typeof(SoundtrackManager).GetField("_tracks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, tracks);
            });
            EngineLoop.Step();
            // The returned source is the AudioSource on the manager's own object, which the
            // assertions show the manager plays through.
            return (manager, manager.GetComponent<AudioSource>());
        }

        [Fact]
        public void ATrackEventFadesTheSoundtrackOverToTheNewTrack()
        {
            var (_, audio) = Soundtrack();
            EngineLoop.Step(4 * Second);
            Assert.Equal("MainMenu", audio.clip.name);
            Assert.Equal(1f, audio.volume);
            Assert.True(audio.isPlaying);

            EventManager.RaiseEvent(new TrackEvent(TrackType.Ambience_Shark, TrackEventType.Play));
            // 60 steps after the play event the old clip is still on, at a volume between 0.5 and
            // 0.8.
            EngineLoop.Step(Second);
            Assert.Equal("MainMenu", audio.clip.name);
            Assert.InRange(audio.volume, 0.5f, 0.8f);
            // 190 steps later the new clip is set; after 190 more, its volume is back at 1.
            EngineLoop.Step(2 * Second + 10);
            Assert.Equal("Ambience_Shark", audio.clip.name);
            EngineLoop.Step(3 * Second + 10);
            Assert.Equal(1f, audio.volume);

            // A stop for a track that is not playing changes nothing; a stop for the current one fades it out.
            EventManager.RaiseEvent(new TrackEvent(TrackType.MainMenu, TrackEventType.Stop));
            EngineLoop.Step(4 * Second);
            Assert.Equal("Ambience_Shark", audio.clip.name);
            // Once the current track is stopped and has faded out, the clip is cleared and the
            // source stops.
            EventManager.RaiseEvent(new TrackEvent(TrackType.Ambience_Shark, TrackEventType.Stop));
            EngineLoop.Step(4 * Second);
            Assert.Null(audio.clip);
            Assert.False(audio.isPlaying);
        }

        /// <summary>
        /// From the rows, Player_Death wins over Ambience_Shark whichever comes first,
        /// Ambience_Shark keeps playing over Ambience_First_Arrival, and MainMenu replaces
        /// Ambience_First_Arrival.
        /// </summary>
        [Theory]
        [InlineData(TrackType.Player_Death, TrackType.Ambience_Shark, "Player_Death")]
        [InlineData(TrackType.Ambience_Shark, TrackType.Player_Death, "Player_Death")]
        [InlineData(TrackType.Ambience_Shark, TrackType.Ambience_First_Arrival, "Ambience_Shark")]
        [InlineData(TrackType.Ambience_First_Arrival, TrackType.MainMenu, "MainMenu")]
        public void ATrackOfLowerPriorityDoesNotInterruptThePlayingOne(TrackType playing, TrackType next, string heard)
        {
            var (_, audio) = Soundtrack();
            // Play_Instantly puts the first track on before the second event arrives.
            EventManager.RaiseEvent(new TrackEvent(playing, TrackEventType.Play_Instantly));
            EngineLoop.Step(Second);
            EventManager.RaiseEvent(new TrackEvent(next, TrackEventType.Play));
            // 8 seconds is longer than the fade-out and fade-in traced in the fade test (about 3.2
            // s each), so the track heard at the end is the settled one.
            EngineLoop.Step(8 * Second);
            Assert.Equal(heard, audio.clip.name);
        }
    
        /// <summary>A roll-off as the audio manager's scene holds it.</summary>
        static AudioRollOff RollOff(AudioRollOffCurveType type, float min, float max)
        {
            // The roll-off is held as an object so that each SetValue writes into one boxed
            // instance even if AudioRollOff is a value type; the cast at the end takes that
            // instance back out.
            object rollOff = new AudioRollOff();
            void Set(string field, object value) => typeof(AudioRollOff).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rollOff, value);
            Set("_type", type);
            Set("_minDistance", min);
            Set("_maxDistance", max);
            return (AudioRollOff)rollOff;
        }

        /// <summary>
        /// The curve runs from 10 to 50 m. For Linear, 30 m gives (50 - 30) / (50 - 10) = 0.5 and
        /// 40 m gives 10 / 40 = 0.25. At 10 m or nearer the level is 1, and from 50 m on it is 0.
        /// </summary>
        [Theory]
        [InlineData(AudioRollOffCurveType.Linear, 5f, 1f)]
        [InlineData(AudioRollOffCurveType.Linear, 10f, 1f)]
        [InlineData(AudioRollOffCurveType.Linear, 30f, 0.5f)]
        [InlineData(AudioRollOffCurveType.Linear, 40f, 0.25f)]
        [InlineData(AudioRollOffCurveType.Linear, 50f, 0f)]
        [InlineData(AudioRollOffCurveType.Linear, 80f, 0f)]
        [InlineData(AudioRollOffCurveType.Logarithmic, 30f, 0.25f)]
        [InlineData(AudioRollOffCurveType.Logarithmic, 80f, 0f)]
        [InlineData(AudioRollOffCurveType.None, 80f, 1f)]
        public void TheRollOffLevelFallsFromTheMinimumToTheMaximumDistance(AudioRollOffCurveType type, float distance, float level)
        {
            // The comparison is to 4 decimal places.
            Assert.Equal(level, RollOff(type, 10f, 50f).Evaluate(distance), 4);
        }

        [Fact]
        public void ASoundInTheWorldIsHeardByItsDistanceToThePlayer()
        {
            Player player = SaveTests.StartNewGame();
            player.transform.position = Vector3.zero;
            AudioManager manager = Manager();
            // The near roll-off is replaced with a linear curve from 10 to 50 m, so the level at a
            // known distance can be worked out.
            typeof(AudioManager).GetField("_nearRollOff", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(manager, RollOff(AudioRollOffCurveType.Linear, 10f, 50f));
            var clip = AudioClip.Create("wave", 44100, 1, 44100, false);

            AudioActorHandle near = manager.Play3D(clip, new Vector3(30f, 0f, 0f), AudioMixerChannel.Environment, AudioRollOffDistance.Near, AudioPlayMode.Persistent);
            // At 70 m this sound is beyond the 50 m maximum. It is not persistent, and a second
            // later its handle is no longer valid.
            AudioActorHandle far = manager.Play3D(clip, new Vector3(0f, 0f, 70f), AudioMixerChannel.Environment, AudioRollOffDistance.Near);
            EngineLoop.Step(Second);

            Assert.False(far.IsValid());
            SpatialAudioActor actor = AudioActorFactory<SpatialAudioActor>.GetActiveActors().Single(a => a.Handle == near);
            Assert.True(actor.Source.IsPlaying);
            // The near sound is 30 m from the player at the origin, and (50 - 30) / 40 gives 0.5.
            Assert.Equal(0.5f, actor.Source.Level, 3);

            // Out of the range of every player a looping sound pauses, and plays on when a player comes near again.
            player.transform.position = new Vector3(-40f, 0f, 0f);
            EngineLoop.Step(Second);
            Assert.True(actor.Source.IsPaused);
            player.transform.position = new Vector3(20f, 0f, 0f);
            EngineLoop.Step(Second);
            Assert.False(actor.Source.IsPaused);
            Assert.True(actor.Source.IsPlaying);
            Assert.Equal(1f, actor.Source.Level, 3);
        }
    }
}
