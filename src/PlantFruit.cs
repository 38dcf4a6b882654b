/*
 * Grows and tracks one fruit for a plant. Polling creates a fruit once the growth time has passed
 * since LastHarvestedTime. Detaching the fruit, as when it is harvested, resets that time and
 * frees the slot, while ClearFruit removes it without resetting the time.
 */
using System;
using UnityEngine;
using Prinelix;
using Prinelix.Crafting;

public class PlantFruit
{
  private readonly IFruitFactory _fruitFactory;
  private readonly PlantType _plantType;
  private readonly float _growthTime;
  private readonly Transform _fruitPosition;
  private InteractiveObject_FOOD _fruit;
  private DateTime _lastHarvestedTime;

  public InteractiveObject_FOOD Fruit
  {
    get { return this._fruit; }
  }

  /// <summary>
  /// Auto-property that Plant sets and saves; it is the value the regrowth check reads.
  /// </summary>
  public DateTime LastHarvestedTime { get; set; }

  public PlantFruit(IFruitFactory fruitFactory, PlantType plantType, Transform fruitPosition, float growthTime)
  {
    this._fruitFactory = fruitFactory;
    this._plantType = plantType;
    this._fruitPosition = fruitPosition;
    this._growthTime = growthTime;
  }

  public void Poll()
  {
    CheckFruit();
  }

  public void CheckFruit()
  {
    if (this._fruit != null)
    {
      return;
    }

    // Example: a growth time of 6 with 7 hours since harvest gives -1, so a fruit is created. At
    // exactly 6 hours the result is 0 and no fruit grows yet.
    var hoursStillGrowing = this._growthTime - GameTime.GetHoursSince(this.LastHarvestedTime);
    if (hoursStillGrowing < 0)
    {
      CreateFruit();
    }
  }

  private void CreateFruit()
  {
    // Clients never create fruit here.
    if (Renmelia.MPExtensions.IsClient(Game.Mode))
    {
      return;
    }

    var fruitObj = this._fruitFactory.CreateFruit(this._plantType);
    fruitObj.transform.position = this._fruitPosition.position;
    fruitObj.transform.rotation = this._fruitPosition.rotation;
    AddFruit(fruitObj, this._fruitPosition);
  }

  public void AddFruit(InteractiveObject_FOOD fruit, Transform position)
  {
    this._fruit = fruit;
    // Pins the fruit at the given transform and listens for its detachment so a harvest can be
    // detected.
    this._fruit.Attach(new StaticAttachingAnchor(position));
    this._fruit.DetachedEvent += Fruit_Detached;
  }

  public void ClearFruit(bool spoil = false)
  {
    if (this._fruit == null)
      return;

    // Unsubscribed first so the forced detach below is not treated as a harvest and does not reset
    // LastHarvestedTime.
    this._fruit.DetachedEvent -= Fruit_Detached;
    this._fruit.DetachFromImpact();

    if (spoil)
      _fruit.Spoil();

    if(this._fruit.IsDamageable)
      Prinelix.Utilities.BravaNia.Destroy(_fruit.gameObject);

    this._fruit = null;
  }

  private void Fruit_Detached(IAttachable sender)
  {
    var food = sender as InteractiveObject_FOOD;
    // Ignores detach events from any object other than the current fruit.
    if (food != null && food == this._fruit)
    {
      LastHarvestedTime = GameTime.Now;
      this._fruit = null;
    }
  }
}
