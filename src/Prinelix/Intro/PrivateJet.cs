/*
 * Runs the intro flight cutscene. Once the level is playable and the local player exists, it
 * shrinks and seats every player. It then chains MEC coroutines (WakeUp, LoosingAltitude,
 * CrashImpactWater, LandedInWater, EndScene) that shake cameras, swap jet models, tilt the view
 * and bend global gravity until the local player reaches a fixed point in the water. Skipping or
 * finishing only sends a Loaded to LoadingNextScene global event, and the listener performs the
 * teardown, save and scene load. EndingSequence replays the crash for all players as a separate,
 * awaitable path, while PrivateJetTutorial waits for a flag set on landing before raising the raft
 * objective.
 */
using Prinelix.UI;
using Prinelix.Utilities;
using Renmelia;
using MEC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Bolt;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

namespace Prinelix.Intro
{
	public class PrivateJet : MonoBehaviour
	{
		/// <summary>
		/// The local player: Start polls until it is set, and Update ignores input while it is
		/// null.
		/// </summary>
		private IPlayer _player;
		/// <summary>
		/// Set only when the state is Loaded in multiplayer: on a client it is the first registry
		/// entry, on a host the second when there are two; LandedInWater restores its scale.
		/// </summary>
		private IPlayer _player2;

		private GameObject _sceneContainer;
		private AudioSource _audioSource;

		/// <summary>
		/// Pixel light count in effect before SetupControls raises it to 10; LoadNewGame_Sequence
		/// writes it back.
		/// </summary>
		private int _originalPixelLights;

		/// <summary>
		/// Becomes true about 4 s into WakeUp, right after the belt warning; Update ignores the
		/// skip button until then.
		/// </summary>
		bool _canSkipIntro = false;

		[SerializeField] private GameObject _jetCrashed;
		[SerializeField] private GameObject _jetNonCrashed;
		[SerializeField] [FormerlySerializedAs("_sittingPos")] private Transform _sittingCameraTarget;
		[SerializeField] private Transform _playerControllerPos;
		[SerializeField] private Transform _player2ControllerPos;
		[SerializeField] private Transform _MpCharacterPos;
		[SerializeField] private GameObject _jetComplete;
		[SerializeField] private GameObject _jetDamaged;
		[SerializeField] private GameObject _explosion;
		[SerializeField] private Transform _explosionPos;
		[SerializeField] private GameObject _monitor;
		[SerializeField] private GameObject _backLights;
		[SerializeField] private Light _backLight;
		[SerializeField] private Transform _playerCrashPosition;
		[SerializeField] private AudioSource _randomTurbulence;

		[SerializeField] private AudioSource _JetAmbience;
		[SerializeField] private AudioClip _wakeAudio;
		[SerializeField] private AudioClip _crashAudio;
		[SerializeField] private AudioClip _beltWarning;
		[SerializeField] private AudioClip _endGameCrashAudio;

		[SerializeField] private GameObject _crashedMonitor;
		[SerializeField] private Transform _underwaterProps;

		[SerializeField] private GameObject explosion;
		[SerializeField] private GameObject[] explosionPositions;
		[SerializeField] private AudioSource _jetEngine;
		[SerializeField] private Transform _finalExplosionPos;

		[SerializeField] private GameObject _femaleDummy;
		[SerializeField] private GameObject _maleDummy;

		[SerializeField] private GameObject _femaleDummy2;
		[SerializeField] private GameObject _maleDummy2;

		[SerializeField] private GameObject _rubberDuckEasterEgg;

		/// <summary>
		/// Handles of the chained stages; LoadNewGame_Sequence kills each one, so a new stage must
		/// store its handle here too.
		/// </summary>
		MEC.CoroutineHandle _wakeUpSequence;
		MEC.CoroutineHandle _loosingAltitudeSequence;
		MEC.CoroutineHandle _toggleLightingSequence;
		MEC.CoroutineHandle _crashImpactWaterSequence;
		MEC.CoroutineHandle _landedInWaterSequence;
		MEC.CoroutineHandle _landingCrashExplosionsSequence;
		MEC.CoroutineHandle _endSceneSequence;

		/// <summary>
		/// Shows the dummy matching the first player's model setting and hides both second-seat
		/// dummies. With more than one player in multiplayer it shows the second player's matching
		/// dummy, moves it to _MpCharacterPos and re-enables its child named "head". A value that
		/// is neither Male nor Female leaves both dummies of that seat hidden.
		/// </summary>
		private void SetupCharacterDummy()
		{
			
			var playerModel = Options.CustomSettings.GetGenderById(ECustomSettingId.PlayerModelSex);
			_femaleDummy.SetActive(playerModel == EGameGenderMode.Female);
			_maleDummy.SetActive(playerModel == EGameGenderMode.Male);
			_femaleDummy2.SetActive(false);
			_maleDummy2.SetActive(false);

			if (Game.Mode.IsMultiplayer() && PlayerRegistry.AllPlayers.Count > 1)
			{
				playerModel = Options.CustomSettings.GetGenderById(ECustomSettingId.Player2ModelSex);
				_femaleDummy2.SetActive(playerModel == EGameGenderMode.Female);
				_maleDummy2.SetActive(playerModel == EGameGenderMode.Male);

				GameObject dummy = playerModel == EGameGenderMode.Male ? _maleDummy2 : _femaleDummy2;
				dummy.transform.position = _MpCharacterPos.position;
				// Show head
				Transform headTransform = dummy.transform.FindInChildren("head");
				if (headTransform != null)
				{
					headTransform.gameObject.SetActive(true);
				}
			}
		}

		/// <summary>
		/// Registers the state-change listener first, then waits frame by frame for the level and
		/// the local player. SetupScene caches _audioSource, which WakeUp needs, so it must run
		/// before the sequence starts. The sequence only starts when Game.State is Loaded;
		/// otherwise setup runs and nothing plays.
		/// </summary>
		IEnumerator Start()
		{
			MultiplayerMng.AddListener<GameStateChangeGlobalEvent>(Listener_GameStateChangeGlobalEvent);
			
			// The parent holds the whole cutscene; explosions are parented to it and it is
			// destroyed as one unit when leaving.
			_sceneContainer = transform.parent.gameObject;

			while (!LevelLoader.IsPlayable())
			{
				yield return null;
			}

			while (_player == null)
			{
				AssignPlayer();
				yield return null;
			}
			SetupControls();
			SetupScene();
			SetupCharacterDummy();

			if (Game.State == GameState.Loaded)
			{
				if (Game.Mode.IsMultiplayer())
				{
					if (Game.Mode.IsClient())
					{
						_player2 = PlayerRegistry.AllPlayers[0];
						// A client sits in the second seat, so the shared controller position is
						// moved there before cameras and players are placed from it.
						_playerControllerPos.position = _player2ControllerPos.position;
					}
					else if (PlayerRegistry.AllPlayers.Count > 1)
					{
						_player2 = PlayerRegistry.AllPlayers[1];
					}
				}
				_player.PlayerCamera.transform.position = _playerControllerPos.position;
				
				SetupPlayers();
				_wakeUpSequence = Timing.RunCoroutine(WakeUp());
			}
		}

		private void OnDestroy()
		{
			MultiplayerMng.RemoveListener<GameStateChangeGlobalEvent>(Listener_GameStateChangeGlobalEvent);
		}

		private void AssignPlayer()
		{
			_player = PlayerRegistry.LocalPlayer;
		}

		/// <summary>
		/// Called from Start and from EndGameSequence. For every player it clears the busy
		/// condition, makes them invincible and aims the camera at the seat target. It multiplies
		/// the current scale by 0.1, so a scale of 1 becomes 0.1 and repeat calls compound. Each
		/// player is then placed 10 units along world z from the controller position.
		/// </summary>
		void SetupPlayers()
		{
			foreach (var player in PlayerRegistry.AllPlayers)
			{
				player.Movement.IsBusy = default(Condition);
				player.Movement.IntroSceneSetup();
				// Make players invincible for the cutscene
				player.Statistics.Invincible = true;
				player.PlayerCamera.CameraMovement.SetCameraTarget(_sittingCameraTarget);
				// Reduce player size
				player.transform.localScale = player.transform.localScale * 0.1f;

                Vector3 playerPos = _playerControllerPos.position + new Vector3(0, 0, 10);
                player.transform.position = playerPos;
                player.transform.SetAsFirstSibling();
			}
		}

		void SetupControls()
		{
			CursorUtils.Visible = false;
			CursorUtils.LockState = CursorLockMode.Locked;

			GameTime.Instance.MilitaryTime = 23f;
			GameTime.Instance.Paused = false;

			_originalPixelLights = QualitySettings.pixelLightCount;
			QualitySettings.pixelLightCount = 10;
		}

		/// <summary>
		/// A skip only goes through LoadNewGame, which sends the state change; the teardown itself
		/// happens in the listener.
		/// </summary>
		void Update()
		{
			if (LevelLoader.IsLoadingScene() || _player == null)
			{
				return;
			}

			if (LevelLoader.IsPlayable() && Game.State == GameState.Loaded)
			{
				bool shouldSkip = false;

				// Skip with keyboard
				if (_player.Input.GetButtonShortPress(RewiredAction.UI_Escape) && _canSkipIntro)
				{
					shouldSkip = true;
				}

				if (shouldSkip)
				{
					LoadNewGame();
				}
			}
		}

		/// <summary>
		/// Back lights start off and are switched on in WakeUp.
		/// </summary>
		void SetupScene()
		{
			_jetEngine.pitch = 0.75f;
			_backLights.SetActive(false);
			_audioSource = GetComponent<AudioSource>();
		}

		public void SetupEndingScene()
		{
			_jetDamaged.SetActive(true);
			_jetComplete.SetActive(false);
		}

		/// <summary>
		/// Returns MEC's wait value for EndGameSequence, so a calling coroutine can yield return it
		/// to block until the replay ends.
		/// </summary>
		public float EndingSequence()
		{
			return Timing.WaitUntilDone(Timing.RunCoroutine(EndGameSequence()));
		}

		/// <summary>
		/// Replays the crash for every player with the same timings as LoosingAltitude and
		/// CrashImpactWater, but without the solid fade or the move into the water. It ends by
		/// stopping the light flicker and restoring gravity. A client first moves the controller
		/// position to the second seat, as in Start.
		/// </summary>
		IEnumerator<float> EndGameSequence()
		{
			_JetAmbience.Play();
			if (Game.Mode.IsClient())
			{
				_playerControllerPos.position = _player2ControllerPos.position;
			}
			SetupPlayers();

			// Both clips are played with PlayOneShot on one source, so they overlap rather than
			// queue.
			_audioSource.PlayOneShot(_beltWarning);
			_audioSource.PlayOneShot(_wakeAudio);

			foreach (var player in PlayerRegistry.AllPlayers)
			{
				player.PlayerCamera.transform.forward = _sittingCameraTarget.forward;
				player.PlayerCamera.MouseLook.transform.forward = _sittingCameraTarget.forward;
				var playerForward = player.transform.forward;
				playerForward.Normalize();
				player.PlayerCamera.MouseLook.ClampViewToPos(playerForward);
				player.PlayerCamera.MouseLook.ClampIntro = true;
				player.PlayerCamera.MouseLook.enabled = player.IsOwner;
				player.PlayerCamera.CameraMovement.SetCameraTarget(_sittingCameraTarget);
				player.Movement.IsBusy++;
			}

			_audioSource.PlayOneShot(_crashAudio);
			yield return Timing.WaitForSeconds(0.5f);

			// Explosions are parented to the scene container so they are destroyed with it.
			Instantiate(_explosion, _explosionPos.position, Quaternion.identity).transform.parent = _sceneContainer.transform;

			CameraSpeedEffect(-25, 0.2f);

			foreach (var player in PlayerRegistry.AllPlayers)
			{
				player.PlayerCamera.CameraMovement.ShakeCamera(1 * 0.2f, 1f);
			}

			yield return Timing.WaitForSeconds(0.2f);

			CameraSpeedEffect(25, 0.35f);

			_rubberDuckEasterEgg.SetActive(true);

			// Physics.gravity is global, so every rigidbody in the loaded scenes falls along this
			// vector until ResetGravity.
			ChangeGravity(new Vector3(-3, 3, 10));

			// CameraTiltEffect later tweens this z angle from 5 up to 45 while keeping x at -12.
			_sittingCameraTarget.localEulerAngles = new Vector3(-12, 0, 5);

			foreach (var player in PlayerRegistry.AllPlayers)
			{
				player.PlayerCamera.CameraMovement.ShakeCamera(1 * 19, 0.07f);
			}

			_toggleLightingSequence = Timing.RunCoroutine(ToggleLighting());

			yield return Timing.WaitForSeconds(9);

			CameraTiltEffect(45, 9);

			ChangeGravity(new Vector3(-9, 9, 1));

			yield return Timing.WaitForSeconds(6);

			AudioManager.GetAudioPlayer().Play2D(_endGameCrashAudio, AudioMixerChannel.FX);
			yield return Timing.WaitForSeconds(4);

			// Land
			foreach (var player in PlayerRegistry.AllPlayers)
			{
				player.Statistics.ApplyDamage(0, "");
				player.PlayerCamera.CameraMovement.ShakeCamera(1 * 1, 0.15f);
			}

			ChangeGravity(new Vector3(3, 0, -12));

			yield return Timing.WaitForSeconds(0.5f);

            // Transition back to flat center look

            float timer = 0f;
            // Each frame moves the target deltaTime*6 of the remaining way toward a point one unit
            // in front of the controller. At 60 fps that is 0.1 per frame, so after 0.5 s (about
            // 30 frames) roughly 0.9^30 ≈ 4% of the gap remains.
            while (timer < 0.5f)
            {
                _sittingCameraTarget.position = Vector3.Lerp(_sittingCameraTarget.position, _playerControllerPos.position + _playerControllerPos.forward, Time.deltaTime * 6);
                timer += Time.deltaTime;
                yield return 0f;
            }


            Timing.KillCoroutines(_toggleLightingSequence);
			ResetGravity();
			yield return 0;
		}

		/// <summary>
		/// First stage, for the local player only. It locks the view toward the seat target with
		/// mouse look off, plays the wake and belt sounds two seconds apart, then allows skipping.
		/// It hands mouse look back to the owner and starts LoosingAltitude about 5.5 s in (2 + 2 +
		/// 0.5 + 1).
		/// </summary>
		IEnumerator<float> WakeUp()
		{
			_JetAmbience.Play();

			_player.PlayerCamera.transform.forward = _sittingCameraTarget.forward;
			_player.PlayerCamera.MouseLook.transform.forward = _sittingCameraTarget.forward;
			var playerForward = _player.transform.forward;
			playerForward.Normalize();
			_player.PlayerCamera.MouseLook.ClampViewToPos(playerForward);
			_player.PlayerCamera.MouseLook.ClampIntro = true;
			_player.PlayerCamera.MouseLook.enabled = false;

			yield return Timing.WaitForSeconds(2);

			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 0.5f, 0.05f);

			_audioSource.PlayOneShot(_wakeAudio);

			yield return Timing.WaitForSeconds(2);

			_audioSource.PlayOneShot(_beltWarning);
			_canSkipIntro = true;

			yield return Timing.WaitForSeconds(0.5f);

			_player.PlayerCamera.MouseLook.enabled = _player.IsOwner;
			_backLight.intensity = 0;
			_backLights.SetActive(true);

			while (_backLight.intensity < 1)
			{
				_backLight.intensity += Time.deltaTime * 0.1f;
			}

			yield return Timing.WaitForSeconds(1);
			_loosingAltitudeSequence = Timing.RunCoroutine(LoosingAltitude());
		}

		/// <summary>
		/// Blocks movement, then after 8 s plays turbulence, the crash sound and an explosion, and
		/// swaps the intact jet for the damaged one. It starts the light flicker and leans gravity
		/// and camera over. About 30.7 s after starting (8+1+2+0.5+0.2+9+10) it hands off to
		/// CrashImpactWater.
		/// </summary>
		IEnumerator<float> LoosingAltitude()
		{
			// Back the player up a little
			_player.PlayerCamera.transform.position = _playerControllerPos.position;
			_player.PlayerCamera.CameraMovement.SetCameraTarget(_sittingCameraTarget);
			_player.Movement.IsBusy++;

			// Lose Altitude
			yield return Timing.WaitForSeconds(8);

			_randomTurbulence.Play();

			yield return Timing.WaitForSeconds(1);

			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 2.4f, 0.1f);

			yield return Timing.WaitForSeconds(2);

			_audioSource.PlayOneShot(_crashAudio);

			yield return Timing.WaitForSeconds(0.5f);

			Instantiate(_explosion, _explosionPos.position, Quaternion.identity).transform.parent = _sceneContainer.transform;

			CameraSpeedEffect(-25, 0.2f);

			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 0.2f, 1f);

			yield return Timing.WaitForSeconds(0.2f);

			CameraSpeedEffect(25, 0.35f);

			_jetDamaged.SetActive(true);
			_jetComplete.SetActive(false);

			ChangeGravity(new Vector3(-3, 3, 10));

			_sittingCameraTarget.localEulerAngles = new Vector3(-12, 0, 5);

			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 19, 0.07f);

			_toggleLightingSequence = Timing.RunCoroutine(ToggleLighting());

			yield return Timing.WaitForSeconds(9);

			CameraTiltEffect(45, 9);

			ChangeGravity(new Vector3(-9, 9, 1));

			yield return Timing.WaitForSeconds(10);

			_crashImpactWaterSequence = Timing.RunCoroutine(CrashImpactWater());
		}

		/// <summary>
		/// Shakes on impact and flips gravity, then fades to solid after 0.5 s and eases the seat
		/// target back to centre. It waits 3 s behind the fade before LandedInWater moves the
		/// player.
		/// </summary>
		IEnumerator<float> CrashImpactWater()
		{
			// Land
			_player.Statistics.ApplyDamage(0, "");
			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 1, 0.15f);

			ChangeGravity(new Vector3(3, 0, -12));

			yield return Timing.WaitForSeconds(0.5f);

			Fader.Instance.FadeOut(0.3f, FadeMode.Solid);


            // Transition back to flat center look
            float timer = 0f;
            // Same easing as in EndGameSequence.
            while (timer < 0.5f)
            {
                _sittingCameraTarget.position = Vector3.Lerp(_sittingCameraTarget.position, _playerControllerPos.position + _playerControllerPos.forward, Time.deltaTime * 6);
                timer += Time.deltaTime;
                yield return 0f;
            }


            yield return Timing.WaitForSeconds(3);
			_landedInWaterSequence = Timing.RunCoroutine(LandedInWater());
		}

		/// <summary>
		/// Runs behind the fade: it stops the flicker, restores scale, moves the local player to
		/// the crash position and swaps in the crashed jet, then fades in over 2 s. Clearing the
		/// busy condition returns control, background explosions start, and the tutorial flag is
		/// set. It then polls each frame until the local player is within 3 units of (-6.7, 0,
		/// 1.78), and starts EndScene.
		/// </summary>
		IEnumerator<float> LandedInWater()
		{
			Timing.KillCoroutines(_toggleLightingSequence);

			// We are in the water
			_player.transform.gameObject.SetActive(true);
			_player.transform.position = _playerCrashPosition.position;
			_player.PlayerCamera.MouseLook.enabled = false;
			_player.PlayerCamera.CameraMovement.ResetCameraTarget();
			// Sets scale to 1 outright rather than undoing the 0.1 factor.
			_player.transform.localScale = Vector3.one;

			if (_player2.IsValid())
			{
				_player2.transform.gameObject.SetActive(true);
				_player2.transform.localScale = Vector3.one;
			}

			ResetGravity();
			_jetNonCrashed.SetActive(false);
			_jetCrashed.SetActive(true);
			yield return Fader.Instance.FadeIn_Async(2f);

			_player.Movement.IsBusy = default(Condition);
			_player.PlayerCamera.MouseLook.enabled = _player.IsOwner;
			_player.PlayerCamera.MouseLook.ClampIntro = false;
			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 1, 0.05f);

			_landingCrashExplosionsSequence = Timing.RunCoroutine(LandedCrashExplosions());
            Singleton<PrivateJetTutorial>.Instance.FindLifeRaft = true;
            // Random x offset into Perlin noise, so the flicker pattern differs from run to run.
            float random = UnityEngine.Random.Range(0f, Int32.MaxValue);
			bool playerNearRaft = false;

			while (!playerNearRaft)
			{
				playerNearRaft = Vector3.Distance(_player.transform.position, new Vector3(-6.7f, 0f, 1.78f)) < 3f;

				foreach (Transform s in _underwaterProps)
				{
					s.Rotate(new Vector3(16f * Time.deltaTime, 8f * Time.deltaTime, 0f), Space.Self);
				}

				if (_player.Movement.InWater)
				{
					// The engine's low-pass filter is on while the player is in water and not
					// floating; out of water it keeps its last state.
					_jetEngine.GetComponent<AudioLowPassFilter>().enabled = _player.Movement.isFloating == false;
				}

				// Lerp(0, 1, noise) clamps the noise to 0..1; the monitor shows while it is above
				// 0.5.
				float noise = Mathf.PerlinNoise(random, Time.time * 2f);
				float noise2 = Mathf.Lerp(0, 1, noise);
				_crashedMonitor.SetActive(noise2 > 0.5f);

				yield return 0f;
			}

			_endSceneSequence = Timing.RunCoroutine(EndScene());
		}

		/// <summary>
		/// Runs until killed. It waits 5 to 14 whole seconds (the int overload excludes 15), then
		/// spawns an explosion at a random entry of explosionPositions, which therefore needs at
		/// least one entry.
		/// </summary>
		IEnumerator<float> LandedCrashExplosions()
		{
			while(true)
			{
				yield return Timing.WaitForSeconds(UnityEngine.Random.Range(5, 15));
				GameObject explosionInstance = Instantiate(explosion, explosionPositions[UnityEngine.Random.Range(0, explosionPositions.Length)].transform.position, Quaternion.identity);
				explosionInstance.transform.parent = _sceneContainer.transform;
				_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 1.5f, 0.015f);
			}
		}

		/// <summary>
		/// Blocks movement and mouse look, spawns the final explosion, stops the engine and fades
		/// out over 0.25 s. It lowers AudioListener.volume by 0.25 per second, so from 1 it reaches
		/// 0 after about 4 s. A second later it stores the completion flag in PlayerPrefs and
		/// requests the next scene.
		/// </summary>
		IEnumerator<float> EndScene()
		{
			_player.Movement.IsBusy++;
			_player.PlayerCamera.MouseLook.enabled = false;
			_player.PlayerCamera.CameraMovement.ShakeCamera(1 * 1, 0.5f);

			CameraSpeedEffect(25, 0.2f);

			// Final explosion loud sound
			GameObject e1 = Instantiate(explosion, _finalExplosionPos.position, Quaternion.identity);
			e1.transform.parent = _sceneContainer.transform;
			_jetEngine.Stop();

			yield return Timing.WaitForSeconds(0.3f);

			// Explode players
			_player.Statistics.ApplyDamage(0, "");

			Fader.Instance.FadeOut(0.25f, FadeMode.Solid);

			while (AudioListener.volume > 0f)
			{
				AudioListener.volume -= 0.25f * Time.deltaTime;
				yield return 0f;
			}

			yield return Timing.WaitForSeconds(1);

			PlayerPrefs.SetInt("Completed_Tutorial", 1);

			LoadNewGame();
		}

		/// <summary>
		/// Tweens the main camera's field of view from its current value by fov. A -25 then +25
		/// pair returns to the start once the first tween has finished, for example 60 to 35 to 60.
		/// </summary>
		void CameraSpeedEffect(float fov, float duration)
		{
			LeanTween.value(gameObject, UpdateCameraSpeedEffect, Camera.main.fieldOfView, Camera.main.fieldOfView + fov, duration);
		}

		void UpdateCameraSpeedEffect(float fov)
		{
			Camera.main.fieldOfView = fov;
		}

		/// <summary>
		/// Tweens the seat target's z angle from its current value to maxTilt; each step rewrites x
		/// as -12 and y as 0, and the callback's argument is the current tweened angle.
		/// </summary>
		void CameraTiltEffect(float maxTilt, float duration)
		{
			LeanTween.value(gameObject, UpdateCameraTiltEffect, _sittingCameraTarget.localEulerAngles.z, maxTilt, duration);
		}

		void UpdateCameraTiltEffect(float maxTilt)
		{
			_sittingCameraTarget.localEulerAngles = new Vector3(-12, 0, maxTilt);
		}

		/// <summary>
		/// Runs until killed, switching the back lights and monitor together: on while time-driven
		/// Perlin noise, clamped to 0..1, exceeds 0.5.
		/// </summary>
		IEnumerator<float> ToggleLighting()
		{
			float rndNumber = UnityEngine.Random.Range(0f, Int32.MaxValue);

			while (true)
			{
				float noise = Mathf.PerlinNoise(rndNumber, Time.time * 3);
				float noise2 = Mathf.Lerp(0, 1, noise);
				_backLights.SetActive(noise2 > 0.5f);
				_monitor.SetActive(noise2 > 0.5f);
				yield return 0f;
			}
		}

		void ChangeGravity(Vector3 value)
		{
			Physics.gravity = value;
		}

		/// <summary>
		/// Restores gravity to -9.81 on y; called at the end of both crash paths and in
		/// LoadNewGame_Sequence.
		/// </summary>
		void ResetGravity()
		{
			ChangeGravity(new Vector3(0, -9.81f, 0));
		}

		/// <summary>
		/// Only sends a change from the current state to LoadingNextScene; teardown starts when the
		/// listener receives it.
		/// </summary>
		void LoadNewGame()
		{
			MultiplayerMng.SendGameStateChangeGlobalEvent(Game.State, GameState.LoadingNextScene);
		}

		/// <summary>
		/// Acts only on a Loaded to LoadingNextScene transition; any other state change is ignored.
		/// </summary>
		void Listener_GameStateChangeGlobalEvent(GameStateChangeGlobalEvent evnt)
		{
			if (evnt.FromState == (int)GameState.Loaded &&
				evnt.ToState == (int)GameState.LoadingNextScene)
			{
				MultiplayerMng.Log($"Listener_GameStateChangeGlobalEvent From {((GameState)evnt.FromState)} To {((GameState)evnt.ToState)}");
				Timing.RunCoroutine(LoadNewGame_Sequence());
			}
		}

		/// <summary>
		/// Kills every stage handle, saves the world, destroys the scene container and waits for
		/// players to unspawn. It then restores gravity and pixel lights, sets LoadingNextScene and
		/// blacks the screen at once. The home base scene is loaded additively through a
		/// MainMenuPresenter if one is found; without one, no scene is loaded here.
		/// </summary>
		IEnumerator<float> LoadNewGame_Sequence()
		{
			Timing.KillCoroutines(_wakeUpSequence);
			Timing.KillCoroutines(_loosingAltitudeSequence);
			Timing.KillCoroutines(_toggleLightingSequence);
			Timing.KillCoroutines(_crashImpactWaterSequence);
			Timing.KillCoroutines(_landedInWaterSequence);
			Timing.KillCoroutines(_landingCrashExplosionsSequence);
			Timing.KillCoroutines(_endSceneSequence);

			PlayerUtilities.SetPlayerBundlesActive(false);
			// The new game's world is saved, so the next scene loads it (as a loaded game); the players'
			// bodies (in the flight's seat, at cabin size) are left out, so they stay where the next
			// scene puts them: at the raft.
			SaveManager.Save(Game.Mode, SaveManager.Save(Game.Mode, false).Clear(new[] { "Persistent/PlayerRegistry/#0/Movement", "Persistent/PlayerRegistry/#1/Movement" }));
			_sceneContainer.AddComponent<DestroyPlayersOnDestroy>();
			PrinelixTeam.Destroy(_sceneContainer);
			yield return PrinelixTiming.WaitForPlayersToUnspawn();

			ResetGravity();
			QualitySettings.pixelLightCount = _originalPixelLights;
			PrinelixTeam.Destroy(_sceneContainer);

			Game.State = GameState.LoadingNextScene;
			Fader.Instance.FadeOut(0);

			FindObjectOfType<Prinelix.UI.MainMenuPresenter>()?.LoadLevel((int)SceneIndex.HomebaseV2, LoadSceneMode.Additive);
		}
	}
	/// <summary>
	/// Uses a Unity coroutine rather than MEC: it polls each frame until LandedInWater sets
	/// FindLifeRaft, waits 4 s, then raises an immediate checklist notification with one objective.
	/// </summary>
	public class PrivateJetTutorial : Singleton<PrivateJetTutorial>
	{
		public bool FindLifeRaft;

		IEnumerator Start()
		{
			while (!FindLifeRaft)
			{
				yield return null;
			}

			yield return new WaitForSeconds(4);

			LocalizedNotification notif = new LocalizedNotification(new Prinelix.UI.Notification()) { Priority = Prinelix.UI.NotificationPriority.Immediate, Duration = -1};
			notif.TitleText.SetTerm("NOTIFICATION_OBJECTIVE_NEW_OBJECTIVES_TITLE");
			LocalizedObjective objective = new LocalizedObjective(new Objective(1));
			objective.DescriptionText.SetTerm("INTRO_OBJECTIVE_GET_TO_LIFERAFT_DESC");
			ChecklistNotification checkNotif = new ChecklistNotification(notif);
			checkNotif.SetObjectives(new ObjectiveBase[] { objective });
			checkNotif.Raise();
		}
	}
}
