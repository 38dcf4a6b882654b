/*
 * Lets a player skin a carcass with a refined knife. While the player looks at an object, the
 * skinning action is offered only if the knife is held or stored, the target can be skinned, and
 * no other player is skinning it. Picking the action checks for room for the reward, then starts a
 * replicated coroutine. That coroutine locks input, plays sound and animation, and waits 0.33,
 * 2.67 and 1.2 seconds, stopping early if the target is gone. At the end, Skin counts one unit:
 * rawhide until the leather quantity is used up, then meat. Only the master creates the items.
 * _currentSkinnable is the shared state used to detect two players on one target.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using Renmelia;
using Prinelix.Crafting;
using Prinelix.Utilities;

namespace Prinelix
{
    public class Skinner : MonoBehaviour, IGameInputHandler, INeedPlayerComponent
    {
        [SerializeField] private GameObject _bloodPrefab;
        [SerializeField] private Transform _bloodParent;
        [SerializeField] private InteractiveObject _rawhidePrefab;
        [SerializeField] private InteractiveObject _smallMeatPrefab;
        [SerializeField] private InteractiveObject _mediumMeatPrefab;
        [SerializeField] private InteractiveObject _largeMeatPrefab;
        [SerializeField] private AudioClip[] _skinLeatherAudioClips;
        [SerializeField] private AudioClip[] _skinCrabAudioClips;
        [SerializeField] private AudioClip[] _skinMeatAudioClips;
        [SerializeField] private AudioClip[] _successAudioClips;
        [SerializeField] private AudioClip[] _successAudioClipsFemale;
        [SerializeField] private AudioClip[] _failureAudioClips;
        [SerializeField] private SceneGameAction _action;

        private IPlayer _player;
        private IGameInputController _controller;
        private ISkinnable _currentSkinnable;
        private float _successAudioTimer;
        /// <summary>
        /// The tool the player must hold or carry. The knife proxy shown during skinning is looked
        /// up by the same type.
        /// </summary>
        private CraftingType _toolRequired = new CraftingType(AttributeType.Refined, InteractiveType.TOOLS_KNIFE);

        IPlayer INeedPlayerComponent.Player => _player;

        public ISkinnable CurrentSkinnable => _currentSkinnable;

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Interacter.RequestGameActions += Interacter_RequestGameActions;
            // Starts the success-voice cooldown, so no success voice plays in the first 30 seconds
            // after initialization.
            _successAudioTimer = Time.time;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void OnDestroy()
        {
            // Unsubscribes only if the controller still exists at teardown.
            if (BravaNia.IsValid(_controller))
                _controller.Interacter.RequestGameActions -= Interacter_RequestGameActions;
        }

        /// <summary>
        /// Compares against every other player's current target. A null or destroyed target is
        /// never treated as taken.
        /// </summary>
        private bool IsSkinnedByTheOtherPlayer(ISkinnable skinnable)
        {
            if (BravaNia.IsNullOrDestroyed(skinnable))
                return false;
            foreach (IPlayer player in PlayerRegistry.AllPlayers)
            {
                if (player.Id != _player.Id && player.Skinner._currentSkinnable == skinnable)
                    return true;
            }
            return false;
        }

        private void Interacter_RequestGameActions(Interacter sender, IBase obj)
        {
            if (BravaNia.IsNullOrDestroyed(obj))
                return;
            // While a skinning is under way, this player is offered no new skinning action.
            if (BravaNia.IsValid(_currentSkinnable))
                return;
            // The left side is true when a live held object has the knife's crafting type. The
            // right side is true when slot storage holds a pickup of that type. The
            // non-short-circuit | means the storage lookup runs even when the knife is already in
            // hand.
            if (!(BravaNia.IsNullOrDestroyed(_player.Holder.CurrentObject) || !_player.Holder.CurrentObject.CraftingType.Equals(_toolRequired)) | _player.Inventory.GetSlotStorage().Get<IPickupable>(_toolRequired) != null)
            {
                // The as cast gives null when the object's BaseObject is not skinnable, and the
                // next check then rejects it.
                ISkinnable skinnable = obj.gameObject.GetComponent<BaseObject>() as ISkinnable;
                if(!(BravaNia.IsNullOrDestroyed(skinnable) || !skinnable.CanSkin) && !IsSkinnedByTheOtherPlayer(skinnable))
                    sender.AddGameAction(_action);
            }
        }

        /// <summary>
        /// Required by IGameInputHandler. While skinning, this object is the controller's current
        /// handler, and it reacts to no input.
        /// </summary>
        public void CheckInput()
        {
        }

        public void Skinning_GameAction(IBase obj)
        {
            ISkinnable skinnable = obj.gameObject.GetComponent<BaseObject>() as ISkinnable;
            if(!(BravaNia.IsNullOrDestroyed(skinnable)))
            {
                // Example: with LeatherQuantity 2, a skinned count of 0 or 1 gives rawhide. A
                // count of 2 gives the carcass's own meat type.
                SkinningRewardType rewardType = IsRawhideAvailable(skinnable) ? SkinningRewardType.Rawhide : skinnable.MeatType;
                IPickupable rewardPrefab = GetRewardPrefab(rewardType);
                // The room check comes first, so a full hand shows a notice even when the target
                // is also taken.
                if(!_player.Holder.Storage.CanPush(rewardPrefab))
                {
                    UI.LocalizedNotification.Post(_player, UI.NotificationPriority.Normal, 4f, "SKINNER_NTF_NO_ROOM_FOR_REWARD", rewardPrefab.DisplayName);
                    return;
                }
                if (IsSkinnedByTheOtherPlayer(skinnable))
                    return;
                // Posts the start to the other peers and runs it locally, so the sequence plays on
                // every machine.
                ReplicatedStartSkinning(skinnable);
            }
        }

        #region Skinning mechanism
        private void StartSkinning(ISkinnable skinnable)
        {
            Timing.RunCoroutine(Skinning_Sequence(skinnable));
        }

        /// <summary>
        /// Clears the target first, because the abort checks in the sequence read
        /// _currentSkinnable. Only the owning peer gets its input maps, handler and raycaster back.
        /// </summary>
        private void FinishSkinning()
        {
            _currentSkinnable = null;
            _player.Character.ShowCurrentItem();
            _player.Character.CrossFade("SKINNING_PRIMARY", 0.1f, 3, 1f);
            _player.Character.CrossFade("SKINNING_PRIMARY", 0.1f, 7, 1f);
            if (_player.IsOwner)
            {
                _player.Input.SetAndCacheMapsEnabled(true);
                _controller.CurrentHandler = null;
                _controller.Raycaster.Reset();
            }
        }

        private IEnumerator<float> Skinning_Sequence(ISkinnable skinnable)
        {
            _currentSkinnable = skinnable;
            // If two players claim the same target, player 1's skinning is finished. Player 1 then
            // stops, and the other player carries on.
            if(Game.Mode.IsMultiplayer() && IsSkinnedByTheOtherPlayer(skinnable))
            {
                PlayerUtilities.GetPlayerFromId(1).Skinner.FinishSkinning();
                if(_player.Id == 1)
                    yield break;
            }
            // Input locks and UI changes apply only on the owner's machine. Remote copies only
            // play visuals.
            if (_player.IsOwner)
            {
                _controller.CurrentHandler = this;
                _player.Input.SetAndCacheMapsEnabled(false);
                _player.Input.SetCursorEnabled(false);
                _player.PlayerUI.Refresh(UI.RefreshUIMode.Clear);
            }
            _player.Character.HideCurrentItem();
            GameObject knifeProxy = _player.Holder.Proxies.GetProxy(new CraftingType(AttributeType.Refined, InteractiveType.TOOLS_KNIFE));
            knifeProxy.SetActive(true);
            // Play skinning sound
            bool rawhideAvailable = IsRawhideAvailable(skinnable);
            AudioClip[] skinningAudioClips;
            // Crabs always use the crab sounds. Other carcasses use leather or meat sounds,
            // depending on whether rawhide is still due.
            if (skinnable.CraftingType.InteractiveType == InteractiveType.ANIMALS_CRAB)
                skinningAudioClips = _skinCrabAudioClips;
            else
                skinningAudioClips = rawhideAvailable ? _skinLeatherAudioClips : _skinMeatAudioClips;
            AudioManager.GetAudioPlayer().Play3D(skinningAudioClips, skinnable.transform.position, AudioMixerChannel.FX, AudioRollOffDistance.Far, AudioPlayMode.Single);
            // Play skinning animation
            _player.Character.CrossFade("SKINNING_PRIMARY", 0.1f, 3, 0f);
            _player.Character.CrossFade("SKINNING_PRIMARY", 0.1f, 7, 0f);
            // The predicate acts only for player 1 in multiplayer. It finishes this skinning if
            // another player holds the target. Once the target is gone, it hides the knife and
            // returns true. Everyone else waits the full time.
            yield return Timing.WaitUntilDone(PrinelixTiming.BreakedWait(0.33f, () =>
            {
                if (!Game.Mode.IsMultiplayer() || _player.Id != 1)
                    return false;
                if (IsSkinnedByTheOtherPlayer(_currentSkinnable))
                {
                    FinishSkinning();
                }
                if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
                {
                    knifeProxy.SetActive(false);
                    return true;
                }
                return false;
            }));
            // A non-null but destroyed target still needs cleanup here. A null target means
            // FinishSkinning already ran inside the predicate, so the sequence just stops.
            if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
            {
                if (_currentSkinnable != null)
                {
                    knifeProxy.SetActive(false);
                    FinishSkinning();
                }
                yield break;
            }
            // The blood effect is placed at the origin of _bloodParent without keeping its world
            // position.
            GameObject bloodInstance = GameObject.Instantiate(_bloodPrefab);
            bloodInstance.transform.SetParent(_bloodParent, false);
            bloodInstance.transform.localPosition = Vector3.zero;
            yield return Timing.WaitUntilDone(PrinelixTiming.BreakedWait(2.67f, () =>
            {
                if (!Game.Mode.IsMultiplayer() || _player.Id != 1)
                    return false;
                if (IsSkinnedByTheOtherPlayer(_currentSkinnable))
                {
                    FinishSkinning();
                }
                if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
                {
                    knifeProxy.SetActive(false);
                    return true;
                }
                return false;
            }));
            if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
            {
                if (_currentSkinnable != null)
                {
                    knifeProxy.SetActive(false);
                    FinishSkinning();
                }
                yield break;
            }
            // Show reward
            knifeProxy.SetActive(false);
            // Uses the rawhide decision made at the start, so the proxy matches the sound that was
            // played.
            InteractiveType proxyType = rawhideAvailable ? InteractiveType.CRAFTING_RAWHIDE : InteractiveType.FOOD_MEAT;
            GameObject rewardProxy = _player.Holder.Proxies.GetProxy(new CraftingType(AttributeType.None, proxyType));
            rewardProxy.SetActive(true);
            yield return Timing.WaitUntilDone(PrinelixTiming.BreakedWait(1.2f, () =>
            {
                if (!Game.Mode.IsMultiplayer() || _player.Id != 1)
                    return false;
                if (IsSkinnedByTheOtherPlayer(_currentSkinnable))
                {
                    FinishSkinning();
                }
                if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
                {
                    rewardProxy.SetActive(false);
                    return true;
                }
                return false;
            }));
            if (BravaNia.IsNullOrDestroyed(_currentSkinnable))
            {
                if (_currentSkinnable != null)
                {
                    rewardProxy.SetActive(false);
                    FinishSkinning();
                }
                yield break;
            }
            rewardProxy.SetActive(false);
            // This is the only call to Skin, and it always reports success, so the failure branch
            // is never reached from here.
            Skin(skinnable, true);
            FinishSkinning();
        }

        private void Skin(ISkinnable skinnable, bool succeeded)
        {
            if (succeeded)
            {
                // Example: with LeatherQuantity 1 and Quantity 2, the first skin gives rawhide and
                // the next two give meat. After the third, Skinned is 3, which is at least 1 + 2,
                // so the carcass is finished by skinnable.Skin.
                if (skinnable.Skinned < skinnable.LeatherQuantity)
                {
                    // Every peer runs the sequence, but only the master creates items, so each
                    // reward exists once.
                    if(Game.Mode.IsMaster())
                        CreateLeather(skinnable);
                }
                else
                {
                    if(Game.Mode.IsMaster())
                        CreateMeat(skinnable);
                }
                // The count goes up on every peer, which keeps the rawhide-or-meat choice in step
                // across machines.
                skinnable.Skinned++;
                if (skinnable.Skinned >= skinnable.Quantity + skinnable.LeatherQuantity)
                {
                    skinnable.Skin(_player);
                }
            }
            else
            {
                skinnable.FailedAttempts++;
                // The third failed attempt ends the carcass, and it gives no further rewards.
                if(skinnable.FailedAttempts >= 3)
                {
                    if(_player.IsOwner)
                        CreateScraps();
                    skinnable.Skin(_player);
                }
            }
            PlayAudio(succeeded);
        }

        private void PlayAudio(bool succeeded)
        {
            if(succeeded)
            {
                // The success voice has a 30-second cooldown. The failure voice has none.
                if(Time.time - _successAudioTimer > 30f)
                {
                    // Any gender other than Male uses the female clip set.
                    AudioManager.GetAudioPlayer().Play3D((_player.Gender == PlayerGender.Male ? _successAudioClips : _successAudioClipsFemale), _player.transform.position, AudioMixerChannel.Voice, AudioRollOffDistance.Far, AudioPlayMode.Single);
                    _successAudioTimer = Time.time;
                }
            }
            else
            {
                AudioManager.GetAudioPlayer().Play3D(_failureAudioClips, _player.transform.position, AudioMixerChannel.Voice, AudioRollOffDistance.Far, AudioPlayMode.Single);
            }
        }

        private void CreateScraps()
        {
        }

        private void CreateLeather(ISkinnable skinnable)
        {
            // A new networked rawhide with a fresh id goes into the player's hand storage through
            // a replicated push.
            InteractiveObject rawhide = MultiplayerMng.Instantiate<InteractiveObject>(_rawhidePrefab.PrefabId, MiniGuid.New());
            _player.Holder.Storage.ReplicatedPush(rawhide);
        }

        private void CreateMeat(ISkinnable skinnable)
        {
            InteractiveObject meat = MultiplayerMng.Instantiate<InteractiveObject>(GetRewardPrefab(skinnable.MeatType).PrefabId, MiniGuid.New());
            MeatProvenance provenance = GetProvenance(skinnable.CraftingType.InteractiveType);
            // Meat goes through a replicated message so that each peer can apply the provenance
            // before storing it.
            ReplicatedHandleMeat(meat, provenance);
        }

        /// <summary>
        /// Carries the start of a skinning to the other peers, which run the same sequence for that
        /// player.
        /// </summary>
        private class ReplicateStartSkinning : MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [Replicate] public ISkinnable Skinnable;

            public override void OnPeer()
            {
                Player.Skinner.StartSkinning(Skinnable);
            }
        }

        private class ReplicateHandleMeat : I_MultiplayerMessage
        {
            [Replicate] public IPlayer Player;
            [I_Replicate] public InteractiveObject Meat;
            /// <summary>
            /// The provenance travels as a byte and is cast back to the enum on arrival.
            /// </summary>
            [Replicate] public byte Provenance;

            public override void OnPeer()
            {
                Player.Skinner.HandleMeat(Meat, (MeatProvenance)Provenance);
            }
        }

        private void HandleMeat(InteractiveObject meat, MeatProvenance provenance)
        {
            // Only food objects carry a provenance. Anything else is stored without one.
            InteractiveObject_FOOD food = meat as InteractiveObject_FOOD;
            if (food != null)
                food.Provenance = provenance;
            _player.Holder.Storage.Push(meat);
        }

        private bool IsRawhideAvailable(ISkinnable skinnable)
        {
            // Example: with LeatherQuantity 3, rawhide is due while Skinned is 0, 1 or 2. A
            // carcass with no leather never gives rawhide.
            return skinnable.LeatherQuantity > 0 && skinnable.Skinned < skinnable.LeatherQuantity;
        }

        private InteractiveObject GetRewardPrefab(SkinningRewardType rewardType)
        {
            switch (rewardType)
            {
                case SkinningRewardType.Small: return _smallMeatPrefab;
                case SkinningRewardType.Medium: return _mediumMeatPrefab;
                case SkinningRewardType.Large: return _largeMeatPrefab;
                case SkinningRewardType.Rawhide: return _rawhidePrefab;
                // Any other reward type gives no prefab.
                default: return null;
            }
        }

        private MeatProvenance GetProvenance(InteractiveType type)
        {
            switch (type)
            {
                case InteractiveType.ANIMALS_CRAB:     return MeatProvenance.Crab;
                case InteractiveType.ANIMALS_BOAR:     return MeatProvenance.Boar;
                case InteractiveType.ANIMALS_SNAKE:    return MeatProvenance.Snake;
                case InteractiveType.ANIMALS_BAT:      return MeatProvenance.Bat;
                case InteractiveType.ANIMALS_SEAGULL:  return MeatProvenance.Seagull;
                case InteractiveType.ANIMALS_FISH:     return MeatProvenance.Fish;
                // Sharks and stingrays count as fish for the meat they give.
                case InteractiveType.ANIMALS_SHARK:    return MeatProvenance.Fish;
                case InteractiveType.ANIMALS_STINGRAY: return MeatProvenance.Fish;
                default:                               return MeatProvenance.Other;
            }
        }

        private void ReplicatedStartSkinning(ISkinnable skinnable)
        {
            if (Game.Mode.IsMultiplayer())
            {
                var message = new ReplicateStartSkinning()
                {
                    Player = _player,
                    Skinnable = skinnable
                };
                // The message is posted before the local start, and in single player only the
                // local start runs.
                message.Post();
            }
            StartSkinning(skinnable);
        }

        private void ReplicatedHandleMeat(InteractiveObject meat, MeatProvenance provenance)
        {
            if (Game.Mode.IsMultiplayer())
            {
                var message = new ReplicateHandleMeat()
                {
                    Player = _player,
                    Meat = meat,
                    Provenance = (byte)provenance
                };
                message.Post();
            }
            HandleMeat(meat, provenance);
        }
        #endregion
    }
}
