/*
 * Activates a target object, tweens a rect's x and y scale from 0 to 1 over 0.15 s in scaled time,
 * and plays a clip in 2D on the master channel. Hiding only deactivates the object.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
 public class UVideoScreenViewAdapter : MonoBehaviour
 {
  [SerializeField]
  GameObject _gameObject;
  [SerializeField]
  RectTransform _temp;
  [SerializeField]
  AudioClip _tempClip;

  public void Show()
  {
   _gameObject.SetActive(true);
   LeanTween.value(gameObject, SetScale, 0f, 1f, 0.15f);
   AudioManager.GetAudioPlayer().Play2D(_tempClip, AudioMixerChannel.Master, AudioPlayMode.Single);
  }

  public void Hide()
  {
   _gameObject.SetActive(false);
  }

  void SetScale(float value)
  {
   _temp.localScale = new Vector3(value, value, 1f);
  }
 }
}
