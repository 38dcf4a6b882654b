/*
 * Stands in for a downed player as a physics ragdoll. Attached resolves the owning player from the
 * ragdoll's reference id, and Initialize points that player's camera at the ragdoll and copies
 * their pose onto it. With more than one registered player, it also starts a decay that drains
 * health until the player dies. Another player revives it by interacting with a bandage, which
 * after a timed wait revives the player at a set point and removes the ragdoll. Save and Load
 * round-trip the per-limb physics state through the IRagdoll helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using static Prinelix.Utilities.BravaNia;
using System.Collections;
using Renmelia;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class InteractiveObject_PLAYER_RAGDOLL : InteractiveObject, IRagdoll, IHaveAttribute
{
    [Header("ATTRIBUTE")]
    [SerializeField]
    private IconType _type;

    IconType IHaveAttribute.Type => _type;

    float IHaveAttribute.GetValue()
    {
        // The fraction of health left, e.g. 50 of 100 gives 0.5.
        return HealthPoints / OriginalHealthPoints;
    }

    [SerializeField]
    private GameObject _playerModel;

    [PREFAB_PROCESSOR_GetComponentsInChildren]
    [SerializeField]
    private RagdollChild[] _ragdollChildren;

    [SerializeField]
    private RagdollHelper _ragdollHelper;

    public Transform RagdollCameraJoint;
    public Transform RagdollRevivePos;

    private IPlayer _player;

    public override string GetInteractionDescription(int playerId, IBase obj)
    {
        // No prompt is shown while a revive is under way or to the downed player themself.
        if (obj.IsNullOrDestroyed() || _player.Statistics.IsReviving || _player.Id == playerId)
        {
            return string.Empty;
        }

        if (IsRevivable(obj))
        {
            return "ITEM_INTERACTION_DESCRIPTION_REVIVE";
        }

        return string.Empty;
    }

    public RagdollChild[] RagdollChildren => _ragdollChildren;
    public RagdollHelper RagdollHelper => _ragdollHelper;

    public override bool IsValidPrefab => true;

    public override void Attached()
    {
        base.Attached();

        Player player = (Player)PlayerUtilities.GetPlayerFromId(MiniGuid.PLAYER_ID_FROM_RAGDOLL(this.ReferenceId));
        if (player.IsValid())
        {
            Initialize(player);
            if(!player.IsOwner)
            {
                // Only remote players' ragdolls take the online name as their display name.
                this.DisplayName = player.Peer.OnlineName;
            }
        }
    }

    public void Initialize(IPlayer player)
    {
        _player = player;

        _ragdollHelper.player = _player;
        _ragdollHelper.ragdolled = true;
        // The pose is copied from the first-person animation hierarchy so the ragdoll starts in
        // the player's last posture.
        player.Character.CharacterFirstPerson.AnimController.transform.CopyTransformsToRecursive(transform);
        player.PlayerCamera.CameraMovement.SetCameraTarget(RagdollCameraJoint);

        // Decay runs only when more than one player is registered.
        if (PlayerRegistry.AllPlayers.Count > 1)
        {
            StartCoroutine(Decay());
        }
        EventManager.AddListener<PlayerDisconnectedEvent>(PlayerDisconnected);
    }

    public override void OnDestroy()
    {
        EventManager.RemoveListener<PlayerDisconnectedEvent>(PlayerDisconnected);
    }

    private IEnumerator Decay()
    {
        while (_ragdollHelper.ragdolled)
        {
            // Keeps the player's transform on the ragdoll every frame while ragdolled. Health
            // drains by 0.25 per second, e.g. 100 health lasts 400 seconds.
            _player.transform.position = transform.position;
            HealthPoints -= 0.25f * Time.deltaTime;

            if (HealthPoints <= 0)
            {
                Die();
                yield break;
            }

            yield return null;
        }
    }

    public override bool InteractWithObject(IPlayer player, IBase obj)
    {
        if (obj.IsNullOrDestroyed() || _player.Statistics.IsReviving)
        {
            return Interact(player);
        }

        if (!_player.Statistics.IsReviving && IsRevivable(obj))
        {
            // IsReviving is set before the revive starts, so further bandage interactions and
            // prompts are ignored in the meantime.
            _player.Statistics.IsReviving = true;
            player.Holder.ReleaseAndDestroyCurrent();
            Revive();
            return Interact(player);
        }

        return Interact(player);
    }

    private bool IsRevivable(IBase obj)
    {
        return (obj.CraftingType.InteractiveType == InteractiveType.MEDICAL_BANDAGE);
    }

    private void Revive()
    {
        StartCoroutine(ReviveAnimation());
    }

    private IEnumerator ReviveAnimation()
    {
        float timer = 0;
        float reviveTime = 3.0f;

        // Clearing ragdolled ends the Decay loop and its health drain during the 3-second wait.
        _ragdollHelper.ragdolled = false;
        while(timer < reviveTime)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        _player.Statistics.Revive(RagdollRevivePos.transform);
        MultiplayerMng.DestroyMultiplayerEntity(gameObject, DestroyDelay.SAFE);
    }

    private void Die()
    {
        CanInteract = false;
        CanDamage = false;
        _player.Statistics.Die();
    }

    private void PlayerDisconnected(PlayerDisconnectedEvent disconnectedEvent)
    {
        // On the server, if this ragdoll belongs to player id 0 and player id 1 disconnects, the
        // game ends.
        if(Game.Mode.IsServer() && _player.Id == 0 && disconnectedEvent.PlayerId == 1)
        {
            PlayerRegistry.GameOver();
        }
        // Only the disconnected player's own ragdoll is removed.
        if (_player.Id != disconnectedEvent.PlayerId) return;

        try
        {
            if (gameObject.IsNullOrDestroyed()) return;
            SaveablePrefab sp = gameObject.GetComponent<SaveablePrefab>();
            if (sp.IsNullOrDestroyed()) return;
            MultiplayerMng.Destroy(sp, DestroyDelay.SAFE);
        }
        catch (Exception)
        {
        }
    }

    public override JObject Save()
    {
        JObject root = base.Save();
        var ragdolls = this.SaveRagdoll();
        root.AddField("Ragdolls", ragdolls);

        return root;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        var ragdollData = data.GetField("Ragdolls");
        if (ragdollData != null)
        {
            // The limb restore is queued on the loader's PhysicalLoading list instead of being run
            // inline.
            LevelLoader.CurrentLoader.PhysicalLoading.Add(() => { this.LoadRagdoll(ragdollData); });
        }
    }
}
