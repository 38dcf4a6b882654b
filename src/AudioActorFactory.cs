/*
 * Keeps one pool per actor type behind a static Instance. Create pops a pooled actor or builds a
 * new one, resets its pitch and volume and records it as active. Pool stops it, clears its clip
 * and moves it back onto the stack. Dispose disposes every active and pooled actor, empties both
 * collections, and is also reached from a finalizer object that the instance holds.
 */
using System;
using System.Collections.Generic;
using Prinelix;
using UnityEngine;

public class AudioActorFactory<TAudioActor> : IDisposable where TAudioActor : AudioActor
{
	public static AudioActorFactory<TAudioActor> Instance { get; } = new AudioActorFactory<TAudioActor>();

	private readonly AudioActorFactoryFinalizer _finalizer = new AudioActorFactoryFinalizer();

	private readonly Stack<TAudioActor> _actorPool = new Stack<TAudioActor>();

	private readonly List<TAudioActor> _activeActors = new List<TAudioActor>();

	private sealed class AudioActorFactoryFinalizer
	{
		/// <summary>
		/// Runs when the garbage collector finalizes the instance's finalizer field, so actors
		/// still held by the factory get disposed then.
		/// </summary>
		~AudioActorFactoryFinalizer()
		{
			AudioActorFactory<TAudioActor>.Dispose();
		}
	}

	public static IList<TAudioActor> GetActiveActors()
	{
		return Instance?._activeActors;
	}

	public static TAudioActor Create()
	{
		return Instance?.Pop() ?? null;
	}

	public static void Pool(TAudioActor audioActor)
	{
		Instance?.Pool_(audioActor);
	}

	public static void Dispose()
	{
		((IDisposable)Instance)?.Dispose();
	}

	private TAudioActor Create_()
	{
		// Each new actor owns its own GameObject, with play-on-awake and doppler turned off.
		AudioSource source = new GameObject("Audio Source").AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.dopplerLevel = 0f;
		// Activator picks a constructor matching the one source argument, so TAudioActor needs a
		// public constructor that accepts this source.
		return (TAudioActor)Activator.CreateInstance(typeof(TAudioActor), new object[] { new UAudioSource(source) });
	}

	private TAudioActor Pop()
	{
		// A reused actor may carry pitch and volume from its last use, hence the reset to 1 below.
		TAudioActor actor = ((_actorPool.Count <= 0) ? Create_() : _actorPool.Pop());
		actor.Source.Pitch = 1f;
		actor.Source.Volume = 1f;
		_activeActors.Add(actor);
		return actor;
	}

	public void Pool_(TAudioActor audioActor)
	{
		// Stopping and clearing the clip first means a pooled actor never keeps playing or holding
		// a clip while it waits on the stack.
		audioActor.Source.Stop();
		audioActor.Source.Clip = null;
		_activeActors.Remove(audioActor);
		_actorPool.Push(audioActor);
	}

	void IDisposable.Dispose()
	{
		foreach (TAudioActor activeActor in _activeActors)
		{
			activeActor.Dispose();
		}
		foreach (TAudioActor item in _actorPool)
		{
			item.Dispose();
		}
		_activeActors.Clear();
		_actorPool.Clear();
	}

	public override string ToString()
	{
		return $"AudioActors ({typeof(TAudioActor)}):\nPooled: {_actorPool.Count}\nActive: {_activeActors.Count}\n";
	}
}
