/*
 * A capture helper that raises rendering quality after a scene loads in the menu or pre-game
 * state, and forces the ultra preset each time options load. Pressing the right bracket key shows
 * an on-screen button panel. Its buttons spawn or remove a free capture camera, and show or hide
 * the flock manager, the weather storm, players, player UI and game UI, or pause game time. The
 * subscriptions made in Awake are removed in OnDestroy, so no handler outlives the component.
 */
using Prinelix;
using Prinelix.Rendering;
using Prinelix.Serialization.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prinelix
{
    public class CaptureMode : MonoBehaviour
    {
        private bool m_showGui;
        private GameObject m_camera;
        private GameObject m_flockManager;

        private void Awake()
        {
            Options.Loaded += Options_Loaded;
            SceneManager.sceneLoaded += SceneManager_SceneLoaded;
        }

        private void OnDestroy()
        {
            Options.Loaded -= Options_Loaded;
            SceneManager.sceneLoaded -= SceneManager_SceneLoaded;
        }

        private void SceneManager_SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Scene loads in any other game state leave quality as it is.
            if (Game.State == GameState.IN_MENU || Game.State == GameState.PRE_GAME)
            {
                StartCoroutine(Init_Sequence());
            }
        }

        private IEnumerator Init_Sequence()
        {
            // The changes are applied two seconds after the load, so objects created during that
            // delay are included.
            yield return new WaitForSeconds(2f);

            LodManager.LOD_BIAS = 100f;

            // There is one entry per Unity layer, and a zero entry makes a camera cull that layer
            // at its far clip plane, so every layer is drawn out to full range.
            float[] cullDistances = new float[32];

            foreach (IGameCamera camera in Cameras.AllCameras)
            {
                camera.Camera.layerCullDistances = cullDistances;
            }

            // The Ceto ocean objects are optional: each one is upgraded only if it is found.
            Ceto.ProjectedGrid projectedGrid = FindObjectOfType<Ceto.ProjectedGrid>();

            if (projectedGrid != null)
            {
                projectedGrid.resolution = Ceto.MESH_RESOLUTION.ULTRA;
            }

            Ceto.WaveSpectrum waveSpectrum = FindObjectOfType<Ceto.WaveSpectrum>();

            if (waveSpectrum != null)
            {
                waveSpectrum.fourierSize = Ceto.FOURIER_SIZE.HIGH_128_CPU;
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.RightBracket))
            {
                m_showGui = !m_showGui;
            }

            // This is reapplied every frame, so the terrain keeps this detail level for as long as
            // this component runs.
            if (UnityEngine.Terrain.activeTerrain != null)
            {
                UnityEngine.Terrain.activeTerrain.heightmapPixelError = 1f;
            }
        }

        private void Options_Loaded(JObject data)
        {
            // This runs on every options load, so saved graphics and mouse settings are overridden
            // while this component exists.
            Options.GraphicsSettings = GraphicsPreset.ULTRA;
            Options.InputSettings.MouseSmoothness = 1f;
        }

        private void OnGUI()
        {
            if (!m_showGui)
            {
                return;
            }

            string text = m_camera == null ? "ENABLE CAPTURE CAMERA" : "DISABLE CAPTURE CAMERA";

            if (GUI.Button(new Rect(20, 20, 200, 60), text))
            {
                ToggleCaptureCamera();
            }

            if (GUI.Button(new Rect(20, 100, 200, 60), "Toggle Flocks"))
            {
                ToggleFlocks();
            }

            if (GUI.Button(new Rect(20, 180, 200, 60), "Toggle Weather"))
            {
                ToggleWeather();
            }

            if (GUI.Button(new Rect(20, 260, 200, 60), "Toggle Players"))
            {
                TogglePlayers();
            }

            if (GUI.Button(new Rect(20, 340, 200, 60), "Toggle Player UI"))
            {
                TogglePlayerUI();
            }

            if (GUI.Button(new Rect(20, 420, 200, 60), "Toggle Game UI"))
            {
                ToggleGameUI();
            }

            if (GUI.Button(new Rect(20, 500, 200, 60), "Toggle Pause Time"))
            {
                TogglePauseTime();
            }

            if (GUI.Button(new Rect(20, 580, 200, 60), "TOGGLE ALL"))
            {
                ToggleAll();
            }
        }

        private void ToggleCaptureCamera()
        {
            if (m_camera != null)
            {
                m_camera.gameObject.Destroy();
            }
            else
            {
                // A new camera is spawned from Resources at the first registered player's camera
                // position, or at the world origin when there is no player. Nothing happens if the
                // prefab is missing.
                var captureCamera = Resources.Load<GameObject>("Prefabs/CAPTURE_CAMERA");

                if (captureCamera != null)
                {
                    Vector3 position = Vector3.zero;

                    IPlayer player = PlayerRegistry.AllPlayers.FirstOrDefault_NonAlloc();

                    if (!player.IsNullOrDestroyed())
                    {
                        position = player.PlayerCamera.Camera.transform.position;
                    }

                    m_camera = Instantiate(captureCamera, position, Quaternion.identity);
                }
            }
        }

        private void ToggleFlocks()
        {
            // The manager is looked up once and then cached, because GameObject.Find returns only
            // active objects and could not find it again after it has been deactivated.
            GameObject flockManager = m_flockManager != null ? m_flockManager : (m_flockManager = GameObject.Find("Manager - Flocks"));

            if (flockManager == null)
            {
                return;
            }

            flockManager.gameObject.SetActive(!flockManager.gameObject.activeSelf);
        }

        private void ToggleWeather()
        {
            AtmosphereStorm storm = AtmosphereStorm.Instance;

            if (storm == null)
            {
                return;
            }

            storm.enabled = !storm.enabled;
        }

        private void TogglePlayers()
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                // Each flag is flipped from its own current state, so a player and a camera that
                // start out of step stay out of step.
                player.transform.gameObject.SetActive(!player.transform.gameObject.activeSelf);
                player.PlayerCamera.gameObject.SetActive(!player.PlayerCamera.gameObject.activeSelf);
            }
        }

        private void TogglePlayerUI()
        {
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                // Only the UI camera is switched off; the PlayerUI objects themselves stay active.
                Camera camera = player.PlayerUI.GetComponentInChildren<Camera>();

                if (camera != null)
                {
                    camera.enabled = !camera.enabled;
                }
            }
        }

        private void ToggleGameUI()
        {
            // Looking the object up on every press works because only its camera is switched, and
            // the object stays active.
            GameObject gameUI = GameObject.Find("GameUI");

            if (gameUI == null)
            {
                return;
            }

            Camera camera = gameUI.GetComponentInChildren<Camera>();

            if (camera != null)
            {
                camera.enabled = !camera.enabled;
            }
        }

        private void TogglePauseTime()
        {
            GameTime.Instance.Paused = !GameTime.Instance.Paused;
        }

        private void ToggleAll()
        {
            // The capture camera and the time pause are left out, so TOGGLE ALL flips only these
            // five. Each one flips from its own state, so mixed states stay mixed.
            ToggleFlocks();
            ToggleWeather();
            TogglePlayers();
            TogglePlayerUI();
            ToggleGameUI();
        }
    }
}
