/*
 * Declares the shared contracts of the game layer: the AttributeType item tags, event delegates,
 * interfaces for objects, audio, cells, crafting, missions, storage and ticking, and small option
 * enums. Many object contracts build on IBase, which carries IHasCraftingType, so each such object
 * exposes a Crafting.CraftingType. Cell objects pair with ICreateCellObjects and IFreeCellObjects.
 * Mission broadcasters pair with listeners whose handler methods match the broadcaster events.
 * Storage gains replication through IMultiplayerStorage.
 */
using System;
using System.Collections.Generic;
using Prinelix.UI;
using Renmelia;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace Prinelix
{
	/// <summary>
	/// INVALID is -1 and None 0, so Crude starts at 1 and each later member takes the next number,
	/// up to Light at 46; inserting a member moves every number after it. INVALID, None, Eel,
	/// Megalodon and Squid carry empty keys.
	/// </summary>
	public enum AttributeType
	{
		[Description("", "")]
		INVALID = -1,
		[Description("", "")]
		None,
		[Description("ATTRIBUTE_TYPE_CRUDE", "")]
		Crude,
		[Description("ATTRIBUTE_TYPE_REFINED", "")]
		Refined,
		[Description("ATTRIBUTE_TYPE_SMALL", "")]
		Small,
		[Description("ATTRIBUTE_TYPE_MEDIUM", "")]
		Medium,
		[Description("ATTRIBUTE_TYPE_LARGE", "")]
		Large,
		[Description("ATTRIBUTE_TYPE_GIANT", "")]
		Giant,
		[Description("ATTRIBUTE_TYPE_FIBROUS", "")]
		Fibrous,
		[Description("ATTRIBUTE_TYPE_DRIFTWOOD", "")]
		Driftwood,
		[Description("ATTRIBUTE_TYPE_WOOD", "")]
		Wood,
		[Description("ATTRIBUTE_TYPE_PLANK", "")]
		Plank,
		[Description("ATTRIBUTE_TYPE_CORRUGATED", "")]
		Corrugated,
		[Description("ATTRIBUTE_TYPE_CONTAINER", "")]
		Container,
		[Description("ATTRIBUTE_TYPE_STEEL", "")]
		Steel,
		[Description("ATTRIBUTE_TYPE_FLARE", "")]
		Flare,
		[Description("ATTRIBUTE_TYPE_BOLTACTION", "")]
		BoltAction,
		[Description("ATTRIBUTE_TYPE_CARBON", "")]
		Carbon,
		[Description("ATTRIBUTE_TYPE_KURA", "")]
		Kura,
		[Description("ATTRIBUTE_TYPE_QUWAWA", "")]
		Quwawa,
		[Description("ATTRIBUTE_TYPE_YUCCA", "")]
		Yucca,
		[Description("ATTRIBUTE_TYPE_PALM", "")]
		Palm,
		[Description("ATTRIBUTE_TYPE_PINE", "")]
		Pine,
		[Description("ATTRIBUTE_TYPE_FICUS", "")]
		Ficus,
		[Description("ATTRIBUTE_TYPE_TARP", "")]
		Tarp,
		[Description("ATTRIBUTE_TYPE_BARREL", "")]
		Barrel,
		[Description("ATTRIBUTE_TYPE_BUOYBALLS", "")]
		BuoyBalls,
		[Description("ATTRIBUTE_TYPE_TYRES", "")]
		Tyres,
		[Description("ATTRIBUTE_TYPE_ARCHER", "")]
		Archer,
		[Description("ATTRIBUTE_TYPE_CLOWN", "")]
		Clown,
		[Description("ATTRIBUTE_TYPE_COD", "")]
		Cod,
		[Description("ATTRIBUTE_TYPE_DISCUS", "")]
		Discus,
		[Description("ATTRIBUTE_TYPE_LION", "")]
		Lion,
		[Description("ATTRIBUTE_TYPE_SARDINE", "")]
		Sardine,
		[Description("ATTRIBUTE_TYPE_PILCHARD", "")]
		Pilchard,
		[Description("ATTRIBUTE_TYPE_GROUPER", "")]
		Grouper,
		[Description("ATTRIBUTE_TYPE_MARLIN", "")]
		Marlin,
		[Description("ATTRIBUTE_TYPE_GOBLIN", "")]
		Goblin,
		[Description("ATTRIBUTE_TYPE_GREAT_WHITE", "")]
		GreatWhite,
		[Description("ATTRIBUTE_TYPE_HAMMERHEAD", "")]
		Hammerhead,
		[Description("ATTRIBUTE_TYPE_TIGER", "")]
		Tiger,
		[Description("ATTRIBUTE_TYPE_WHALE", "")]
		Whale,
		[Description("ATTRIBUTE_TYPE_ROCK", "")]
		Rock,
		[Description("ATTRIBUTE_TYPE_CLAY", "")]
		Clay,
		[Description("", "")]
		Eel,
		[Description("", "")]
		Megalodon,
		[Description("", "")]
		Squid,
		[Description("ATTRIBUTE_TYPE_LIGHT", "")]
		Light
	}

	/// <summary>
	/// Carries the object raising an action and its event data, which holds both positions, the
	/// other party's crafting type and owner id, and a float value.
	/// </summary>
	public delegate void BaseActionEventHandler(IBase sender, IBaseActionEventData data);

	public delegate void AttachableEventHandler<T>(T sender);

	public delegate void BoolEventHandler(bool value);

	/// <summary>
	/// Gives the animation types used when idle, when used and when used on an object, plus a check
	/// on whether primary use applies to a given target; IAttachable and IChargeable both build on
	/// it.
	/// </summary>
	public interface IAnimatablePrimary
	{
		AnimationType Idle { get; }

		AnimationType Primary { get; }

		AnimationType PrimaryOnObject { get; }

		bool ValidatePrimary(IBase obj);
	}

	public interface IAnimatableSecondary
	{
		AnimationType SecondaryIdle { get; }

		AnimationType Secondary { get; }

		bool ValidateSecondary(IBase obj);
	}

	/// <summary>
	/// ICraftingDisplayableStorable already brings IDisplayableStorable and IStorable, and IBase
	/// brings IHasCraftingType, so repeating them in the list adds nothing; C# merges repeated base
	/// interfaces, and an implementer writes each member once.
	/// </summary>
	public interface IAttachable : IPickupable, IAnimatablePrimary, ICraftingDisplayableStorable, IDisplayableStorable, IStorable, IBase, IHasCraftingType, ISaveablePrefab, ISaveableReference, ISaveable, ICraftingMaterial, IPhysical
	{
		bool CanAttach { get; }

		bool IsAttached { get; }

		IAttachingAnchor AttachingAnchor { get; }

		/// <summary>
		/// The anchor supplies a position, a rotation and a kinematic flag; DetachedEvent passes
		/// the item itself as sender.
		/// </summary>
		void Attach(IAttachingAnchor anchor);

		void Detach();

		event AttachableEventHandler<IAttachable> DetachedEvent;
	}

	public interface IAttachingAnchor
	{
		Vector3 GetPosition();

		Quaternion GetRotation();

		bool IsKinematic();
	}

	public interface IAttracterRepeller
	{
		Vector3 Position { get; }

		float Radius { get; }

		int Id { get; }
	}

	/// <summary>
	/// The lowercase transform matches UnityEngine.Component.transform, so a component class
	/// satisfies this member without writing it.
	/// </summary>
	public interface IAudioSource
	{
		Transform transform { get; }

		AudioClip Clip { get; set; }

		float Volume { get; set; }

		float Level { get; set; }

		float Pitch { get; set; }

		float DopplerLevel { get; set; }

		float SpatialBlend { get; set; }

		float Spread { get; set; }

		float Pan { get; set; }

		int Priority { get; set; }

		bool Loop { get; set; }

		bool IsPlaying { get; }

		bool IsPaused { get; }

		AudioRollOff RollOff { get; set; }

		AudioMixerGroup OutputAudioMixerGroup { get; set; }

		void Play();

		void Pause();

		void Unpause();

		void Stop();
	}

	public interface IAudioSourceAdapter
	{
		void Play();

		void Stop();
	}

	/// <summary>
	/// Damage takes the amount and the IBase dealing it, so the receiver knows the source as well
	/// as the size of each hit.
	/// </summary>
	public interface IBase : IHasCraftingType
	{
		/// <summary>
		/// gameObject and transform use Unity's component member names, so a MonoBehaviour
		/// implementer gets both from its base class; IGameCamera relies on the same match.
		/// </summary>
		GameObject gameObject { get; }

		Transform transform { get; }

		Transform TransformParent { get; set; }

		string DisplayName { get; }

		RaycastMode RaycastMode { get; }

		bool CanParent { get; set; }

		bool IsDamageable { get; }

		void Damage(float damage, IBase damager);

		void Destroy();

		void Parent();
	}

	public interface IBaseActionEventData
	{
		Vector3 Position { get; }

		Vector3 OtherPosition { get; }

		Crafting.CraftingType OtherType { get; }

		int OtherOwnerID { get; }

		float Value { get; }
	}

	/// <summary>
	/// LodChanged passes the new level as an int; cell objects register through
	/// ICellObject.Subscribe and leave through Unsubscribe.
	/// </summary>
	public interface ICell
	{
		int Id { get; }

		Vector3 Position { get; }

		Vector3 Size { get; }

		event Action<int> LodChanged;
	}

	/// <summary>
	/// Freed and Destroyed pass the object itself, so one handler can serve many objects and still
	/// tell them apart.
	/// </summary>
	public interface ICellObject : ISaveable
	{
		int PrefabId { get; }

		event Action<ICellObject> Freed;

		event Action<ICellObject> Destroyed;

		void Subscribe(ICell cell);

		void Unsubscribe(ICell cell);

		void Destroy();

		void Free();

		Bounds GetBounds();
	}

	/// <summary>
	/// Adds a secondary action with pre, use and post hooks, a settable CanUseSecondary gate, and
	/// UnityEvents for charging and secondary use on top of the primary use and reload contracts.
	/// </summary>
	public interface IChargeable : IUseable, IAnimatablePrimary, IBase, IHasCraftingType, IReloadable, IAnimatableSecondary
	{
		bool CanUseSecondary { get; set; }

		void PreSecondary();

		void UseSecondary();

		void PostSecondary();

		BaseActionUnityEvent Charged { get; }

		BaseActionUnityEvent UsedSecondary { get; }
	}

	public interface ICheckBounds
	{
		bool InBounds(Vector3 position);
	}

	public interface IConstructable : ICraftable, IBase, IHasCraftingType, IPlaceable
	{
		float HealthPoints { get; set; }

		void CheckHealth();

		void Dismantle();

		bool HasMaxHealth();
	}

	/// <summary>
	/// Supplies a ghost mesh, materials and collider type; CheckProximity takes the ghost's
	/// transform and OnCrafted the player who crafted the object.
	/// </summary>
	public interface ICraftable : IBase, IHasCraftingType, IPlaceable
	{
		int CreatorId { get; set; }

		GhostCollider.ColliderType ColliderType { get; }

		bool CraftImmediate { get; }

		Mesh GhostMesh { get; }

		Material[] GhostMaterials { get; }

		void OnBeginCrafting();

		bool CheckProximity(Transform ghost);

		void OnCrafted(IPlayer player);
	}

	/// <summary>
	/// Health is exposed three ways: a term string, a units value and a range value.
	/// </summary>
	public interface ICraftingDisplayableStorable : IDisplayableStorable, IStorable
	{
		string GetHealthTerm();

		float GetHealthUnits();

		float GetHealthRange();

		InteractiveObjectClassification GetClassification();
	}

	public interface ICraftingMaterial : IHasCraftingType
	{
		void Consume();
	}

	public interface ICraftingMaterialProvider
	{
		Crafting.CraftingType MaterialsType { get; set; }

		IEnumerable<IPickupable> GetCraftingMaterials();
	}

	public interface ICraftingTypeProvider
	{
		Crafting.CraftingType GetCraftingType();
	}

	/// <summary>
	/// T appears both as argument and as result, so this interface stays invariant in T.
	/// </summary>
	public interface ICreateCellObjects<T> where T : ICellObject
	{
		T CreateCellObject(T prefab);
	}

	public interface IDisintegratable : IBase, IHasCraftingType
	{
		Renderer[] renderers { get; }

		bool Disintegrating { get; set; }
	}

	public interface IDisplayableStorable : IStorable
	{
		string GetDisplayName();

		string GetDescription();
	}

	public interface IDoor : IBase, IHasCraftingType
	{
		Door[] Doors { get; }

		bool IsOpened { get; set; }

		bool IsOpening { get; set; }
	}

	/// <summary>
	/// BeginDragged and EndDragged pass the object itself, and CurrentDrag and CurrentAngularDrag
	/// are settable float drag values.
	/// </summary>
	public interface IDraggable : IPhysical, IBase, IHasCraftingType
	{
		bool CanDrag { get; set; }

		bool IsDragging { get; set; }

		float CurrentDrag { get; set; }

		float CurrentAngularDrag { get; set; }

		void BeginDrag();

		void EndDrag();

		event Action<IDraggable> BeginDragged;

		event Action<IDraggable> EndDragged;
	}

	public interface IFishRenderer
	{
		RenderableWithLods FishTemplate { get; }

		FishRendererBase FishRenderer { get; }
	}

	public interface IFishable
	{
		FishingData FishingData { get; }

		bool CheckPositionInBounds(Vector3 position);

		bool CheckPositionInInterestRadius(Vector3 position);

		void Hook(bool hooked);

		void Catch();
	}

	/// <summary>
	/// Pairs a FixedTickRate with an Active flag and the FixedTick callback.
	/// </summary>
	public interface IFixedTick
	{
		FixedTickRate Rate { get; }

		bool Active { get; }

		void FixedTick();
	}

	public interface IFlockProvider
	{
		IList<FlockData> GetFlocks();
	}

	/// <summary>
	/// T is marked contravariant with in, so a freer of ICellObject can stand in for a freer of any
	/// narrower cell-object type.
	/// </summary>
	public interface IFreeCellObjects<in T> where T : ICellObject
	{
		void FreeCellObject(T obj);
	}

	public interface IGameCamera
	{
		int Id { get; set; }

		GameObject gameObject { get; }

		Camera Camera { get; }
	}

	public interface IGameOverView : IViewAdapter
	{
		ILabelViewAdapter CauseOfDeathLabel { get; }

		ILabelViewAdapter DaysSurvivedLabel { get; }

		ILabelViewAdapter PermadeathLabel { get; }
	}

	/// <summary>
	/// Base of IBase, ICraftingMaterial and the rest, so any IBase exposes a crafting type.
	/// </summary>
	public interface IHasCraftingType
	{
		Crafting.CraftingType CraftingType { get; }
	}

	public interface IHashCollection
	{
		bool HasHash(int hash);
	}

	public interface IHavePosition
	{
		Vector3 Position { get; }
	}

	public interface IHaveRotation
	{
		Quaternion Rotation { get; }
	}

	public interface IHotkeySource
	{
		IPickupable CurrentObject { get; }
	}

	/// <summary>
	/// Exposes an IsInitialized flag alongside the Initialize call.
	/// </summary>
	public interface IIdleUntilInitialized
	{
		bool IsInitialized { get; }

		void Initialize();
	}

	public interface IInteractable : IBase, IHasCraftingType
	{
		bool CanInteract { get; set; }

		bool Interact(IPlayer player);

		bool InteractWithObject(IPlayer player, IBase obj);

		string GetInteractionDescription(int playerId, IBase obj);
	}

	/// <summary>
	/// Kill takes the killer's id as an int, unlike IBase.Damage, which takes the damaging IBase.
	/// </summary>
	public interface IKillable
	{
		bool IsAlive { get; }

		void Kill(int killerId);
	}

	public interface IMapEditorObject
	{
		void OnCustomMapLoaded();
	}

	public interface IMissionData
	{
		string Name { get; }

		string Description { get; }

		IMissionRewardProvider RewardProvider { get; }

		TrackType IntroTrack { get; }

		TrackType LoopTrack { get; }

		float IntroTrackLength { get; }
	}

	public interface IMissionDetailsProvider
	{
		IMissionData MissionData { get; }

		IMissionGoal MissionGoal { get; }
	}

	public interface IMissionEventBroadcaster
	{
		event Action<IMissionDetailsProvider> MissionStarted;

		event Action<IMissionDetailsProvider> MissionCompleted;

		event Action MissionFailed;

		event Action MissionEnded;

		event Action EnteredMissionProximity;

		event Action LeftMissionProximity;
	}

	/// <summary>
	/// Mirrors IMissionEventBroadcaster member for member. Each of its six events has a UnityEvent
	/// of the same name and a handler named MissionEventBroadcaster_ plus the event name, and each
	/// handler's signature matches that event's delegate, so handlers subscribe directly.
	/// MissionStarted and MissionCompleted take IMissionDetailsProvider, like their Action&lt;T&gt;
	/// events.
	/// </summary>
	public interface IMissionEventListener
	{
		MissionDetailsUnityEvent MissionStarted { get; }

		MissionDetailsUnityEvent MissionCompleted { get; }

		UnityEvent MissionFailed { get; }

		UnityEvent MissionEnded { get; }

		UnityEvent EnteredMissionProximity { get; }

		UnityEvent LeftMissionProximity { get; }

		void MissionEventBroadcaster_MissionStarted(IMissionDetailsProvider missionData);

		void MissionEventBroadcaster_MissionCompleted(IMissionDetailsProvider missionData);

		void MissionEventBroadcaster_MissionFailed();

		void MissionEventBroadcaster_MissionEnded();

		void MissionEventBroadcaster_EnteredMissionProximity();

		void MissionEventBroadcaster_LeftMissionProximity();
	}

	public interface IMissionGoal
	{
		string Name { get; }

		Vector3 Location { get; }

		float GetCompletionPercent();

		void Reset();

		event Action UpdateCompletion;

		event Action Completed;
	}

	public interface IMissionReward
	{
		string Name { get; }

		int Quantity { get; }

		Sprite GetIcon();

		void DoReward();
	}

	public interface IMissionRewardProvider
	{
		IMissionReward[] GetRewards();

		void DoRewards(IPlayer player);
	}

	/// <summary>
	/// ReferenceId is a MiniGuid, and OnDisconnect receives the player-disconnected event.
	/// </summary>
	public interface IMultiplayerStorageReference
	{
		MiniGuid ReferenceId { get; set; }

		void OnDisconnect(PlayerDisconnectedEvent @event);
	}

	/// <summary>
	/// Adds replicated open, close, push, pop and select for TStoredType; only ReplicatedOpen takes
	/// a player id.
	/// </summary>
	public interface IMultiplayerStorage<TStoredType> : IStorage<TStoredType>, IMultiplayerStorageReference
	{
		void ReplicatedOpen(int playerId);

		void ReplicatedClose();

		void ReplicatedPush(TStoredType obj);

		void ReplicatedPop(TStoredType obj);

		void ReplicatedSelect(TStoredType obj);
	}

	public interface INeedPlayerComponent
	{
		IPlayer Player { get; }

		void SetPlayer(IPlayer player);
	}

	public interface INeedSkills
	{
		SkillType SkillRequired { get; }
	}

	public enum BoundsType
	{
		Sphere,
		Circle
	}

	/// <summary>
	/// These are const, so their values are copied into calling code at compile time, and a change
	/// reaches only assemblies rebuilt against it.
	/// </summary>
	public static class CameraAnimation
	{
		public const string ANIMATION_JUMP = "Jump";

		public const string ANIMATION_LAND = "Land";

		public const string ANIMATION_LANDHIGH = "Land_High";

		public const string ANIMATION_VOMIT = "Vomit";

		public const string ANIMATION_TAKEDAMAGE = "TakeDamage";

		public const string ANIMATION_COLLAPSE = "Collapse";
	}

	public enum ClipSelectionMode
	{
		Random,
		InOrder
	}

	public enum DistributionType
	{
		Random,
		Even,
		Radial
	}

	/// <summary>
	/// Like the other EGame option enums, each member pairs a name key with a _DESC key, and values
	/// count from 0, so Normal is 0 and Creative 2.
	/// </summary>
	public enum EGameDifficultyMode
	{
		[Description("NEW_GAME_MODE_DIFFICULTY_NORMAL", "NEW_GAME_MODE_DIFFICULTY_NORMAL_DESC")]
		Normal,
		[Description("NEW_GAME_MODE_DIFFICULTY_HARD", "NEW_GAME_MODE_DIFFICULTY_HARD_DESC")]
		Hard,
		[Description("NEW_GAME_MODE_DIFFICULTY_CREATIVE", "NEW_GAME_MODE_DIFFICULTY_CREATIVE_DESC")]
		Creative
	}

	public enum EGameGenderMode
	{
		[Description("NEW_GAME_MODE_GENDER_MALE", "NEW_GAME_MODE_GENDER_MALE_DESC")]
		Male,
		[Description("NEW_GAME_MODE_GENDER_FEMALE", "NEW_GAME_MODE_GENDER_FEMALE_DESC")]
		Female
	}

	public enum EGameMode
	{
		[Description("NEW_GAME_MODE_SINGLE_PLAYER", "NEW_GAME_MODE_SINGLE_PLAYER_DESC")]
		Single,
		[Description("NEW_GAME_MODE_COOP_PLAYER", "NEW_GAME_MODE_COOP_PLAYER_DESC")]
		Cooperative
	}

	public enum EGamePermadeathMode
	{
		[Description("NEW_GAME_MODE_PERMADEATH_OFF", "NEW_GAME_MODE_PERMADEATH_OFF_DESC")]
		Off,
		[Description("NEW_GAME_MODE_PERMADEATH_ON", "NEW_GAME_MODE_PERMADEATH_ON_DESC")]
		On
	}

	public enum EGameStartingCrate
	{
		[Description("NEW_GAME_MODE_STARTING_CRATE_OFF", "NEW_GAME_MODE_STARTING_CRATE_OFF_DESC")]
		Off,
		[Description("NEW_GAME_MODE_STARTING_CRATE_ON", "NEW_GAME_MODE_STARTING_CRATE_ON_DESC")]
		On
	}

	public enum EGameWildlifeMode
	{
		[Description("NEW_GAME_MODE_WILDLIFE_NORMAL", "NEW_GAME_MODE_WILDLIFE_NORMAL_DESC")]
		Normal,
		[Description("NEW_GAME_MODE_WILDLIFE_PASSIVE", "NEW_GAME_MODE_WILDLIFE_PASSIVE_DESC")]
		Passive,
		[Description("NEW_GAME_MODE_WILDLIFE_REMOVED", "NEW_GAME_MODE_WILDLIFE_REMOVED_DESC")]
		Removed
	}

	public enum EGameWorldMode
	{
		[Description("NEW_GAME_MODE_WORLD_EXISTING", "NEW_GAME_MODE_WORLD_EXISTING_DESC")]
		Existing,
		[Description("NEW_GAME_MODE_WORLD_RANDOM", "NEW_GAME_MODE_WORLD_RANDOM_DESC")]
		Random
	}

	public enum ELeaderboardDisplayType
	{
		Numeric,
		Seconds
	}

	public delegate void EmptyEventHandler();

	public enum FishSize
	{
		Small,
		Medium,
		Large,
		ExtraLarge
	}

	/// <summary>
	/// Each value equals the denominator in its name: Full is 1, Half 2 and Quarter 4.
	/// </summary>
	public enum FixedTickRate
	{
		Full = 1,
		Half,
		Quarter = 4
	}

	public delegate void FloatEventHandler(float value);

	/// <summary>
	/// Values run from Idle at 0 to Dying at 5, so a default-initialized field reads as Idle.
	/// </summary>
	public enum FlockChildState
	{
		Idle,
		Flying,
		Landing,
		TakingOff,
		Migrated,
		Dying
	}

	/// <summary>
	/// None is 0, so a field left at its default reads as no species.
	/// </summary>
	public enum FlockSpecies
	{
		None,
		Bat,
		Seagull
	}

	/// <summary>
	/// Passes the food object involved as its only argument.
	/// </summary>
	public delegate void FoodEventHandler(InteractiveObject_FOOD food);

	public delegate void GameObjectEventHandler(GameObject go);
}
