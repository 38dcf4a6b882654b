/*
 * Culls bounds against two cameras' frustums: the main camera and a caching camera. Update
 * rebuilds both six-plane arrays from each camera's projection matrix times its world-to-camera
 * matrix. It must run before IsVisible or IsVisibleInCache each frame, since those tests read
 * whatever planes were last stored. Both tests reuse the same arrays on every call.
 */
using Prinelix.Utilities;
using UnityEngine;

public class ImpostorCameraData : IImpostorCameraData
{
	public Camera Camera => _camera;
	public Camera CachingCamera => _cachingCamera;
	private readonly Camera _camera;
	private readonly Camera _cachingCamera;
	
	public Plane[] CameraPlanes { get; } = new Plane[6];
	public Plane[] CachingCameraPlanes { get; } = new Plane[6];

	public ImpostorCameraData(Camera camera, Camera cachingCamera)
	{
		_camera = camera;
		_cachingCamera = cachingCamera;
	}
	public void Update()
	{
		PrinelixGeometryUtility.CalculateFrustumPlanes(CameraPlanes, Camera.projectionMatrix * Camera.worldToCameraMatrix);
		PrinelixGeometryUtility.CalculateFrustumPlanes(CachingCameraPlanes, CachingCamera.projectionMatrix * CachingCamera.worldToCameraMatrix);
	}

	public bool IsVisible(Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(CameraPlanes, bounds);
	}

	public bool IsVisibleInCache(Bounds bounds)
	{
		return GeometryUtility.TestPlanesAABB(CachingCameraPlanes, bounds);
	}
}
