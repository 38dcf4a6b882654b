/*
 * Camera data that skips culling: Update does nothing and both visibility checks treat every
 * bounds as visible.
 */
using UnityEngine;

public class AlwaysCameraData : IImpostorCameraData
{
	public Camera Camera => _camera;
	private readonly Camera _camera;
	
	public AlwaysCameraData(Camera camera)
	{
		_camera = camera;
	}
	
	public void Update()
	{
	}

	public bool IsVisible(Bounds bounds)
	{
		return true;
	}

	public bool IsVisibleInCache(Bounds bounds)
	{
		return true;
	}
}
