/*
 * Keeps the in-game date as a year plus a zero-based month and day. The date is seeded at startup
 * from the world seed and moves forward one day each time GameTime raises DayTick. The Day and
 * Month setters carry overflow upward: pushing Day past a month's end resets it to 0 and bumps
 * Month, and Month in turn wraps into the next year. When GameTime raises NewDayTick, the calendar
 * passes it on through its own serialized event along with the count of elapsed days. Save and
 * Load keep the date and each month's heat wave day count, keyed by month name.
 */
using System;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix
{
    // --------------------------------------------------------------------------------------------------------------
    public class GameCalendar : Singleton<GameCalendar>, IPersistentSaveable
    {
        // ----------------------------------------------------------------------------------------------------------
        #region Private Members

        [SerializeField] private int _year;
        /// <summary>
        /// Zero-based month: 0 is January and 11 is December. It indexes MonthsData directly.
        /// </summary>
        [SerializeField] private int _month;
        /// <summary>
        /// Zero-based day of the month, so 0 is the 1st.
        /// </summary>
        [SerializeField] private int _day;
        /// <summary>
        /// Counts the DayTick events handled so far and is carried across saves. It is 0 on the
        /// first day and is never reset.
        /// </summary>
        [SerializeField] private int _daysElapsed;
        [SerializeField] private DayTickEvent _newDayTick;
        
        #endregion

        // ----------------------------------------------------------------------------------------------------------
        #region Public Properties

        public int Year
        {
            get { return _year; }
        }

        public int Month
        {
            get { return _month; }
            set
            {
                _month = value;
                
                // Only one step of overflow is handled. Any value above 11 becomes 0 and the year
                // goes up by one, so both Month = 12 and Month = 20 give January of the next year.
                if (_month > 11)
                {
                    _month = 0;
                    _year++;
                }
            }
        }

        public int Day
        {
            get { return _day; }
            set
            {
                _day = value;
                
                // DateTime.DaysInMonth takes a one-based month, hence Month + 1, and subtracting 1
                // gives the last zero-based day. Example: February 2022 has 28 days, so Day = 28
                // exceeds 27, resets to 0 and moves Month to 2 (March). On December 31 (Month 11,
                // Day 30), Day++ rolls Month to 12, which the Month setter wraps to 0 while
                // incrementing the year.
                if (_day > DateTime.DaysInMonth(_year, Month + 1) - 1)
                {
                    _day = 0;
                    Month++;
                }
            }
        }

        public int DaysElapsed
        {
            get { return _daysElapsed; }
        }

        public int DaysAlive
        {
            // Counts the current day as day one, so this is 1 before any DayTick.
            get { return DaysElapsed + 1; }
        }

        public DayTickEvent NewDayTick
        {
            get { return _newDayTick; }
        }
        
        #endregion

        // ----------------------------------------------------------------------------------------------------------
        #region Public Methods

        public MonthData CurrentMonthData
        {
            // Valid only while Month is in 0..11, matching the twelve entries of MonthsData.
            get { return MonthsData[Month]; }
        }
        
        private void Awake()
        {
            // The year is set before Month and Day because the Day setter reads the month length,
            // including February in leap years, from _year.
            _year = 2022;
            // Seeding from the world seed means the same seed always produces the same starting
            // month and day.
            var random = new SharpNeatLib.Maths.FastRandom(StrandedWorld.WORLD_SEED);
            Month = random.Next(0, 12);
            // The upper bound passed to Next is the month's day count and is exclusive. The
            // largest possible result is therefore the last zero-based day, so the Day setter
            // never rolls over here.
            Day = random.Next(0, DateTime.DaysInMonth(_year, Month + 1));
            
            // The calendar advances only through these two handlers; it never reads GameTime's
            // clock values directly.
            Singleton<GameTime>.Instance.DayTick += GameTime_DayTick;
            Singleton<GameTime>.Instance.NewDayTick += GameTime_NewDayTick;
        }

        protected override void OnDestroy()
        {
            // Instance may already be gone during teardown, so the check avoids unsubscribing from
            // a missing GameTime. base.OnDestroy then clears the calendar's own singleton slot.
            if (Singleton<GameTime>.Instance != null)
            {
                Singleton<GameTime>.Instance.DayTick -= GameTime_DayTick;
                Singleton<GameTime>.Instance.NewDayTick -= GameTime_NewDayTick;                
            }

            base.OnDestroy();
        }

        private void GameTime_DayTick()
        {
            // Day++ goes through the setter, so month and year rollover happen here.
            Day++;
            _daysElapsed++;
        }

        private void GameTime_NewDayTick()
        {
            // By the time this runs, the DayTick at midnight has already incremented _daysElapsed,
            // because GameTime raises NewDayTick only later, once the clock passes its start hour.
            NewDayTick?.Invoke(_daysElapsed);
        }
        
        public string GetDate()
        {
            // Example: Day 4 in March gives "05-MAR". PadLeft makes single-digit days two
            // characters wide.
            return $"{(Day + 1).ToString().PadLeft(2, '0')}-{CurrentMonthData.Name}";
        }

        public JObject Save()
        {
            var jObject = new JObject();
            // The values written are zero-based, exactly as held in memory.
            jObject.AddField(nameof(Year), _year);
            jObject.AddField(nameof(Month), Month);
            jObject.AddField(nameof(Day), Day);
            jObject.AddField(nameof(DaysElapsed), _daysElapsed);

            var monthsDataJObject = new JObject();
            // Month names become the keys of the nested object, so renaming a MonthsData entry
            // stops saves written under the old name from matching it on load.
            for (int i = 0; i < MonthsData.Length; i++)
            {
                MonthData monthData = MonthsData[i];
                var monthDataJObject = new JObject();
                monthDataJObject.AddField(nameof(monthData.HeatWaveDays), monthData.HeatWaveDays);
                monthsDataJObject.AddField(monthData.Name, monthDataJObject);
            }
            jObject.AddField(nameof(MonthsData), monthsDataJObject);
            
            return jObject;
        }

        public void Load(JObject data)
        {
            var yearDataJObject = data.GetField(nameof(Year));
            // Order matters here. The year is restored first, then Month, then Day, because the
            // Day setter measures the month's length from the year and month already restored.
            // Month and Day go through their setters, so an out-of-range saved value is rolled
            // forward rather than stored as it is.
            _year = yearDataJObject.GetValue<int>();
            
            var monthDataJObject = data.GetField(nameof(Month));
            var month = monthDataJObject.GetValue<int>();
            Month = month;
            
            var dayDataJObject = data.GetField(nameof(Day));
            var day = dayDataJObject.GetValue<int>();
            Day = day;
            
            var daysElapsedJObject = data.GetField(nameof(DaysElapsed));
            var daysElapsed = daysElapsedJObject.GetValue<int>();
            // Assigned to the field directly, so loading raises no event.
            _daysElapsed = daysElapsed;

            var monthsDataJObject = data.GetField(nameof(MonthsData));
            // Saves without the MonthsData section leave the heat wave counts already in memory
            // untouched.
            if (monthsDataJObject != null)
            {
                for (int i = 0; i < MonthsData.Length; i++)
                {
                    MonthData monthData = MonthsData[i];
                    var monthDataName = monthsDataJObject.GetField(monthData.Name);
                    var heatWaveDays = monthDataName.GetField(nameof(monthData.HeatWaveDays)).GetValue<int>();
                    monthData.HeatWaveDays = heatWaveDays;
                }
            }
        }
        #endregion

        // ----------------------------------------------------------------------------------------------------------
        #region Statics

        public readonly MonthData[] MonthsData =
        {
            new MonthData()
            {
                // Entries must stay in calendar order because Month indexes this array. Name is
                // both the save key and the label in GetDate. HeatWaveDays is not set in these
                // initialisers, and within this class only Load writes it.
                Name = "JAN", 
                MinTemp = 65.6f, 
                MaxTemp = 80.1f,
                RelativeHumidity = 55,
                OceanTemperature = 76,
                HeatWaveChance = 0,
                UVIndex = 5
            },
            new MonthData()
            {
                Name = "FEB", 
                MinTemp = 65.4f, 
                MaxTemp = 80.5f,
                RelativeHumidity = 69.5f,
                OceanTemperature = 76,
                HeatWaveChance = 0,
                UVIndex = 5
            },
            new MonthData()
            {
                Name = "MAR", 
                MinTemp = 67.2f, 
                MaxTemp = 81.6f,
                RelativeHumidity = 66,
                OceanTemperature = 76,
                HeatWaveChance = 0,
                UVIndex = 5
            },
            new MonthData()
            {
                Name = "APR", 
                MinTemp = 68.7f, 
                MaxTemp = 82.8f,
                RelativeHumidity = 63.5f,
                OceanTemperature = 76,
                HeatWaveChance = 0,
                UVIndex = 6
            },
            new MonthData()
            {
                Name = "MAY", 
                MinTemp = 70.3f, 
                MaxTemp = 84.7f,
                RelativeHumidity = 61,
                OceanTemperature = 78,
                HeatWaveChance = 0,
                UVIndex = 7
            },
            new MonthData()
            {
                Name = "JUN", 
                MinTemp = 72.2f, 
                MaxTemp = 86.5f,
                RelativeHumidity = 59.5f,
                OceanTemperature = 79,
                HeatWaveChance = 2,
                UVIndex = 7
            },
            new MonthData()
            {
                Name = "JUL", 
                MinTemp = 73.5f, 
                MaxTemp = 87.5f,
                RelativeHumidity = 60,
                OceanTemperature = 80,
                HeatWaveChance = 6,
                UVIndex = 8
            },
            new MonthData()
            {
                Name = "AUG", 
                MinTemp = 74.2f, 
                MaxTemp = 88.7f,
                RelativeHumidity = 59.5f,
                OceanTemperature = 80,
                HeatWaveChance = 12,
                UVIndex = 8
            },
            new MonthData()
            {
                Name = "SEP", 
                MinTemp = 73.5f, 
                MaxTemp = 88.5f,
                RelativeHumidity = 60.5f,
                OceanTemperature = 81,
                HeatWaveChance = 11,
                UVIndex = 8
            },
            new MonthData()
            {
                Name = "OCT", 
                MinTemp = 72.3f, 
                MaxTemp = 86.9f,
                RelativeHumidity = 61.5f,
                OceanTemperature = 81,
                HeatWaveChance = 5,
                UVIndex = 7
            },
            new MonthData()
            {
                Name = "NOV", 
                MinTemp = 70.3f, 
                MaxTemp = 84.1f,
                RelativeHumidity = 65,
                OceanTemperature = 79,
                HeatWaveChance = 0,
                UVIndex = 6
            },
            new MonthData()
            {
                Name = "DEC", 
                MinTemp = 67.0f, 
                MaxTemp = 81.2f,
                RelativeHumidity = 69,
                OceanTemperature = 77,
                HeatWaveChance = 0,
                UVIndex = 5
            }
        };
        
        #endregion
    }
}
