// Stand-in for MEC (More Effective Coroutines): the update segments a coroutine can run in.
namespace MEC
{
    public enum Segment
    {
        Invalid = -1,
        Update,
        FixedUpdate,
        LateUpdate,
        SlowUpdate,
        RealtimeUpdate,
        EndOfFrame,
    }
}
