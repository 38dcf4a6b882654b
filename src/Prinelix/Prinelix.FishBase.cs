/*
 * Base for fish that live inside a cell: on Start it registers with FishingManager if its
 * FishingData names a prefab, and on destroy it unregisters. When a cell subscribes it, the fish
 * follows that cell's LOD changes by swapping the mesh and material on its renderer. Hooking hides
 * the renderer, and catching raises Freed. Save and Load persist only the prefab id and world
 * position as JSON, and subclasses supply the bounds and interest-radius tests.
 */
using System;
using UnityEngine;
using Prinelix.Utilities;
using Prinelix.Serialization.Json;

namespace Prinelix
{
  public abstract class FishBase : MonoBehaviour, IFishable, IFishRenderer, ICellObject, global::ISaveable
  {
    public event Action<int> LodChanged;
    public event Action<bool> Hooked;
    public event Action<ICellObject> Freed;

    public event Action<ICellObject> Destroyed;
    public event Action<ICell> Subscribed;

    /// <summary>
    /// Stays -1 until set in the inspector or by Load.
    /// </summary>
    [SerializeField] private int _prefabId = -1;
    private ICell _cell;
    [SerializeField] private FishingData _fishingData;
    [SerializeField] private RenderableWithLods _fishTemplate;
    [UnityEngine.Serialization.FormerlySerializedAs("_renderer")]
    [SerializeField] private FishRendererBase _fishRenderer;

    public int PrefabId => _prefabId;
    protected ICell Cell => _cell;
    public FishingData FishingData => _fishingData;
    public RenderableWithLods FishTemplate => _fishTemplate;
    public FishRendererBase FishRenderer => _fishRenderer;

    public abstract bool CheckPositionInBounds(Vector3 position);
    public abstract bool CheckPositionInInterestRadius(Vector3 position);
    public abstract Bounds GetBounds();

    protected virtual void OnSubscribed(ICell cell)
    {
      _fishRenderer.SetActive(true);

      Subscribed?.Invoke(cell);
    }

    protected virtual void Start()
    {
      // Fish without a prefab are never added to FishingManager, so interest lookups can't find
      // them.
      if (_fishingData.FishPrefab == null)
        return;

      FishingManager.Instance?.Add(this);
    }

    protected virtual void OnDestroy()
    {
      // Destroyed fires before every event list is cleared, so listeners get a final notice and no
      // handlers are kept alive.
      Destroyed?.Invoke(this);

      Destroyed = null;
      Subscribed = null;
      LodChanged = null;
      Hooked = null;
      Freed = null;

      FishingManager.Instance?.Remove(this);
    }

    void ICellObject.Subscribe(ICell cell)
    {
      // Detaching from the previous cell first means LOD changes from the old cell no longer reach
      // this fish.
      if (_cell != null)
        _cell.LodChanged -= Cell_LodChanged;

      _cell = cell;
      _cell.LodChanged += Cell_LodChanged;

      OnSubscribed(cell);
    }

    void ICellObject.Unsubscribe(ICell cell)
    {
      // A request from a cell other than the current one is ignored.
      if (cell == null || cell != _cell)
        return;

      _cell.LodChanged -= Cell_LodChanged;
      _cell = null;
    }

    void ICellObject.Destroy()
    {
            BravaNia.Destroy(gameObject);
    }

    public void Free()
    {
      Freed?.Invoke(this);
    }

    protected virtual void Cell_LodChanged(int lod)
    {
      // SetLod clamps the level to the last available LOD before the mesh and material are read.
      FishTemplate.SetLod(lod);
      _fishRenderer.SetMesh(FishTemplate.Renderable.Mesh);
      _fishRenderer.SetMaterial(FishTemplate.Renderable.Material);
      
      LodChanged?.Invoke(lod);
    }

    public virtual void Hook(bool hooked)
    {
      // The school renderer is hidden while the fish is on the hook and shown again when released.
      _fishRenderer.SetActive(!hooked);
      Hooked?.Invoke(hooked);
    }

    public virtual void Catch()
    {
      Free();
    }

    public virtual Serialization.Json.JObject Save()
    {
      var output = new Serialization.Json.JObject();
      output.AddField("Id", _prefabId);
      output.AddField("Pos", Serialization.Json.JSerializer.Serialize(transform.position));
      return output;
    }

    public virtual void Load(Serialization.Json.JObject data)
    {
      // Expects the "Id" and "Pos" fields exactly as Save writes them.
      _prefabId = data.GetField("Id").GetValue<int>();
      transform.position = Serialization.Json.JSerializer.Deserialize<Vector3>(data.GetField("Pos"));
    }
  }
}
