/*
 * Smooths replicated positions and rotations by moving a current value a fraction of the way
 * toward a target on every Get call, so it closes the gap quickly at first and then more slowly.
 * The historical variants queue timestamped targets and chase the oldest one until within a
 * tolerance, then move on to the next, so intermediate values are passed through in order.
 */
using UnityEngine;

namespace Renmelia
{
    public abstract class ZenoSync<T> : IBaseSync<T> where T : System.IEquatable<T>
    {
        public T Target = default(T);

        public T Current = default(T);

        public float Factor = 15f;

        public virtual void Set(T target)
        {
            this.Target = target;
        }

        internal abstract T Lerp(T a, T b, float t);

        public void SetStart(T start)
        {
            this.Current = start;
        }

        public virtual T Get()
        {
            float unscaledDeltaTime = Time.unscaledDeltaTime;
            // The fraction is unscaledDeltaTime * Factor; with Factor 15 at 60 frames per second
            // it is 0.25, so from 0 toward 10 Current goes to 2.5 and then 4.375. Vector3.Lerp and
            // Quaternion.Slerp clamp it to 1, so frames of 1/15 second or longer snap to Target.
            this.Current = this.Lerp(this.Current, this.Target, unscaledDeltaTime * Factor);
            return this.Current;
        }
    }

    public abstract class HistoricalZenoSync<T> : ZenoSync<T> where T : System.IEquatable<T>
    {
        protected struct Key
        {
            public readonly T Value;

            public readonly float Time;

            public Key(T value, float time)
            {
                this.Value = value;
                this.Time = time;
            }
        }

        protected readonly System.Collections.Generic.List<Key> Keys = new System.Collections.Generic.List<Key>();

        public float CloseEnough = 0.2f;

        public int MaxSize = 5;

        internal abstract float Distance(T a, T b);

        public override void Set(T target)
        {
            if (target.Equals(this.Target))
            {
                return;
            }
            this.Target = target;

            // In the same frame as the oldest queued key, a new target only updates Target.
            if (this.Keys.Count != 0 && Time.unscaledTime <= this.Keys[0].Time)
            {
                return;
            }
            this.Keys.Add(new Key(target, Time.unscaledTime));
            this.Keys.Sort((Key a, Key b) => a.Time.CompareTo(b.Time));
            // Trimming happens once the count reaches MaxSize, so with 5 at most four keys remain
            // after Set.
            if (this.Keys.Count == this.MaxSize)
            {
                this.Keys.RemoveAt(0);
            }
        }
        
        public override T Get()
        {
            // With no queued keys Current stays where it is instead of following Target.
            if (this.Keys.Count == 0)
            {
                return this.Current;
            }
            var unscaledDeltaTime = Time.unscaledDeltaTime;
            this.Current = this.Lerp(this.Current, this.Keys[0].Value, this.Factor * unscaledDeltaTime);
            // CloseEnough is in distance units for positions and in degrees for rotations,
            // following each subclass's Distance.
            if (this.Distance(this.Current, this.Keys[0].Value) <= this.CloseEnough)
            {
                this.Keys.RemoveAt(0);
            }
            return this.Current;
        }

        public override string ToString()
        {
            return base.ToString() + "[" + this.Keys.Count.ToString() + "]";
        }
    }

    public class ZenoSyncPos : ZenoSync<Vector3>
    {
        internal override Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return Vector3.Lerp(a, b, t);
        }
    }

    public class ZenoSyncRot : ZenoSync<Quaternion>
    {
        internal override Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return Quaternion.Slerp(a, b, t);
        }
    }

    public class HistoricalZenoSyncPos : HistoricalZenoSync<Vector3>
    {
        internal override float Distance(Vector3 a, Vector3 b)
        {
            return Vector3.Distance(a, b);
        }

        internal override Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return Vector3.Lerp(a, b, t);
        }
    }

    public class HistoricalZenoSyncRot : HistoricalZenoSync<Quaternion>
    {
        internal override float Distance(Quaternion a, Quaternion b)
        {
            return Quaternion.Angle(a, b);
        }

        internal override Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return Quaternion.Slerp(a, b, t);
        }
    }
}
