// Sits on a character's animated model and knows the player the model belongs to, so the events the
// model's animations raise reach that player.
using UnityEngine;

namespace Prinelix
{
    public class AnimationEventPlayer : MonoBehaviour
    {
        /// <summary>
        /// The player whose model this is; null until the renderer sets it.
        /// </summary>
        public IPlayer Player { get; private set; }

        public void SetPlayer(IPlayer player)
        {
            Player = player;
        }
    }
}
