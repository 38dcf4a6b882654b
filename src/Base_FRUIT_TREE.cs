/*
 * Spawns one fruit at a fixed point on a placed tree and attaches it there. Creation is tried from
 * Start, unless a level is loading, and again from OnCustomMapLoaded, and the _fruitCreated flag
 * keeps it to a single fruit. The flag is also saved and loaded with the tree, so a tree restored
 * with it set skips creation. On the master the fruit is instantiated through MultiplayerMng.
 * Other peers register for the same guid and attach the fruit once the synced instance arrives.
 */
using Prinelix;
using Prinelix.Serialization.Json;
using Renmelia;
using UnityEngine;

public class Base_FRUIT_TREE : BaseObject 
{
    [SerializeField] private InteractiveObject_FOOD _fruitPrefab;
    [SerializeField] private Transform _fruitPosition;
    private bool _fruitCreated;

    protected override void Start() 
    {
        base.Start();

        // While a level loads, creation is skipped here, and OnCustomMapLoaded calls CreateFruit
        // instead.
        if (LevelLoader.IsLoading()) return;

        CreateFruit();
    }

    private void CreateFruit() 
    {
        if (_fruitCreated)
        {
            return;
        }

        // The flag is set before spawning, so a second call from Start or OnCustomMapLoaded
        // returns early instead of making a second fruit.
        _fruitCreated = true;
        // Master and peers build this guid the same way from ReferenceId, which is how a peer's
        // LinkData request matches the master's instance.
        var fruitGuid = MiniGuid.NewFrom(ReferenceId, 1);

        if (Game.Mode.IsMaster())
        {
            Setup(MultiplayerMng.Instantiate<InteractiveObject_FOOD>(_fruitPrefab.PrefabId, _fruitPosition.position, _fruitPosition.rotation, fruitGuid));
        }
        else
        {
            MultiplayerZoneSync.Instance.LinkData
            (
                MultiplayerZoneSync.Usage.Fruit, fruitGuid,
                command => { Setup((InteractiveObject_FOOD) command.Instance); }
            );
        }
    }

    private void Setup(InteractiveObject_FOOD fruit)
    {
        fruit.Attach(new StaticAttachingAnchor(_fruitPosition));
    }

    public override void OnCustomMapLoaded()
    {
        base.OnCustomMapLoaded();

        CreateFruit();
    }

    public override JObject Save()
    {
        JObject data = base.Save();
        data.AddField("fruitCreated", _fruitCreated);
        return data;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        var jobj = data.GetField("fruitCreated");

        // A missing or null field keeps the current value of _fruitCreated.
        if (jobj != null && !jobj.IsNull())
        {
            _fruitCreated = jobj.GetValue<bool>();
        }
    }
}
