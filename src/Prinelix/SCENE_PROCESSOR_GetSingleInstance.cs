/*
 * Marker attribute, carrying no data, allowed only on fields.
 */
using System;
using UnityEngine;

namespace Prinelix
{
	[AttributeUsage( AttributeTargets.Field)]
	public class SCENE_PROCESSOR_GetSingleInstance : Attribute
	{
		public SCENE_PROCESSOR_GetSingleInstance() {}
	}
}
