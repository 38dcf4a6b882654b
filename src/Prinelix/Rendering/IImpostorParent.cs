/*
 * Impostor mode and scope enums, plus the contract for an object that owns an impostor, its pose
 * and its renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Rendering
{
	public enum ImpostorMode
	{
		Static,
		Dynamic
	}

	/// <summary>
	/// Flag values combine bitwise: All is Local | Terrain = 2 | 4 = 6, so it leaves out Manual
	/// (1).
	/// </summary>
	[Flags]
	public enum ImposterScope
	{
		None = 0,
		Manual = 1 << 0,
		Local = 1 << 1,
		Terrain = 1 << 2,
		All = Local | Terrain
	}

	public interface IImpostorParent
	{
		/// <summary>
		/// The lowercase name lets a Unity Component satisfy this member with its inherited
		/// gameObject property.
		/// </summary>
		GameObject gameObject { get; }

		int Id { get; }
		ImpostorMode Mode { get; }
		ImposterScope Scope { get; }
		Vector3 Position { get; }
		Quaternion Rotation { get; }
		ImpostorBase Impostor { get; }
		IList<Renderer> Renderables { get; }
	}
}
