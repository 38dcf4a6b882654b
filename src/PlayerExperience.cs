/*
 * Routes ExperienceEvent messages addressed to this player to the matching replicated PlayerSkills
 * method.
 */
using Prinelix;
using Prinelix.Events;
using UnityEngine;

public class PlayerExperience : MonoBehaviour
{
	private Prinelix.IPlayer _player;

	public void SetPlayer(Prinelix.IPlayer player)
	{
		_player = player;
	}

	private void Start()
	{
		// Listening starts in Start, so events raised before then are not received.
		Prinelix.Events.EventManager.AddListener<Prinelix.ExperienceEvent>(EventManager_AddExperience);
	}

	private void OnDestroy()
	{
		Prinelix.Events.EventManager.RemoveListener<Prinelix.ExperienceEvent>(EventManager_AddExperience);
	}

	private void EventManager_AddExperience(Prinelix.ExperienceEvent Ee)
	{
		// Events carry a player Id; those for other players are ignored.
		if (_player.Id != Ee.Id)
		{
			return;
		}
		// Hunting, cooking and physical pass ExpSource, while harvesting and craftsmanship pass
		// CustomExp.
		if (Ee.Skill == Prinelix.PlayerSkills.Skills.HUNTING)
		{
			this._player?.PlayerSkills.ReplicatedAddHunting(Ee.ExpSource);
		}
		if (Ee.Skill == Prinelix.PlayerSkills.Skills.COOKING)
		{
			this._player?.PlayerSkills.ReplicatedAddCooking(Ee.ExpSource);
		}
		if (Ee.Skill == Prinelix.PlayerSkills.Skills.PHYSICAL)
		{
			this._player?.PlayerSkills.ReplicatedAddPhysical(Ee.ExpSource);
		}
		if (Ee.Skill == Prinelix.PlayerSkills.Skills.HARVESTING)
		{
			this._player?.PlayerSkills.ReplicatedAddHarvesting(Ee.CustomExp);
		}
		if (Ee.Skill == Prinelix.PlayerSkills.Skills.CRAFTSMANSHIP)
		{
			this._player?.PlayerSkills.ReplicatedAddCraftsmanship(Ee.CustomExp);
		}
	}
}
