/*
 * With orReserved true, Reserved counts as open; with false, only OpenState.Open counts.
 */
namespace Prinelix.UI
{
    public static class OpenStateExt
    {
        public static bool IsOpen(this OpenState openState, bool orReserved = true)
        {
            if (orReserved)
                return openState != OpenState.Closed;

            return openState == OpenState.Open;
        }
    }
}
