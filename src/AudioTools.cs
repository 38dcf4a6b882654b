/*
 * Rebinds an AudioSource's mixer group to the first group with the same name in the live
 * AudioManager's mixer, changing nothing when the source, group, manager or match is missing.
 */
using UnityEngine;
public static class AudioTools
{
	public static void FixMixerGroups(AudioSource audioSource)
	{
		if (audioSource == null) return;
		if (audioSource.outputAudioMixerGroup == null) return;

		AudioManager audioManager = AudioManager.GetAudioPlayer() as AudioManager;

		if (audioManager == null) return;

		var mixerGroup = audioManager.AudioMixer.FindMatchingGroups(audioSource.outputAudioMixerGroup.name);

		if (mixerGroup == null || mixerGroup.Length == 0) return;

		audioSource.outputAudioMixerGroup = mixerGroup[0];
	}
}
