/*
 * Rolls the day's weather and runs the chosen weather event through the day. On each day tick, a
 * non-client draws three random ratios, posts them to peers in multiplayer, and runs CheckWeather
 * with them; peers run the same check with the received numbers. A hit picks a weighted event and
 * a start hour, and a two-second poll starts the event once game time reaches that hour. Hour
 * changes reset or clear the event, or resume one whose start hour has already passed. Start and
 * OnDestroy pair the subscriptions to game time and to each event's Started/Stopped, which are
 * re-raised as WeatherStarted/WeatherStopped. Save and Load persist the rain count and the current
 * event's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prinelix.Serialization;
using Renmelia;
using Prinelix.Serialization.Json;
using Prinelix;
using Prinelix.Utilities;

public class AtmosphereStorm : Singleton<AtmosphereStorm>, IPersistentSaveable
{
  /// <summary>
  /// Chance out of 100 that a day with no current event gets a new one; CheckWeather compares it
  /// against rainRatio * 100.
  /// </summary>
  [Range(0, 100)]
  [SerializeField]
  private int _percentage = 70;

  private Atmosphere.Illuminary _sunIlluminary;
  private Atmosphere.Illuminary _moonIlluminary;
  [SerializeField]
  private WeatherEvent _currentWeatherEvent;
  [SerializeField]
  private List<WeatherEvent> _weatherEvents;

  /// <summary>
  /// Last calendar day marked as rainy, either by a new event or because one was already current;
  /// CheckWeather skips a day equal to this.
  /// </summary>
  private int _lastRainyDay;
  /// <summary>
  /// Lets CheckWeather evaluate each calendar day at most once, even if the check arrives twice for
  /// the same day.
  /// </summary>
  private int _lastDayChecked;
  /// <summary>
  /// Count of started events whose Humidity is about 100; saved and loaded with the game.
  /// </summary>
  private int _rain ;

  public int Percentage
  {
    get { return _percentage; }
  }

  public WeatherEvent CurrentWeatherEvent
  {
    get { return _currentWeatherEvent; }
  }

  public IList<WeatherEvent> WeatherEvents
  {
    get { return _weatherEvents; }
  }

  public int Rain
  {
    get { return _rain; }
  }

  public event WeatherEventHandler WeatherStarted;
  protected virtual void OnWeatherStarted(WeatherEvent weather)
  {
    WeatherStarted?.Invoke(weather);
  }
  public event EmptyEventHandler WeatherStopped;
  protected virtual void OnWeatherStopped()
  {
    WeatherStopped?.Invoke();
  }

  private void Start()
  {
    // Reset _SheetLightning if exited in the middle of a lightning strike.
    Shader.SetGlobalFloat("_SheetLightning", 0);

    GameTime.Instance.DayTick += GameTime_DayTick;
    GameTime.Instance.HourChanged += GameTime_HourChanged;

    for (int i = 0; i < _weatherEvents.Count; i++)
    {
      _weatherEvents[i].Started += WeatherEvent_Started;
      _weatherEvents[i].Stopped += WeatherEvent_Stopped;
    }
  }

  protected override void OnDestroy()
  {
    // Unity's bool conversion of the singleton skips unsubscribing when GameTime has already been
    // destroyed during teardown.
    if (GameTime.Instance)
    {
      GameTime.Instance.DayTick -= GameTime_DayTick;
      GameTime.Instance.HourChanged -= GameTime_HourChanged;
    }

    for (int i = 0; i < _weatherEvents.Count; i++)
    {
      _weatherEvents[i].Started -= WeatherEvent_Started;
      _weatherEvents[i].Stopped -= WeatherEvent_Stopped;
    }

    WeatherStarted = null;
    WeatherStopped = null;

    base.OnDestroy();
  }

  private void GameTime_DayTick()
  {
    // Clients never roll; they only act on the sender's ratios through ReplicateCheckWeather.
    if (Game.Mode.IsClient())
      return;

    // rainRatio is uniform over 0 to 1, so rainRatio*100 falls within the percentage at the
    // configured chance.
    ReplicatedCheckWeather(GameCalendar.Instance.Day, UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
  }

  private void GameTime_HourChanged(float hours)
  {
    if (_currentWeatherEvent != null)
    {
      // A started event is reset once more minutes than TotalEventMinutes have passed since
      // StartedTime.
      if (_currentWeatherEvent.HasStarted)
      {
        if (GameTime.GetMinutesSince(_currentWeatherEvent.StartedTime) > _currentWeatherEvent.TotalEventMinutes)
        {
          _currentWeatherEvent.ResetEvent();
        }
      }
      else
      {
        // A pending event is dropped once its window has passed, or resumed inside it. Example:
        // with StartTime 10 and TotalEventHours 3, time 11.5 resumes it with StartedTime set 1.5
        // hours back and cancels the start poll, while time 13.5 clears it.
        if (GameTime.Instance.MilitaryTime > _currentWeatherEvent.StartTime + _currentWeatherEvent.TotalEventHours)
        {
          ClearWeatherEvent();
        }
        else if (GameTime.Instance.MilitaryTime > _currentWeatherEvent.StartTime)
        {
          float lateness = GameTime.Instance.MilitaryTime - _currentWeatherEvent.StartTime;
          _currentWeatherEvent.StartedTime = GameTime.Now.RemoveHours(lateness);
          _currentWeatherEvent.ResumeEvent();
          CancelInvoke("PollTimeForWeatherEvent");
        }
      }
    }
  }

  private void CheckWeather(int calendarDay, float rainRatio, float eventRatio, float startTimeRatio)
  {
    // Runs once per calendar day; a current event only marks the day rainy, otherwise the roll
    // decides. Example: with _percentage 70, rainRatio 0.65 gives 65 <= 70 and creates an event,
    // while 0.75 gives 75 and does not.
    if (_lastDayChecked != calendarDay)
    {
      if (_lastRainyDay != calendarDay)
      {
        if (_currentWeatherEvent != null)
        {
          _lastRainyDay = calendarDay;
        }
        else
        {
          if (rainRatio * 100 <= _percentage)
          {
            _lastRainyDay = calendarDay;

            CreateWeatherEvent(eventRatio, startTimeRatio);
          }
        }
      }

      _lastDayChecked = calendarDay;
    }
  }

  private void CreateWeatherEvent(float eventRatio, float startTimeRatio)
  {
    // Builds a weighted pool by adding each event Percentage / 10 times, so an event with
    // Percentage 30 fills three slots and is picked three times as often as one with Percentage
    // 10.
    List<WeatherEvent> distributionList = new List<WeatherEvent>();
    for (int i = 0; i < _weatherEvents.Count; i++)
    {
      WeatherEvent weatherEvent = _weatherEvents[i];
      for (int j = 0; j < weatherEvent.Percentage / 10; j++)
      {
        distributionList.Add(weatherEvent);
      }
    }

    // Random.value can return exactly 1, so the index is clamped to the last slot; with 10 slots,
    // eventRatio 0.35 picks slot 3 and 1.0 picks slot 9.
    int eventIndex = Mathf.Min(distributionList.Count - 1, (int)(eventRatio * distributionList.Count));
    WeatherEvent weather = distributionList[eventIndex];
    // The start hour falls between 7 and 16; startTimeRatio 0.5 gives 11.5.
    weather.StartTime = 7 + (9 * startTimeRatio);
    NewWeatherEvent(weather);
  }

  private void PollTimeForWeatherEvent()
  {
    if (GameTime.Instance.MilitaryTime >= _currentWeatherEvent.StartTime)
    {
      CancelInvoke("PollTimeForWeatherEvent");
      StartWeatherEvent();
    }
  }

  public void StartWeatherEvent()
  {
    if (_currentWeatherEvent != null)
    {
      _currentWeatherEvent.StartEvent();

      // Approximately tolerates float error, so only an event with Humidity at 100 adds to the
      // rain count.
      if (Mathf.Approximately(_currentWeatherEvent.Humidity, 100))
      {
        _rain++;
      }
    }
  }

  private void WeatherEvent_Started(WeatherEvent weather)
  {
    OnWeatherStarted(weather);
  }

  private void WeatherEvent_Stopped()
  {
    OnWeatherStopped();
  }

  public void NewWeatherEvent(WeatherEvent weather)
  {
    SetWeatherEvent(weather);
    // Polls immediately and then every two seconds, until PollTimeForWeatherEvent,
    // ClearWeatherEvent or an hour change cancels it.
    InvokeRepeating("PollTimeForWeatherEvent", 0, 2);
  }

  public void SetWeatherEvent(WeatherEvent weather)
  {
    _currentWeatherEvent = weather;
  }

  public void ClearWeatherEvent()
  {
    _currentWeatherEvent = null;
    // Cancelling the poll keeps PollTimeForWeatherEvent from reading StartTime on the now-null
    // current event.
    CancelInvoke("PollTimeForWeatherEvent");
  }

  private void ReplicatedCheckWeather(int calendarDay, float rainRatio, float eventRatio, float startTimeRatio)
  {
    // Posts before checking locally, so peers receive the same ratios plus the sender's GameTime
    // tick; the local check runs either way, so single player behaves the same without a message.
    if (Game.Mode.IsMultiplayer())
      new ReplicateCheckWeather() { CalendarDay = calendarDay,
        RainRatio = rainRatio,
        EventRatio = eventRatio,
        StartTimeRatio = startTimeRatio,
        GameTimeTick = GameTime.Instance.Tick,
      }.Post();

    CheckWeather(calendarDay, rainRatio, eventRatio, startTimeRatio);
  }

  private class ReplicateCheckWeather : MultiplayerMessage
  {
    [Replicate] public int CalendarDay;
    [Replicate] public float RainRatio;
    [Replicate] public float EventRatio;
    [Replicate] public float StartTimeRatio;
    [Replicate] public float GameTimeTick;

    public override void OnPeer()
    {
      // Applies the sender's tick through ForceUpdateTick, then runs the same check with the same
      // ratios, so the peer rolls with the sender's numbers.
      GameTime.Instance.ForceUpdateTick(GameTimeTick);
      AtmosphereStorm.Instance.CheckWeather(CalendarDay, RainRatio, EventRatio, StartTimeRatio);
    }
  }

  public JObject Save()
  {
    JObject data = new JObject();
    // Written as a float field and read back as an int by Load.
    data.AddField("Rain", (float)_rain);
    if (CurrentWeatherEvent != null)
    {
      JObject eventData = CurrentWeatherEvent.Save();
      // The event state is keyed by its game object name; Load searches the listed events by name
      // and loads only the first one found.
      data.AddField(CurrentWeatherEvent.gameObject.name, eventData);
    }
    return data;
  }

  public void Load(JObject data)
  {
    _rain = data.GetField("Rain").GetValue<int>();
    for (int i = 0; i < _weatherEvents.Count; i++)
    {
      WeatherEvent weatherEvent = _weatherEvents[i];
      var eventData = data.GetField(weatherEvent.name);
      if (eventData != null)
      {
        weatherEvent.Load(eventData);
        break;
      }
    }
  }
}
