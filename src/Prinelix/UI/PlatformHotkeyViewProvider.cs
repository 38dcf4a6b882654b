/*
 * Holds a keyboard and a d-pad hotkey view side by side and forwards each call to the one that
 * fits the player's current input. SetPlayer must run first, since it creates both views as
 * children at the local origin; Initialize then fills both with the same hotkeys. Show records the
 * chosen view so that Hide closes that same one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    public class PlatformHotkeyViewProvider : HotkeyView, INeedPlayerComponent
    {
        [SerializeField]
        private HotkeyView _kbViewPrefab;
        [SerializeField]
        private HotkeyView _dpViewPrefab;

        private HotkeyView _kbView;
        private HotkeyView _dpView;
        private HotkeyView _view;
        private IPlayer _player;

        public IPlayer Player
        {
            get
            {
                return _player;
            }
        }

        private HotkeyView GetView()
        {
            // A player whose input has no joystick gets the keyboard view; any joystick selects
            // the d-pad view.
            if (!RewiredUtilities.HasJoystick(Player.Input))
            {
                return _kbView;
            }

            return _dpView;
        }

        public override void OnAssignmentCreated()
        {
            GetView().OnAssignmentCreated();
        }

        public override void OnAssignmentRemoved()
        {
            GetView().OnAssignmentRemoved();
        }

        public override void OnAssignmentFailed()
        {
            GetView().OnAssignmentFailed();
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;

            _kbView = Instantiate(_kbViewPrefab);
            _kbView.transform.SetParent(transform, false);
            _kbView.transform.localPosition = Vector3.zero;
            _kbView.transform.localRotation = Quaternion.identity;

            _dpView = Instantiate(_dpViewPrefab);
            _dpView.transform.SetParent(transform, false);
            _dpView.transform.localPosition = Vector3.zero;
            _dpView.transform.localRotation = Quaternion.identity;
        }

        public override void Initialize(IEnumerable<HotkeyData> hotkeys)
        {
            _kbView.Initialize(hotkeys);
            _dpView.Initialize(hotkeys);
        }

        public override void Show()
        {
            // Caching keeps Hide pointed at the shown view even if a joystick is plugged in or
            // removed in between.
            _view = GetView();
            _view.Show();
        }

        public override void Hide()
        {
            // Hide before any Show, or twice in a row, does nothing.
            if (_view == null)
            {
                return;
            }

            _view.Hide();
            _view = null;
        }
    }
}
