/*
 * Gives a tick's time step: inside a physics step, the fixed delta times the integer value of its
 * Rate; otherwise, the frame delta.
 */
namespace Prinelix
{
    public class FixedTime
    {
        public static float TimeStep(IFixedTick tickable)
        {
            if (UnityEngine.Time.inFixedTimeStep)
            {
                return UnityEngine.Time.fixedDeltaTime * (int)tickable.Rate;
            }
            else
            {
                return UnityEngine.Time.deltaTime;
            }
        }
    }
}
