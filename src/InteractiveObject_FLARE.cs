/*
 * A single-use flare. The first use hides the lid, shows the particles and starts a coroutine that
 * counts seconds up to 60. It then stops emission and hides the particles five seconds later. The
 * elapsed count is saved and restored.
 */
using System.Collections;
using Prinelix.Serialization.Json;
using UnityEngine;
using Prinelix;

public class InteractiveObject_FLARE : InteractiveObject
{
    [SerializeField]
    private GameObject _flareLid;
    [SerializeField]
    private GameObject _particles;

    private bool used = false;
    
    private float _flareTimer = 0f;
    #region Use
    
    public override void Use()
    {
        // The used flag makes every later use do nothing, including the base behaviour.
        if (!used)
        {
            used = true;
            StartFlare();
            base.Use();
        }
    }

    private void StartFlare() {
        _flareLid.SetActive(false);
        _particles.SetActive(true);

        StartCoroutine("FlareTimer");
    }

    IEnumerator FlareTimer() {
        // Counts one per second from the current value. With a restored timer of 45, only 15 more
        // seconds pass before shutdown.
        while (_flareTimer < 60) {
            _flareTimer++;
            yield return new WaitForSeconds(1);
        }

        if (_flareTimer >= 60) {
            _particles.GetComponent<ParticleSystem>().Stop(true);

            yield return new WaitForSeconds(5);
            _particles.SetActive(false);
        }

        yield return null;
    }
    #endregion Use

    
        public override JObject Save()
        {
            JObject output = base.Save();
            output.AddField("flareTimer", JSerializer.Serialize(_flareTimer));
            return output;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            float flareState = data.GetField("flareTimer").GetValue<float>();
            _flareTimer = flareState;
        }
    }
