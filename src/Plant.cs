/*
 * A pooled crop object that drives two helpers. PlantModel switches the visible growth-stage
 * objects based on elapsed game hours, and PlantFruit spawns one fruit once enough hours have
 * passed since the last harvest. Initialize must run before Reset, Poll, Kill, Save or Load, since
 * it creates both helpers. Reset restarts both timers on each reuse, and Poll advances the model
 * and, unless the plant is dead, the fruit. Save writes both timestamps and a reference to the
 * current fruit; Load restores them and reattaches that fruit during the level's deferred loading.
 */
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System;
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

public class Plant: MonoBehaviour, ISaveable
{
  public PlantType PlantType
  {
    get
    {
      return _plantType;
    }
  }

  public float GrowthTime
  {
    get
    {
      return _growthTime;
    }
  }

  [SerializeField]
  private Transform _fruitPosition;
  [SerializeField]
  private GameObject[] _plantStages;
  [SerializeField]
  private GameObject _deadStage;
  private PlantModel _plantModel;
  private PlantFruit _plantFruit;
  private PlantType _plantType;
  private float _growthTime;

  /// <summary>
  /// The same hours value feeds both the stage progression and the fruit interval.
  /// </summary>
  public void Initialize(IFruitFactory fruitFactory, PlantType plantType, float growthTime)
  {
    this._plantType = plantType;
    this._growthTime = growthTime;
    this._plantModel = new PlantModel(_plantStages, _deadStage, _growthTime);
    this._plantFruit = new PlantFruit(fruitFactory, _plantType, _fruitPosition, _growthTime);
  }

  public void Reset()
  {
    // Both timers restart from the current game time.
    this._plantModel.StartedGrowingTime = GameTime.Now;
    this._plantFruit.LastHarvestedTime = GameTime.Now;
    this._plantModel.Dead = false;
    this._plantModel.UpdateStage();
  }

  public void Poll()
  {
    this._plantModel.Poll();
    // A dead plant never polls its fruit, so it grows no new fruit.
    if (_plantModel.Dead)
    {
      return;
    }
    this._plantFruit.Poll();
  }
	
	public void Kill()
	{
		// Passing true spoils the fruit before it is removed. The model then switches to its dead
		// object.
		this._plantFruit.ClearFruit(true);
	    this._plantModel.Dead = true;
		this._plantModel.UpdateStage();
	}

  public void ClearFruit()
  {
    this._plantFruit.ClearFruit();
  }

  public Prinelix.Serialization.Json.JObject Save()
  {
    var data = new Prinelix.Serialization.Json.JObject();
    data.AddField("StartedGrowingTime", _plantModel.StartedGrowingTime.Serialize());
    data.AddField("LastHarvestedTime", _plantFruit.LastHarvestedTime.Serialize());
    var fruits = new Prinelix.Serialization.Json.JObject();
    // The Fruits object is always written; it holds a Fruit reference id only while a live fruit
    // is attached.
    if (!_plantFruit.Fruit.IsNullOrDestroyed())
    {
      fruits.AddField("Fruit", _plantFruit.Fruit.ReferenceId.ToString());
    }
    data.AddField("Fruits", fruits);

    return data;
  }

  public void Load(Prinelix.Serialization.Json.JObject data)
  {
    _plantModel.StartedGrowingTime = JSerializer.Deserialize<System.DateTime>(data.GetField("StartedGrowingTime"));
    _plantFruit.LastHarvestedTime = JSerializer.Deserialize<System.DateTime>(data.GetField("LastHarvestedTime"));
    var fruitsData = data.GetField("Fruits");
    if (fruitsData != null && !fruitsData.IsNull())
    {
      // Deferred so that the fruit object already exists when its reference id is looked up.
      LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
      {
        var fruitData = fruitsData.GetField("Fruit");
        var fruit = fruitData == null || fruitData.IsNull()
          ? null
          : Renmelia.MultiplayerMng.FindObject<InteractiveObject_FOOD>(fruitData.GetValue<string>().ToMiniGuid(), false);
        if (fruit == null)
        {
          // If the saved fruit is gone, CheckFruit may spawn a new one if the regrowth interval
          // has already passed.
          this._plantFruit.CheckFruit();
          return;
        }
        this._plantFruit.AddFruit(fruit, fruit.transform);
      });
    }
    else
    {
      _plantFruit.CheckFruit();
    }
    // Refreshes the stage objects right away from the loaded start time.
    _plantModel.Poll();
  }
}

/// <summary>
/// Tracks the growth start time and dead state, and switches which stage object, or the dead
/// object, is active.
/// </summary>
public class PlantModel
{
  private readonly GameObject[] _plantStages;
  private readonly GameObject _deadStage;
  private readonly float _growthTime;
  private DateTime _startedGrowingTime;
  private bool _dead;
  private int _stage;

  public DateTime StartedGrowingTime
  {
    get { return this._startedGrowingTime; }
    set { this._startedGrowingTime = value; }
  }

  public bool Dead
  {
    get { return this._dead; }
    set { this._dead = value; }
  }

  public PlantModel(GameObject[] plantStages, GameObject deadStage, float growthTime)
  {
    this._plantStages = plantStages;
    this._deadStage = deadStage;
    this._growthTime = growthTime;
  }

  public void Poll()
  {
    UpdateStage();
  }

  public void UpdateStage()
  {
    // The dead object is turned on only on the transition to dead, hiding every stage. While the
    // plant is alive, the dead object is hidden if it is still active.
    if (this._dead && !this._deadStage.activeSelf)
    {
      for (var i = 0; i < this._plantStages.Length; i++)
      {
        this._plantStages[i].SetActive(false);
      }
      this._deadStage.SetActive(true);
    }
    else
    {
      if (!this._dead && this._deadStage.activeSelf)
      {
        this._deadStage.SetActive(false);
      }
    }

    if (this._dead)
    {
      return;
    }

    var hoursSinceGrowingStarted = GameTime.GetHoursSince(this._startedGrowingTime);

    // Example: a growth time of 8 hours with 6 hours elapsed gives (6 / 8) * 4 = 3, so only stage
    // index 3 is active. The int cast truncates, and the clamp keeps the stage between 0 and 4, so
    // times before the start give 0.
    this._stage = Mathf.Clamp((int)(((hoursSinceGrowingStarted / this._growthTime) * 4)), 0, 4);
    for (var index = 0; index < this._plantStages.Length; index++)
    {
      this._plantStages[index].SetActive(this._stage == index);
    }
  }
}
