/*
 * Base listener for a networked entity that returns its replicated state as a chosen type and logs
 * attach and detach with the attach token and whether this side owns the entity.
 */
using System.Runtime.CompilerServices;
using Photon.Bolt;
using Prinelix;

namespace Renmelia
{
    public class MultiplayerBehaviour : EntityEventListener<IState>
    {
        public T GetMultiplayerState<T>() where T : IState
        {
            // The cast throws if the entity's state is not a T.
            return (T) (object) this.state;
        }

        public override void Attached()
        {
            MultiplayerMng.Log(this.ToString() + " " + MultiplayerTokens.GetDesc(this.entity.AttachToken) + ", " +
                               (this.entity.IsOwner ? "Owned" : "Replicant") + " Attached", "attach/detach");
        }

        public override void Detached()
        {
            MultiplayerMng.Log(this.ToString() + " " + MultiplayerTokens.GetDesc(this.entity.AttachToken) + ", " +
                               (this.entity.IsOwner ? "Owned" : "Replicant") + " Dettached", "attach/detach");
        }
    }
}
