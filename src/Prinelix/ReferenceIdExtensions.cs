// The game's lookup of a saved object by its reference id, wherever in the world it is (every zone and the dynamic container).
using Renmelia;

namespace Prinelix
{
    public static class ReferenceIdExtensions
    {
        /// <summary>
        /// The object with this reference id, searched across the world, or default(T).
        /// </summary>
        public static T FindObject<T>(this MiniGuid referenceId, bool includeInactive = false)
            where T : ISaveableReference
        {
            return MultiplayerMng.FindObject<T>(referenceId, includeInactive);
        }
    }
}
