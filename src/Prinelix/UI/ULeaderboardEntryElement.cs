/*
 * Defines the contract for one leaderboard row, plus an implementation that writes the rank and
 * value into labels. SetDisplayType must be called before SetValue, because the value formatting
 * reads the stored type.
 */
using System;
using TMPro;
using UnityEngine;

namespace Prinelix.UI
{
    public abstract class LeaderboardEntryElement : MonoBehaviour
    {
        public abstract void SetUsername(string username);
        public abstract void SetRank(int rank);
        public abstract void SetValue(int value);        
        public abstract void SetDisplayType(ELeaderboardDisplayType displayType);    
    }

    public class ULeaderboardEntryElement : LeaderboardEntryElement
    {
        #region Inspector

        [SerializeField] private TMPLabelViewAdapter _usernameLabel = null;
        [SerializeField] private TMPLabelViewAdapter _rankLabel     = null;
        [SerializeField] private TMPLabelViewAdapter _valueLabel    = null;
        private ELeaderboardDisplayType _displayType;

        #endregion Inspector

        public override void SetUsername(string username)
        {            
            _usernameLabel.Text = username;
        }

        public override void SetRank(int rank)
        {
            // A rank of -1 is shown as a single dash instead of a number.
            string rankString = rank == -1 ? "-" : rank.ToString();
            _rankLabel.Text = rankString;
        }

        public override void SetValue(int value)
        {
            // A value of -1 is shown as three dashes. Any other value goes through Format.
            string valueString = value == -1 ? "---" : Format(value);
            _valueLabel.Text = valueString;            
        }

        public override void SetDisplayType(ELeaderboardDisplayType displayType)
        {
            _displayType = displayType;               
        }
        
        /// <summary>
        /// For Seconds, the value becomes days, hours and minutes with at least two digits each,
        /// and leftover seconds are dropped: 90061 becomes "01d 01h 01m". Any other display type
        /// prints the plain integer.
        /// </summary>
        private string Format(int value)
        {
            switch (_displayType)
            {
                case ELeaderboardDisplayType.Seconds:
                    TimeSpan time = TimeSpan.FromSeconds(value);                    
                    return string.Format("{0:00}d {1:00}h {2:00}m", time.Days, time.Hours, time.Minutes);               
            }

            return value.ToString();
        }
    }
}
