/*
 * Assembles a test raft at startup: a base placed at the builder's position, a floor snapped to
 * the base's "FloorConnector", then a sail, a motor and an anchor snapped to named connectors on
 * that floor. Each piece is instantiated, given its SnappedConnector, moved and rotated to that
 * connector, then placed, and the next lookup reads connectors from a piece that is already
 * placed.
 */
using System.Linq;
using Prinelix.Crafting;
using UnityEngine;

namespace Prinelix.Testing
{
	public class RaftBuilder : MonoBehaviour
	{
		public Construction_RAFT BasePrefab;

		public Construction_RAFT FloorPrefab;

		public Constructing_SAIL SailPrefab;

		public Constructing_VEHICLE RudderPrefab;

		public Constructing_BOAT_MOTOR MotorPrefab;

		public Constructing_ANCHOR AnchorPrefab;

		private void Start()
		{
			Construction_RAFT construction_RAFT = Object.Instantiate(BasePrefab, base.transform.position, Quaternion.identity);
			construction_RAFT.Place();
			Construction_RAFT construction_RAFT2 = Object.Instantiate(FloorPrefab);
			// Connectors are matched by exact name; FirstOrDefault yields null when none matches,
			// and the transform access on the next line would then throw.
			construction_RAFT2.SnappedConnector = construction_RAFT.MyConnectors.FirstOrDefault((Connector connector) => connector.name == "FloorConnector");
			construction_RAFT2.transform.position = construction_RAFT2.SnappedConnector.transform.position;
			construction_RAFT2.transform.rotation = construction_RAFT2.SnappedConnector.transform.rotation;
			construction_RAFT2.Place();
			Constructing_SAIL constructing_SAIL = Object.Instantiate(SailPrefab);
			constructing_SAIL.SnappedConnector = construction_RAFT2.MyConnectors.FirstOrDefault((Connector connector) => connector.name == "VehicleConnector_Mast");
			constructing_SAIL.transform.position = constructing_SAIL.SnappedConnector.transform.position;
			constructing_SAIL.transform.rotation = constructing_SAIL.SnappedConnector.transform.rotation;
			constructing_SAIL.Place();
			Constructing_BOAT_MOTOR constructing_BOAT_MOTOR = Object.Instantiate(MotorPrefab);
			// Motor and anchor share the motor mount, taking its bottom and top connectors
			// respectively.
			constructing_BOAT_MOTOR.SnappedConnector = construction_RAFT2.MyConnectors.FirstOrDefault((Connector connector) => connector.name == "VehicleConnector_Motor_Bottom");
			constructing_BOAT_MOTOR.transform.position = constructing_BOAT_MOTOR.SnappedConnector.transform.position;
			constructing_BOAT_MOTOR.transform.rotation = constructing_BOAT_MOTOR.SnappedConnector.transform.rotation;
			constructing_BOAT_MOTOR.Place();
			Constructing_ANCHOR constructing_ANCHOR = Object.Instantiate(AnchorPrefab);
			constructing_ANCHOR.SnappedConnector = construction_RAFT2.MyConnectors.FirstOrDefault((Connector connector) => connector.name == "VehicleConnector_Motor_Top");
			constructing_ANCHOR.transform.position = constructing_ANCHOR.SnappedConnector.transform.position;
			constructing_ANCHOR.transform.rotation = constructing_ANCHOR.SnappedConnector.transform.rotation;
			constructing_ANCHOR.Place();
		}
	}
}
