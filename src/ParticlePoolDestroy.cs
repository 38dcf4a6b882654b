/*
 * When _pool is set, this component hands its own particle object back through
 * ParticleManager.DestroyParticle once the system and its children are no longer alive.
 */
using UnityEngine;

public class ParticlePoolDestroy : MonoBehaviour
{
    private ParticleSystem _ps;

    [SerializeField]
    private bool _pool;

    private void Awake()
    {
        _ps = GetComponent<ParticleSystem>();
    }

    private void Update()
    {
        if (_ps && _pool && !_ps.IsAlive(true))
        {
            ParticleManager.DestroyParticle(gameObject);
        }
    }
}
