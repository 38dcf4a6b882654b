// Stand-in for MEC (More Effective Coroutines): the handle of a running coroutine.
using System;

namespace MEC
{
    public struct CoroutineHandle : IEquatable<CoroutineHandle>
    {
        private readonly int _id;

        internal CoroutineHandle(int id)
        {
            _id = id;
        }

        internal int Id => _id;

        /// <summary>True for a handle that RunCoroutine returned; false for a default handle.</summary>
        public bool IsValid => _id != 0;

        /// <summary>Setting false kills the coroutine.</summary>
        public bool IsRunning
        {
            get => _id != 0 && Timing.IsRunningInternal(this);
            set
            {
                if (!value)
                    Timing.KillCoroutines(this);
            }
        }

        public bool Equals(CoroutineHandle other) => _id == other._id;

        public override bool Equals(object other) => other is CoroutineHandle handle && Equals(handle);

        public override int GetHashCode() => _id;

        public static bool operator ==(CoroutineHandle a, CoroutineHandle b) => a._id == b._id;

        public static bool operator !=(CoroutineHandle a, CoroutineHandle b) => a._id != b._id;
    }
}
