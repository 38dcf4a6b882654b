// Stand-in for Ceto (ocean): a sea height query at a point, answered by Ocean.QueryWaves.
namespace Ceto
{
    public struct WaveQueryResult
    {
        public float height;
    }

    public class WaveQuery
    {
        public float posX;
        public float posZ;
        public WaveQueryResult result;

        public WaveQuery()
        {
        }

        public WaveQuery(float x, float z)
        {
            posX = x;
            posZ = z;
        }
    }
}
