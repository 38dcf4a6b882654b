/*
 * Serializable record tying a render texture to its owning impostor.
 */
using System;
using Prinelix.Rendering;
using UnityEngine;

[Serializable]
public class ImposterTexture
{
	public int size;
	public RenderTexture texture;
	public DynamicImpostor owner;
	public int x;
	public int y;
	public int h;
	public int w;
	public int createdTime;
	public int lastUsedTime;

	public float getMemoryAmount()
	{
		// Megabytes as 12 times size squared over 2^20; size 1024 gives 12.
		return (12 * ((size * size) / 1048576.0f));
	}
}
