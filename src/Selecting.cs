// The game's component that marks an object as selected (looked at) by a player; ISelectable objects hold one.
using Prinelix;
using UnityEngine;

/// <summary>
/// Selection state of one object: Select records the player looking at it and turns the selection
/// marker on, Deselect clears both. The marker is optional.
/// </summary>
public class Selecting : MonoBehaviour
{
    [SerializeField]
    private GameObject _marker;

    private IPlayer _player;

    public IPlayer Player => _player;

    public void Select(IPlayer player)
    {
        _player = player;
        if (_marker != null)
            _marker.SetActive(true);
    }

    public void Deselect()
    {
        _player = null;
        if (_marker != null)
            _marker.SetActive(false);
    }
}
