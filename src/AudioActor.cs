/*
 * Wraps an IAudioSource under a handle numbered from a static counter shared by all actors, and
 * sets spatial blend and pan to zero when it is built. Dispose stops the source and empties the
 * handle, after which Source returns NullAudioSource.Instance.
 */
using Prinelix;
using UnityEngine;

public class AudioActor
{
	private static int _actors;

	private static int _i;

	private IAudioSource _source;

	public IAudioSource Source
	{
		get
		{
			if (!Handle.IsValid())
			{
				return NullAudioSource.Instance;
			}
			return _source;
		}
		private set
		{
			_source = value;
		}
	}

	public AudioActorHandle Handle { get; private set; }

	public Vector3 Position { get; set; }

	public AudioActor(IAudioSource source)
	{
		Source = source;
		Source.SpatialBlend = 0f;
		Source.Pan = 0f;
		Handle = new AudioActorHandle(++_i);
		_actors++;
	}

	public void Dispose()
	{
		if (Handle.IsValid())
		{
			_actors--;
			// Once no live actor remains, numbering restarts, so the next actor gets handle 1
			// again.
			if (_actors == 0)
			{
				_i = 0;
			}
			Source.Stop();
			Source.Clip = null;
			Source = null;
			Handle = AudioActorHandle.Empty;
		}
	}
}
