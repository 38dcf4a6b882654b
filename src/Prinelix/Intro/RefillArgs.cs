/*
 * Carries the player, the refill target and the held object into RefillerBase.DoRefill.
 */
namespace Prinelix.Intro
{
    public struct RefillArgs
    {
        public IPlayer Player { get; set; }
        public IHaveFuel Refillable { get; set; }
        public IBase Obj { get; set; }
    }
}
