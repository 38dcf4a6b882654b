/*
 * Two PropertyAttribute markers for fields; BitMaskAttribute also stores the Type it is given.
 */
using System;
using UnityEngine;

public class BitMaskAttribute : PropertyAttribute
{
	public Type propType;

	public BitMaskAttribute(Type aType)
	{
		propType = aType;
	}
}

public class EulerAnglesAttribute : PropertyAttribute
{
	public EulerAnglesAttribute()
	{
	}
}
