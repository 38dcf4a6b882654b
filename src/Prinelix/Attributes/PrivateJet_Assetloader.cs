// The intro's asset loader: brings the private jet and the rest of the intro assets into the scene before the intro flight plays.
using System.Collections.Generic;
using MEC;
using Prinelix.Intro;
using UnityEngine;

namespace Prinelix.Attributes
{
    /// <summary>
    /// Holds the intro assets (the private jet and its surroundings). Load_Async creates them
    /// from the prefab if the scene does not hold them yet, spread over frames, and finds the jet.
    /// </summary>
    public class PrivateJet_Assetloader : MonoBehaviour
    {
        [SerializeField]
        private GameObject _introAssetsPrefab;

        [SerializeField]
        private GameObject _introAssets;

        [SerializeField]
        private PrivateJet _jet;

        public GameObject IntroAssets => _introAssets;

        public PrivateJet Jet => _jet;

        public float Load_Async()
        {
            return Timing.WaitUntilDone(Timing.RunCoroutine(Load_Sequence()));
        }

        private IEnumerator<float> Load_Sequence()
        {
            if (_introAssets == null && _introAssetsPrefab != null)
            {
                _introAssets = Instantiate(_introAssetsPrefab, transform, false);
                _introAssets.name = _introAssetsPrefab.name;
                // Objects created with the assets run their Awake and Start before the intro uses them.
                yield return 0f;
            }

            if (_introAssets != null)
            {
                _introAssets.SetActive(true);
                if (_jet == null)
                {
                    _jet = _introAssets.GetComponentInChildren<PrivateJet>(true);
                }
            }

            if (_jet == null)
            {
                Debug.LogError("PrivateJet_Assetloader::Load:: No private jet in the intro assets.");
            }

            yield return 0f;
        }
    }
}
