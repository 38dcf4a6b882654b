/*
 * Highlights the object under the player's aim by passing Raycaster enter and leave events on to
 * ISelectable targets. Entering deselects the previous selectable and selects the new object if it
 * is ISelectable; leaving deselects it. Only the owning player acts on these events, and
 * CheckInput calls Select again on every poll while something is selected. Initialize subscribes
 * and OnDestroy unsubscribes. SetPlayer must run before any event or CheckInput, since each
 * dereferences the player.
 */
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// Manages selecting objects from the Raycaster.
    /// </summary>
    public class Selecter : MonoBehaviour, IGameInputHandler
    {
        [SerializeField]
        private Color _selectedColor;

        private IGameInputController _controller;

        private ISelectable _selectable;
        private IPlayer _player;
        
        /// <summary>
        /// Shader globals apply to every shader that reads these properties, not just this object's
        /// materials.
        /// </summary>
        private void Awake()
        {
            Shader.SetGlobalColor("_HighlightRimColor", _selectedColor);
            Shader.SetGlobalFloat("_HighlightRimPower", 1f);
        }

        public void Initialize(IGameInputController controller)
        {
            _controller = controller;
            _controller.Raycaster.EnterObject += Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject += Raycaster_LeaveObject;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
        }

        private void OnDestroy()
        {
            // If Initialize never ran, there is nothing to unsubscribe.
            if (BravaNia.IsNullOrDestroyed(_controller))
            {
                return;
            }

            _controller.Raycaster.EnterObject -= Raycaster_EnterObject;
            _controller.Raycaster.LeaveObject -= Raycaster_LeaveObject;
        }

        public void CheckInput()
        {
            if (!_player.IsOwner)
            {
                return;
            }
            
            if (!_selectable.IsNullOrDestroyed())
            {
                _selectable.Select(_player);
            }
        }

        private void Raycaster_EnterObject(IBase obj)
        {
            if (!_player.IsOwner)
            {
                return;
            }
            
            if (!_selectable.IsNullOrDestroyed())
            {
                _selectable.Deselect();
            }
            
            // An object that is not ISelectable leaves _selectable null, so nothing stays
            // highlighted.
            _selectable = obj as ISelectable;

            if (!_selectable.IsNullOrDestroyed())
            {
                _selectable.Select(_player);
            }
        }

        private void Raycaster_LeaveObject(IBase obj)
        {
            if (!_player.IsOwner)
            {
                return;
            }
            
            if (!_selectable.IsNullOrDestroyed())
            {
                _selectable.Deselect();
            }
            _selectable = null;
        }
    }
}
