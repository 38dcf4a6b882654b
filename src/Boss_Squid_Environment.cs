/*
 * Animates a buoy. Its chain follows the buoy's height, and its bell rings at random intervals
 * with slight pitch changes. Its light is on outside daytime, checked at start and on each sunset
 * event.
 */
using Prinelix;
using MEC;
using UnityEngine;

public class Boss_Squid_Environment : MonoBehaviour
{
    [SerializeField]
    Transform _buoy;
    [SerializeField]
    Transform _buoyChain;
    [SerializeField]
    Light _buoyLight;
    [SerializeField]
    AudioSource _buoyBellAudio;

    float _buoyBellTime;
    float _buoyBellTimer;

    void Start()
    {
        TriggerLight();
        if (Atmosphere.Instance)
        {
            Atmosphere.Instance.SunsetEvent += TriggerLight;
        }
    }
    void OnDestroy()
    {
        if (Atmosphere.Instance)
        {
            Atmosphere.Instance.SunsetEvent -= TriggerLight;
        }
    }
    void Update()
    {
        _buoyChain.position = new Vector3(_buoyChain.position.x, _buoy.position.y, _buoyChain.position.z);

        _buoyBellTime += Time.deltaTime;
        if (_buoyBellTime > _buoyBellTimer)
        {
            _buoyBellTime = 0;
            // Integer Random.Range gives 5 to 14 seconds, and one ring in ten waits 1 second
            // instead. The timer starts at 0, so the bell rings on the first frame.
            _buoyBellTimer = Random.Range(5, 15);
            _buoyBellAudio.pitch = Random.Range(0.95f, 1.05f);
            _buoyBellAudio.Play();
            if (Random.value < 0.1f) _buoyBellTimer = 1;
        }
    }
    void TriggerLight()
    {
        _buoyLight.enabled = !Atmosphere.Instance.DayTime;
    }
}
