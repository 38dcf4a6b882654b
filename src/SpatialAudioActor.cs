/*
 * Extends AudioActor with a settable target Transform and an overridable Update that takes a
 * listener and its distance.
 */
using Prinelix;
using UnityEngine;

public class SpatialDelegate {

}
public class SpatialAudioActor : AudioActor
{
	public Transform Target { get; set; }

	public SpatialAudioActor(IAudioSource source)
		: base(source)
	{
	}

	public virtual void Update(int listener, float distanceFromListener)
	{
	}
}
