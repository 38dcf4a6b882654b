/*
 * Spawns a fixed mission bed save point at a marker when the scene starts, unless the level is
 * still loading. The bed joins this object's parent and cannot be dragged or picked up.
 */
using Prinelix.Crafting;
using UnityEngine;

public class CreateSavePointHelper : MonoBehaviour
{
    [SerializeField]
    ConstructionObject_BED _missionBedSavePrefab;
    [SerializeField]
    Transform _missionBedSavePosition;
    void Start()
    {
        if (LevelLoader.IsLoading())
        {
            return;
        }
        var save = Instantiate(_missionBedSavePrefab);
        save.transform.SetParent(transform.parent, false);
        save.transform.position = _missionBedSavePosition.position;
        save.transform.rotation = _missionBedSavePosition.rotation;
        save.CanDrag = false;
        save.CanPickUp = false;
        save.SetLOD(1);
    }
}
