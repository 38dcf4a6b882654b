/*
 * A craftable that is used up when crafted to unlock a toolbelt slot. OnCrafted fires the
 * serialized _crafted event, which Awake wires to UnlockSlot. UnlockSlot raises an unlock event
 * with the creator id and toolbelt level, unlocks the next crafting combination if one is named,
 * and destroys the object.
 */
using UnityEngine;
using UnityEngine.Events;
using Prinelix;

public class QuickAccessSlotUnlocker : BaseObject, ICraftable, IBase, IHasCraftingType, IPlaceable
{
  public int CreatorId { get; set; }
  /// <summary>
  /// Crafted at once rather than placed; both placing hooks return false.
  /// </summary>
  public bool CraftImmediate => true;

  [SerializeField]
  private int _toolbeltLevel;
  [SerializeField]
  private string _nextCombinationName;
  [SerializeField]
  private InteracterUnityEvent _crafted;

  protected override void Awake()
  {
    base.Awake();
    this._crafted.AddListener(UnlockSlot);
  }

  private void UnlockSlot(IPlayer player)
  {
    Prinelix.Events.EventManager.RaiseEvent(new QuickAccessSlotUnlockedEvent(CreatorId, _toolbeltLevel));
    if (!string.IsNullOrEmpty(this._nextCombinationName))
    {
      player.Crafter.CraftingCombinations.UnlockCombination(this._nextCombinationName);
    }
    // The object exists only to deliver the unlock, so it removes itself afterwards.
    Prinelix.Utilities.BravaNia.Destroy(this.gameObject);
  }
  public bool CanPlace { get; set; }
  public float PlacingDistance { get; }
  public void Place() { }

  public bool OwnerPlacing(Transform ghost, PrinelixRay ray, float yRotation)
  {
    return false;
  }

  public bool ReplicantPlacing(Transform ghost, PrinelixRay ray, float yRotation)
  {
    return false;
  }

  //---- IGhostableObject
  public GhostCollider.ColliderType ColliderType { get; }
  public Mesh GhostMesh { get; }
  public Renderer GhostRenderer { get; }
  public Material[] GhostMaterials => this.GhostRenderer.sharedMaterials;
  public bool CheckProximity(Transform ghost) => false;
  public void OnBeginCrafting() { }

  public void OnCrafted(IPlayer player)
  {
    this._crafted?.Invoke(player);
  }

  GameObject IBase.gameObject => base.gameObject;
}
