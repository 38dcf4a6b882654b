/*
 * Contract for a player that gathers the transform, Photon Bolt multiplayer state, Rewired input
 * and the per-player components behind one interface. Those components include the camera,
 * movement, UI, inventory, crafting, skills and audio. Most members are read-only properties.
 * Input, camera and UI are supplied through the SetInput, SetCamera and SetUI methods. Id, Gender
 * and Peer have public setters.
 */
using Prinelix.Crafting;
using Renmelia;
using Photon.Bolt;
using Rewired;
using UnityEngine;

namespace Prinelix
{
    public interface IPlayer : ISaveable, IIdleUntilInitialized
    {
        Transform transform { get; }

        IPlayerState MultiplayerState { get; }

        bool IsOwner { get; }
        int Id { get; set; }
        int Gender { get; set; }

        PlayerCamera PlayerCamera { get; }

        Movement Movement { get; }

        Rewired.Player Input { get; }

        PlayerUI PlayerUI { get; }

        PlayerSpeech PlayerSpeech { get; }

        Character Character { get; }

        Statistics Statistics { get; }

        Inventory Inventory { get; }

        User User { get; }

        Interacter Interacter { get; }
        Holder Holder { get; }

        HotkeyController Hotkeys { get; }
        Crafter Crafter { get; }
        FireLighter Lighter { get; }
        Skinner Skinner { get; }
        Dragger Dragger { get; }
        GameInputController GameInput { get; }

        Audio Audio { get; }

        DeveloperMode DeveloperMode { get; }
        PlayerSkills PlayerSkills { get; }
        PlayerExperience PlayerExperience { get; }
        SpyGlass SpyGlass { get; }
        Achievements Achievements { get; }
        Peer Peer { get; set; }

        void SetInput(Rewired.Player input);

        void SetCamera(PlayerCamera playerCamera);

        void SetUI(PlayerUI playerUI);

        /// <summary>
        /// Controller rumble set by a motor index, a motor level and a duration.
        /// </summary>
        void SetVibration(int motorIndex, float motorLevel, float duration);
    }
}
