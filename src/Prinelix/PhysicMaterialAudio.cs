/*
 * Serializable pairing of a physic material with the clips used when that material is hit.
 */
using System;
using UnityEngine;
namespace Prinelix
{
	[Serializable]
	public class PhysicMaterialAudio
	{
		public PhysicMaterial Material;

		public AudioClip[] Clips;
	}
}
