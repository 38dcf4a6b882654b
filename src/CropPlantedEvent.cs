/*
 * Event holding the world position and plant type of a newly planted crop; both are fixed at
 * construction.
 */
using Prinelix;
using Prinelix.Events;
using UnityEngine;

public class CropPlantedEvent : IEvent
{
	Vector3 _position;
	PlantType _plantType;
	public Vector3 Position => _position;
	public PlantType PlantType => _plantType;

	public CropPlantedEvent(Vector3 position, PlantType plantType)
	{
		_position = position;
		_plantType = plantType;
	}
}
