// Jobs of the day-night cycle and the weather: game time and the calendar run, the sun and moon follow the hour, a weather event builds up, holds and dissipates with its effects.
using System.Collections.Generic;
using System.Reflection;
using Prinelix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Every test here advances the sky with EngineLoop.Step frames and reaches private members
    /// through reflection by name, so renaming a private field or method of GameTime, Atmosphere,
    /// WeatherEvent, AtmosphereStorm, FogWeatherEventEffect or AtmosphereClouds breaks these tests
    /// when they run, not when they compile.
    /// </summary>
    public class TimeAndWeatherTests : GameTest
    {
        /// <summary>
        /// Only private instance members are looked up with these flags; if a name is not found,
        /// GetField or GetMethod returns null and the next call on it throws
        /// NullReferenceException.
        /// </summary>
        static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>Scene 3's sky as the scene file holds it: the clock, the calendar and the atmosphere.</summary>
        static GameObject BuildSky()
        {
            Prinelix.Game.Mode = GameMode.Singleplayer;
            var sky = Host.SceneWiring.Create("Sky", null, typeof(GameTime), typeof(GameCalendar), typeof(Atmosphere));
            // The moon has its own light (the wiring names children by field, so both illuminaries got the same one).
            var moon = sky.GetComponent<Atmosphere>().MoonIlluminary;
            var moonObject = new GameObject("Moon");
            // Passing false to SetParent keeps the local position, so the new Moon object sits at
            // the sky's origin.
            moonObject.transform.SetParent(sky.transform, false);
            moon.Light = moonObject.AddComponent<Light>();
            // The illuminary keeps its object in a private field; pointing it at the new Moon
            // object gives the moon an object and a light apart from the sun's.
            typeof(Atmosphere.Illuminary).GetField("_gameObject", Private).SetValue(moon, moonObject);
            return sky;
        }

        [Fact]
        public void TheDayTurnsAtMidnightAndTheSunGivesWayToTheMoon()
        {
            var log = new List<string>();
            // The collected exceptions are only used as the failure message of the first DayTime
            // check.
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception) log.Add(m + "\n" + st); };
            BuildSky();
            var time = GameTime.Instance;
            int day = GameCalendar.Instance.DaysElapsed;
            time.MilitaryTime_NoEvents = 12f;
            // Two frames let the atmosphere react to the noon hour before DayTime and the sun's
            // light are read.
            EngineLoop.Step(2);
            Assert.True(Atmosphere.Instance.DayTime, string.Join("\n", log));
            Assert.True(Atmosphere.Instance.SunIlluminary.Light.enabled);

            time.MilitaryTime_NoEvents = 23.99f;
            // 23.99 is 0.01 of an hour, which is 36 seconds of game time before midnight; 120
            // frames must carry the clock past midnight so that DaysElapsed grows by one and Hours
            // reads 0.
            EngineLoop.Step(120);
            Assert.Equal(day + 1, GameCalendar.Instance.DaysElapsed);
            Assert.Equal(0, time.Hours);
            Assert.False(Atmosphere.Instance.DayTime);
            Assert.True(Atmosphere.Instance.MoonIlluminary.Light.enabled);
            Assert.False(Atmosphere.Instance.SunIlluminary.Light.enabled);
        }

        [Fact]
        public void ANewDayBringsAWeatherEventThatBuildsHoldsAndDissipates()
        {
            var sky = BuildSky();
            var storm = Host.SceneWiring.Create("Storm", sky.transform, typeof(AtmosphereStorm)).GetComponent<AtmosphereStorm>();
            var weather = Host.SceneWiring.Create("Rain", storm.transform, typeof(WeatherEvent)).GetComponent<WeatherEvent>();
            var fog = weather.gameObject.AddComponent<FogWeatherEventEffect>();
            // Chance 100, build, duration and dissipation of 1 each, and full humidity: the event
            // always fires and runs its whole course within the few hundred frames stepped below.
            foreach (var (field, value) in new (string, object)[] { ("_percentage", 100), ("_buildTime", 1f), ("_duration", 1f), ("_dissipateTime", 1f), ("_humidity", 100f) })
                typeof(WeatherEvent).GetField(field, Private).SetValue(weather, value);
            typeof(FogWeatherEventEffect).GetField("_affectFogPercent", Private).SetValue(fog, 1f);
            ((List<WeatherEventEffectBase>)typeof(WeatherEvent).GetField("_effects", Private).GetValue(weather)).Add(fog);
            // With no current event, the storm chooses one on the next new day, and WeatherEvents
            // holds only this one.
            typeof(AtmosphereStorm).GetField("_currentWeatherEvent", Private).SetValue(storm, null);
            storm.WeatherEvents.Add(weather);
            weather.gameObject.SetActive(false);
            EngineLoop.Step();

            bool started = false, stopped = false;
            storm.WeatherStarted += w => started = true;
            storm.WeatherStopped += () => stopped = true;
            GameTime.Instance.MilitaryTime_NoEvents = 23.99f;
            // Crossing midnight starts a new day, which is when the storm makes the rain its
            // current event.
            EngineLoop.Step(120);
            Assert.Same(weather, storm.CurrentWeatherEvent);

            GameTime.Instance.MilitaryTime_NoEvents = weather.StartTime;
            // The 600-frame cap ends the loop if the event never starts; the assertion just after
            // then fails instead of the test hanging.
            for (int frame = 0; frame < 600 && !started; frame++)
                EngineLoop.Step();
            Assert.True(started);
            Assert.True(weather.HasStarted);
            Assert.Equal(1, storm.Rain);
            EngineLoop.Step(30);
            // After 30 more frames the build-up is over, so the fade has reached full strength.
            Assert.Equal(1f, weather.NormalizedFadeValue);

            // 360 further frames cover the duration and the dissipation; the storm then raises
            // WeatherStopped and clears its current event.
            EngineLoop.Step(60 * 6);
            Assert.True(stopped);
            Assert.False(weather.HasStarted);
            Assert.Null(storm.CurrentWeatherEvent);
        }

        [Theory]
        [InlineData(5f, 10f, 10f)]    // before the first key: the first on both sides
        [InlineData(25f, 10f, 40f)]   // between two keys
        [InlineData(40f, 10f, 40f)]   // on a key
        [InlineData(60f, 40f, 80f)]
        [InlineData(300f, 80f, 80f)]  // past the last (the sun below the horizon): the last
        public void TheCloudLightAtASunAngleIsTakenFromTheKeyFramesAroundIt(float angle, float below, float above)
        {
            var clouds = new GameObject("Clouds").AddComponent<AtmosphereClouds>();
            // The keys are given out of order; SortKeyFrames puts them in the order 10, 40, 80,
            // which is what the rows above expect.
            clouds.keyFrames = new[] { new TimeOfDayKeyFrame { angle = 40f }, new TimeOfDayKeyFrame { angle = 80f }, new TimeOfDayKeyFrame { angle = 10f } };
            clouds.SortKeyFrames();
            MethodInfo keyFrameFor = typeof(AtmosphereClouds).GetMethod("KeyFrameForAngle", Private);
            // With false the key at or below the angle is returned, with true the key at or above
            // it, and past either end the nearest end key; for example, 25 falls between 10 and
            // 40, and 300 gives 80 both ways.
            Assert.Equal(below, ((TimeOfDayKeyFrame)keyFrameFor.Invoke(clouds, new object[] { angle, false })).angle);
            Assert.Equal(above, ((TimeOfDayKeyFrame)keyFrameFor.Invoke(clouds, new object[] { angle, true })).angle);
        }
    }
}
