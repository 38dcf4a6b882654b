/*
 * Tracks one player's progress toward platform achievements and unlocks them through the
 * achievements handler. SetPlayer keeps only the owning player (or player 0 offline) and, in
 * Survival or Sandbox, subscribes to crafting, eating, day, zone and EventManager events; handlers
 * update counters and call DoAchievement when a threshold is met. DoAchievement skips non-owners
 * and already earned entries, refuses when AchievementTools reports cheating, and records the flag
 * in _achieved before unlocking. Counters and flags persist through Save and Load, and Load
 * re-sends every saved unlock straight to the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.AccountServices;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Obfuscated.Users;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Renmelia;
using UnityEngine;

public class Achievements : MonoBehaviour, INeedPlayerComponent, ISaveable
{
	private Prinelix.IPlayer _player;

	private bool _usedLoom;

	private bool _usedCompass;

	/// <summary>
	/// Days since the last island hop; advanced in GameTime_DayTick and reset in
	/// EventManager_AddStatsEvent.
	/// </summary>
	private int _daysWithoutHop;

	/// <summary>
	/// Days since fish-provenance meat was eaten; reset in Statistics_Ate.
	/// </summary>
	private int _daysWithoutFish;

	/// <summary>
	/// Days since any meat was eaten; reset in Statistics_Ate.
	/// </summary>
	private int _daysWithoutMeat;

	private int _toolsCrafted;

	private int _missionTrophiesCrafted;

	private int _corrugatedFurnitureCrafted;

	private int _sheltersScavenged;

	private int _pilesCrafted;

	/// <summary>
	/// Earned flags indexed by the EAchievement integer value, sized in Awake.
	/// </summary>
	private bool[] _achieved;

	private const int FISH_ARE_FRIENDS_GOAL = 10;

	private const int VEGETARIAN_GOAL = 10;

	private const int ISLAND_HERMIT_GOAL = 10;

	private const int DAY_10_GOAL = 10;

	private const int DAY_20_GOAL = 20;

	private const int DAY_50_GOAL = 50;

	private const int DAY_100_GOAL = 100;

	private const int FISHING_SEASON_OPEN_GOAL = 1;

	private const int SEA_HARVEST_GOAL = 10;

	private const int ISLAND_HOPPER_GOAL = 1;

	private const int ANOTHER_DAY_SHORE_GOAL = 5;

	private const int COLUMBUS_GOAL = 10;

	private const int WORKING_WITH_HANDS_GOAL = 20;

	private const int LEAN_MEAN_CRAFTING_GOAL = 40;

	private const int CALL_ME_AHAB_GOAL = 3;

	private const int INDUSTRIAL_FASHION_GOAL = 10;

	private const int THIS_SPARKS_JOY_GOAL = 100;

	Prinelix.IPlayer INeedPlayerComponent.Player => _player;

	private bool GetAchieved(Prinelix.AccountServices.EAchievement ach)
	{
		int index = (int)ach;
		// Indices of 0 or less, or at or past the array length, read as false instead of throwing.
		if (index > 0 && index < _achieved.Length)
		{
			return _achieved[index];
		}
		return false;
	}

	private void SetAchieved(Prinelix.AccountServices.EAchievement ach, bool value)
	{
		int index = (int)ach;
		// Writes outside 1 to Length-1 are dropped without error.
		if (index > 0 && index < _achieved.Length)
		{
			_achieved[index] = value;
		}
	}

	private void Awake()
	{
		// One slot per enum name; an achievement's slot is its integer value.
		int count = Enum.GetNames(typeof(Prinelix.AccountServices.EAchievement)).Length;
		_achieved = new bool[count];
	}

	public void SetPlayer(Prinelix.IPlayer player)
	{
		// Non-owners in multiplayer, and any player other than Id 0 offline, get a disabled
		// component that never subscribes; Load also returns early for them.
		if ((Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode) && !player.IsOwner) || (!Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode) && player.Id != 0))
		{
			base.enabled = false;
			return;
		}
		_player = player;
		// Handlers are attached only in Survival or Sandbox, so no other state awards anything
		// from here.
		if (Prinelix.Game.State == GameState.Survival || Prinelix.Game.State == GameState.Sandbox)
		{
			_player.Crafter.Crafted += Crafter_Crafted;
			_player.Statistics.Ate += Statistics_Ate;
			_player.Statistics.PlayerEffectApplied += Statistics_PlayerEffectApplied;
			(Prinelix.Singleton<GameTime>.Instance).DayTick += GameTime_DayTick;
			(Prinelix.Tutorial.Instance).Completed += Tutorial_Completed;
			(Prinelix.Singleton<StrandedWorld>.Instance).ZoneEvents.CampFirePlaced += ZoneEvents_CampFirePlaced;
			(Prinelix.Singleton<StrandedWorld>.Instance).ZoneEvents.CropPlanted += ZoneEvents_CropPlanted;
			Prinelix.Events.EventManager.AddListener<Prinelix.Obfuscated.Users.AddStatsEvent>(EventManager_AddStatsEvent);
			Prinelix.Events.EventManager.AddListener<ScavengedShelterEvent>(EventManager_ScavengedShelterEvent);
			Prinelix.Events.EventManager.AddListener<Prinelix.AccountServices.AchievementUnlockEvent>(EventManager_AchievementUnlock);
			Prinelix.Events.EventManager.AddListener<CompletedEndGameEvent>(EventManager_CompletedEndGameEvent);
		}
	}

	private void OnDestroy()
	{
		Prinelix.Events.EventManager.RemoveListener<Prinelix.Obfuscated.Users.AddStatsEvent>(EventManager_AddStatsEvent);
		Prinelix.Events.EventManager.RemoveListener<ScavengedShelterEvent>(EventManager_ScavengedShelterEvent);
		Prinelix.Events.EventManager.RemoveListener<Prinelix.AccountServices.AchievementUnlockEvent>(EventManager_AchievementUnlock);
		Prinelix.Events.EventManager.RemoveListener<CompletedEndGameEvent>(EventManager_CompletedEndGameEvent);
	}

	private void EventManager_AchievementUnlock(Prinelix.AccountServices.AchievementUnlockEvent e)
	{
		// Unlock events raised anywhere, including by AwardEndGameAchievement, pass through
		// DoAchievement so the ownership, duplicate and cheat checks apply.
		DoAchievement(e.Achievement);
	}

	private void EventManager_CompletedEndGameEvent(CompletedEndGameEvent e)
	{
		AwardEndGameAchievement();
	}

	private void Tutorial_Completed()
	{
		if (!Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode))
		{
			// The tutorial achievement is offered only outside multiplayer.
			DoAchievement(Prinelix.AccountServices.EAchievement.HORRIFIC_PACIFIC);
		}
	}

	private void GameTime_DayTick()
	{
		// Thresholds are checked cumulatively, so a save loaded at day 60 awards DAY_10, DAY_20
		// and DAY_50 on the next tick.
		if ((Prinelix.Singleton<GameCalendar>.Instance.DaysElapsed) >= 10)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.DAY_10);
		}
		if ((Prinelix.Singleton<GameCalendar>.Instance.DaysElapsed) >= 20)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.DAY_20);
		}
		if ((Prinelix.Singleton<GameCalendar>.Instance.DaysElapsed) >= 50)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.DAY_50);
		}
		if ((Prinelix.Singleton<GameCalendar>.Instance.DaysElapsed) >= 100)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.DAY_100);
		}
		// Each streak check adds 1 for the day now ending before the counter is advanced below;
		// e.g. _daysWithoutFish 9 gives 9+1=10, awards FISH_ARE_FRIENDS, then becomes 10.
		if (_daysWithoutFish + 1 >= 10)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.FISH_ARE_FRIENDS);
		}
		if (_daysWithoutMeat + 1 >= 10)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.VEGETARIAN);
		}
		if (_daysWithoutHop + 1 >= 10)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.HERMIT);
		}
		// Streaks stop advancing while cheating, but the checks above still ran and DoAchievement
		// refuses those awards.
		if (!Prinelix.AccountServices.AchievementTools.IsCheating(base.transform.position))
		{
			_daysWithoutFish++;
			_daysWithoutMeat++;
			_daysWithoutHop++;
		}
	}

	public void ZoneEvents_CampFirePlaced(Zone zone)
	{
		// Counts every zone in the world with at least one campfire, not just the zone passed in;
		// 7 such zones awards ANOTHER_DAY_ANOTHER_SHORE only, 10 also awards COLUMBUS.
		int zonesWithCampFire = Prinelix.Singleton<StrandedWorld>.Instance.Zones.Sum((Zone z) => (z.Attributes.CampFires <= 0) ? 
            0 : 1);
		if (zonesWithCampFire >= 5)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.ANOTHER_DAY_ANOTHER_SHORE);
		}
		if (zonesWithCampFire >= 10)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.COLUMBUS);
		}
	}

	public void ZoneEvents_CropPlanted(Zone zone, PlantType plantType)
	{
		// Awards only when every crop entry of the planting zone has a count above zero.
		if (zone.Attributes.Crops.All_NonAlloc((c) => c.Value > 0))
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.HORTICULTURALIST);
		}
	}

	private void EventManager_AddStatsEvent(Prinelix.Obfuscated.Users.AddStatsEvent e)
	{
		// Stats events for other players are ignored.
		if (e.PlayerId != _player.Id)
		{
			return;
		}
		if (e.StatsToAdd.FishFished > 0)
		{
			// Session stats are read before this event's delta is added at the bottom, so the
			// delta is summed in here; e.g. 8 earlier fish plus 2 new gives 10 and
			// THE_SEAS_HARVEST.
			int fishFished = Prinelix.AccountServices.GAccountService.Get().LocalUser.UserStats.SessionStats.FishFished;
			if (fishFished + e.StatsToAdd.FishFished >= 1)
			{
				DoAchievement(Prinelix.AccountServices.EAchievement.FISHING_SEASON_IS_OPEN);
			}
			if (fishFished + e.StatsToAdd.FishFished >= 10)
			{
				DoAchievement(Prinelix.AccountServices.EAchievement.THE_SEAS_HARVEST);
			}
		}
		if (e.StatsToAdd.IslandsHopped > 0)
		{
			if (Prinelix.AccountServices.GAccountService.Get().LocalUser.UserStats.SessionStats.IslandsHopped + e.StatsToAdd.IslandsHopped >= 1)
			{
				DoAchievement(Prinelix.AccountServices.EAchievement.ISLAND_HOPPER);
			}
			// Any hop restarts the hermit streak, even while cheating.
			_daysWithoutHop = 0;
		}
		if (!Prinelix.AccountServices.AchievementTools.IsCheating(base.transform.position))
		{
			// The delta joins the session stats only when not cheating, so cheated catches and
			// hops don't count toward later thresholds.
			Prinelix.AccountServices.GAccountService.Get().LocalUser.UserStats.SessionStats += e.StatsToAdd;
		}
	}

	private void EventManager_ScavengedShelterEvent(ScavengedShelterEvent e)
	{
		// Compares the count including this shelter with the world's ShelterCount; with 12
		// shelters the twelfth scavenge awards ARCHAEOLOGIST.
		if (_sheltersScavenged + 1 >= Prinelix.Singleton<StrandedWorld>.Instance.ShelterCount)
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.ARCHAEOLOGIST);
		}
		if (!Prinelix.AccountServices.AchievementTools.IsCheating(base.transform.position))
		{
			_sheltersScavenged++;
		}
	}

	private void Crafter_Crafted(CraftingCombination combination)
	{
		// Evaluated once so every branch below uses the same cheating result.
		bool cheating = AchievementTools.IsCheating(transform.position);
		// Piles are matched by combination name; the else chain means one craft feeds at most one
		// counter.
		if (combination.Name == "ITEM PILE")
		{
			if (_pilesCrafted + 1 >= 100)
			{
				DoAchievement(Prinelix.AccountServices.EAchievement.THIS_SPARKS_JOY);
			}
			if (!cheating)
			{
				_pilesCrafted++;
			}
		}
		else
		{
			// Only corrugated shelves, tables and chairs count as furniture.
			if (combination.CraftingType.AttributeType == AttributeType.Corrugated && (combination.CraftingType.InteractiveType == InteractiveType.SHELF || combination.CraftingType.InteractiveType == InteractiveType.TABLE || combination.CraftingType.InteractiveType == InteractiveType.CHAIR))
			{
				if (_corrugatedFurnitureCrafted + 1 >= 10)
				{
					DoAchievement(Prinelix.AccountServices.EAchievement.INDUSTRIAL_FASHION);
				}
				if (!cheating)
				{
					_corrugatedFurnitureCrafted++;
				}
			}
			else if (combination.IsExtension && combination.Materials.FirstOrDefault_NonAlloc()?.InteractiveType == InteractiveType.STATION_LOOM)
			{
				// Reached for extension crafts whose first material is a loom station.
				DoAchievement(Prinelix.AccountServices.EAchievement.NEW_THREADS);
			}
			else if (combination.CraftingType.InteractiveType == InteractiveType.TROPHY)
			{
				// Trophies count even while cheating, and checkCheating false skips the cheat test
				// for CALL_ME_AHAB.
				if (_missionTrophiesCrafted + 1 >= 3)
				{
					DoAchievement(Prinelix.AccountServices.EAchievement.CALL_ME_AHAB, checkCheating: false);
				}
				_missionTrophiesCrafted++;
			}
			else if (combination.CraftingType.InteractiveType.ToString().Contains("TOOL"))
			{
				// Tools are matched by any InteractiveType whose name contains TOOL; the count
				// including this craft is tested against 20 and 40 before incrementing.
				if (_toolsCrafted + 1 >= 20)
				{
					DoAchievement(Prinelix.AccountServices.EAchievement.WORKING_WITH_MY_HANDS);
				}
				if (_toolsCrafted + 1 >= 40)
				{
					DoAchievement(Prinelix.AccountServices.EAchievement.LEAN_MEAN_CRAFTING_MACHINE);
				}
				if (!cheating)
				{
					_toolsCrafted++;
				}
			}
		}
		// Runs after every craft, whichever branch matched.
		CheckCraftedThemAll();
	}

	public void Statistics_Ate(InteractiveType type, MeatProvenance provenance)
	{
		// All meat resets the vegetarian streak, fish-provenance meat also resets the fish streak,
		// and other food changes neither.
		if (type == InteractiveType.FOOD_MEAT)
		{
			_daysWithoutMeat = 0;
			if (provenance == MeatProvenance.Fish)
			{
				_daysWithoutFish = 0;
			}
		}
	}

	private void Statistics_PlayerEffectApplied(PlayerEffect effect)
	{
		// Counted for every applied effect, with no cheating check.
		Prinelix.AccountServices.GAccountService.Get().LocalUser.UserStats.SessionStats.StatusEffects++;
	}

	private void CheckCraftedThemAll()
	{
		// The earned flag is tested first so the full combination scan stops once
		// GOTTA_CRAFT_EM_ALL is held.
		if (!GetAchieved(Prinelix.AccountServices.EAchievement.GOTTA_CRAFT_EM_ALL) && _player.Crafter.CraftingCombinations.Combinations.All_NonAlloc((c) => c.CraftedCount > 0))
		{
			DoAchievement(Prinelix.AccountServices.EAchievement.GOTTA_CRAFT_EM_ALL);
		}
	}

	public void AwardEndGameAchievement()
	{
		// Raising events sends both awards through EventManager_AchievementUnlock; MAGNETS needs
		// UsedCompass never to have been called.
		if (!_usedCompass)
		{
			Prinelix.Events.EventManager.RaiseEvent(new Prinelix.AccountServices.AchievementUnlockEvent(Prinelix.AccountServices.EAchievement.MAGNETS));
		}
		Prinelix.Events.EventManager.RaiseEvent(new Prinelix.AccountServices.AchievementUnlockEvent(Prinelix.AccountServices.EAchievement.OUT_OF_THE_FRYING_PAN));
		AccountUserStats userStats = Prinelix.AccountServices.GAccountService.Get().LocalUser.UserStats;
		// Days survived this session are submitted as the escape score.
		Prinelix.AccountServices.GLeaderboardHandler.Get().SubmitScore("QUICKEST_ESCAPE", userStats.SessionStats.DaysSurvived);
	}

	public void UsedCompass()
	{
		_usedCompass = true;
	}

	/// <summary>
	/// Order matters: ownership, then already earned, then cheating; the flag is set before
	/// unlocking so a repeat event stops at the earned check.
	/// </summary>
	private void DoAchievement(Prinelix.AccountServices.EAchievement ach, bool checkCheating = true)
	{
		if (Renmelia.MPExtensions.IsMultiplayer(Prinelix.Game.Mode) && !_player.IsOwner)
		{
			return;
		}
		if (GetAchieved(ach))
		{
			return;
		}
		if (checkCheating && Prinelix.AccountServices.AchievementTools.IsCheating(base.transform.position))
		{
			NotifyMissedAchievement(ach);
			return;
		}
		SetAchieved(ach, value: true);
		UnlockAchievement(ach);
	}

	private void UnlockAchievement(Prinelix.AccountServices.EAchievement ach)
	{
		(Prinelix.AccountServices.GAchievementsHandler.Get()).UnlockAchievement(ach);
	}

	private void NotifyMissedAchievement(Prinelix.AccountServices.EAchievement ach)
	{
	}

	public JObject Save()
	{
		JObject jObject = new JObject();
		JObject jObject2 = new JObject();
		// Flags are written as a bare array in enum-index order, so Load relies on position, not
		// names.
		for (int i = 0; i < _achieved.Length; i++)
		{
			bool value = _achieved[i];
			jObject2.Add(value);
		}
		jObject.AddField("achieved", jObject2);
		jObject.AddField("usedLoom", JSerializer.Serialize(_usedLoom));
		jObject.AddField("usedCompass", JSerializer.Serialize(_usedCompass));
		jObject.AddField("daysWithoutHop", JSerializer.Serialize(_daysWithoutHop));
		jObject.AddField("daysWithoutFish", JSerializer.Serialize(_daysWithoutFish));
		jObject.AddField("daysWithoutMeat", JSerializer.Serialize(_daysWithoutMeat));
		jObject.AddField("toolsCrafted", JSerializer.Serialize(_toolsCrafted));
		jObject.AddField("missionTrophiesCrafted", JSerializer.Serialize(_missionTrophiesCrafted));
		jObject.AddField("corrugatedFurnitureCrafted", JSerializer.Serialize(_corrugatedFurnitureCrafted));
		jObject.AddField("sheltersScavenged", JSerializer.Serialize(_sheltersScavenged));
		jObject.AddField("pilesCrafted", JSerializer.Serialize(_pilesCrafted));
		return jObject;
	}

	public void Load(JObject data)
	{
		// Disabled components (non-local players) keep their default state.
		if (!base.enabled)
		{
			return;
		}
		if (data == null || data.IsNull())
		{
			Debug.LogWarning($"{ "Achievements" }:: Data was null or empty for P{ _player.Id }");
			return;
		}
		JObject field = data.GetField("achieved");
		if (field != null)
		{
			for (int i = 0; i < _achieved.Length; i++)
			{
				// A shorter saved array ends the loop; remaining slots keep their current values.
				if (i >= ((ICollection<Prinelix.Serialization.Json.JObject>)field.Children).Count)
				{
					break;
				}
				// Only true entries are applied, and each is sent straight to the handler,
				// bypassing DoAchievement's ownership and cheat checks.
				if (field.Children[i].GetValue<bool>())
				{
					_achieved[i] = true;
					Prinelix.AccountServices.EAchievement ach = (Prinelix.AccountServices.EAchievement)i;
					UnlockAchievement(ach);
				}
			}
		}
		_usedLoom = data.GetField("usedLoom").GetValue<bool>();
		_usedCompass = data.GetField("usedCompass").GetValue<bool>();
		_daysWithoutHop = data.GetField("daysWithoutHop").GetValue<int>();
		_daysWithoutFish = data.GetField("daysWithoutFish").GetValue<int>();
		_daysWithoutMeat = data.GetField("daysWithoutMeat").GetValue<int>();
		_toolsCrafted = data.GetField("toolsCrafted").GetValue<int>();
		_missionTrophiesCrafted = data.GetField("missionTrophiesCrafted").GetValue<int>();
		_corrugatedFurnitureCrafted = data.GetField("corrugatedFurnitureCrafted").GetValue<int>();
		_sheltersScavenged = data.GetField("sheltersScavenged").GetValue<int>();
		// pilesCrafted is optional: when absent, the current value is kept.
		JObject field2 = data.GetField("pilesCrafted");
		if (field2 != null)
		{
			_pilesCrafted = field2.GetValue<int>();
		}
	}
}
