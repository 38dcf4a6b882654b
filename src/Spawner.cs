/*
 * On Start, instantiates the prefab unrotated at each listed transform's position, then passes its
 * own game object to BravaNia.Destroy, so spawning happens once.
 */
using UnityEngine;
using Prinelix.Utilities;


public class Spawner : MonoBehaviour
{
    [SerializeField] private GameObject _prefab;
    [SerializeField] private Transform[] _positions;
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < _positions.Length; i++)
        {
            Instantiate(_prefab, _positions[i].position, Quaternion.identity);
        }

        BravaNia.Destroy(this.gameObject);
    }
}
