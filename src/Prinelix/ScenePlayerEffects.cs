/*
 * Base classes for scene behaviours that save and load state as a JObject, one adding an effect
 * name.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
	public abstract class SaveableBehaviour : MonoBehaviour, ISaveable
	{
		public abstract JObject Save();
		public abstract void Load(JObject data);
	}

	public abstract class ScenePlayerEffect : SaveableBehaviour, IPlayerEffect
	{
		public abstract string Name { get; }
	}
}
