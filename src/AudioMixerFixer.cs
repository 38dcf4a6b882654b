/*
 * On Awake, in the editor and in play, passes every child AudioSource, inactive ones included, to
 * AudioTools.FixMixerGroups.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AudioMixerFixer : MonoBehaviour
{
	private void Awake()
	{
		AudioSource[] componentsInChildren = transform.GetComponentsInChildren<AudioSource>(true);
		foreach (AudioSource source in componentsInChildren)
		{
			AudioTools.FixMixerGroups(source);
		}
	}
}
