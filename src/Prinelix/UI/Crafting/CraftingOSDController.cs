/*
 * Shows an on-screen hint panel while the player's crafter is placing something and hides it when
 * placing stops. SetPlayer subscribes to the crafter's placing events, so it must be called before
 * any placing can reach the view. OnDestroy unsubscribes only if SetPlayer ran.
 */
namespace Prinelix.UI.Crafting
{
    using Prinelix.Crafting;

    public class CraftingOSDController : Prinelix.UI.ControllerBase, INeedPlayerComponent
    {
        private CraftingOSDView _view = null;
        private IPlayer _player = null;
        private Crafter _crafter = null;

        public IPlayer Player => _player;

        public override void SetView(ViewAdapterBase view)
        {
            _view = view as CraftingOSDView;
        }

        public void SetPlayer(IPlayer player)
        {
            _player = player;
            _crafter = _player.Crafter;

            _crafter.StartedPlacing += Crafter_StartedPlacing;
            _crafter.StoppedPlacing += Crafter_StoppedPlacing;
        }

        private void OnDestroy()
        {
            if (_crafter != null)
            {
                _crafter.StartedPlacing -= Crafter_StartedPlacing;
                _crafter.StoppedPlacing -= Crafter_StoppedPlacing;
            }
        }

        /// <summary>
        /// Shows nothing when HUD information is turned OFF in the general settings; hiding always
        /// happens.
        /// </summary>
        private void Crafter_StartedPlacing()
        {
            if (Options.GeneralSettings.HudInformation == Quality_HUDInformation.OFF)
            {
                return;
            }

            _view.Show();
        }

        private void Crafter_StoppedPlacing()
        {
            _view.Hide();
        }
    }
}
