/*
 * A plain per-month climate record of temperatures, humidity, ocean temperature, heat-wave figures
 * and UV index, with no behavior.
 */
namespace Prinelix
{
    public class MonthData
    {
        public string Name;
        public float MinTemp;
        public float MaxTemp;
        public float ApparentMinTemp;
        public float ApparentMaxTemp;
        public float RelativeHumidity;

        public float OceanTemperature;

        public int HeatWaveChance;

        public int HeatWaveDays;

        public int UVIndex;
    }
}
