/*
 * Represents one lobby row. SetSession binds a network session and a filter, takes the room name
 * from the session's token, and writes the token statistic chosen by the filter into the value
 * label. The getters return what was bound. The value formatting matches the leaderboard row, but
 * the display type is passed with each SetValue call instead of being stored first.
 */
using System;
using TMPro;
using UdpKit;
using UnityEngine;
using Renmelia;
using static Renmelia.MultiplayerTokens;
using BinaryConverter;

namespace Prinelix.UI
{
    public abstract class LobbyEntryElement : MonoBehaviour
    {
        public abstract void SetRoomname(string username);
        public abstract void SetRank(int rank);
        public abstract void SetValue(int value, ELeaderboardDisplayType displayType);        
        public abstract void SetDisplayType(ELeaderboardDisplayType displayType);
        public abstract void SetSession(Guid guid,UdpSession session,Session_Filter session_Filter);
    }



    public class ULobbyEntryElement : LobbyEntryElement
    {
        #region Inspector

        [SerializeField] private TMPLabelViewAdapter _roomnameLabel = null;
        [SerializeField] private TMPLabelViewAdapter _rankLabel     = null;
        [SerializeField] private TMPLabelViewAdapter _valueLabel    = null;
        private ELeaderboardDisplayType _displayType;
        private Guid _guid;
        private UdpSession _session;
        private Session _tsession;
        private Session_Filter _session_Filter;

        #endregion Inspector

        public override void SetRoomname(string username)
        {            
            _roomnameLabel.Text = username;
        }

        public override void SetRank(int rank)
        {
            // A rank of -1 is shown as a single dash.
            string rankString = rank == -1 ? "-" : rank.ToString();
            _rankLabel.Text = rankString;
        }

        public override void SetValue(int value,ELeaderboardDisplayType displayType)
        {
            
            // A value of -1 is shown as three dashes. Anything else is formatted with the type
            // passed here.
            string valueString = value == -1 ? "---" : Format(value,displayType);
            _valueLabel.Text = valueString;            
        }

        public override void SetDisplayType(ELeaderboardDisplayType displayType)
        {
            _displayType = displayType;               
        }

        public override void SetSession(Guid guid,UdpSession session, Session_Filter session_Filter)
        {
            _guid = guid;
            _session = session;         
            // The token is fetched once here and kept in _tsession. Without a session there is no
            // token, and the row falls back to the guid's string form as its name.
            _tsession = (_session == null) ? null : _session.GetToken();                        
            SetRoomname((_tsession != null) ? _tsession.getCosmeticName() : guid.ToString());                       
            _session_Filter = session_Filter;
            // With no token, the value label is left as it was. A filter with no matching case
            // below also leaves it unchanged.
            if (_tsession != null)
            {
                switch (_session_Filter)
                {
                    case Session_Filter.MOST_TIME_PLAYED:
                        // Timed statistics go through an int cast and Seconds formatting. Counts
                        // use Numeric, which prints the plain integer.
                        SetValue((int)_tsession.getTimePlayed(), ELeaderboardDisplayType.Seconds);
                        break;
                    case Session_Filter.MOST_DAYS_SURVIVED:
                        SetValue(_tsession.getDaysSurvived(),ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.QUICKEST_ESCAPE:
                        SetValue((int)_tsession.getQuickestScape(),ELeaderboardDisplayType.Seconds);
                        break;
                    case Session_Filter.MOST_ISLANDS_HOPPED:
                        SetValue(_tsession.getIslandsHopped(),ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.MOST_ISLANDS_EXPLORED:
                        SetValue(_tsession.getIslandsExplored(),ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.MOST_FISH_FISHED:
                        SetValue(_tsession.getFishFished(), ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.MOST_ANIMALS_KILLED:
                        SetValue(_tsession.getEnemiesKilled(), ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.MOST_ANIMALS_TRAPPED:
                        SetValue(_tsession.getAnimalsTrapped(), ELeaderboardDisplayType.Numeric);
                        break;
                    case Session_Filter.MOST_ITEMS_CRAFTED:
                        SetValue(_tsession.getItemsCrafted(), ELeaderboardDisplayType.Numeric);
                        break;
                }
            }
        }

        /// <summary>
        /// These getters return what the last SetSession stored. Before any call they hold default
        /// values: a null session, an empty Guid and the default filter.
        /// </summary>
        public UdpSession getSession()
        {
            return _session;
        }

        public Guid GetGuid()
        {
            return _guid;
        }

        public Session_Filter GetSessionFilter()
        {
            return _session_Filter;
        }        
        
        /// <summary>
        /// For Seconds, 3700 becomes "00d 01h 01m", with leftover seconds dropped. Any other
        /// display type prints the integer.
        /// </summary>
        private string Format(int value, ELeaderboardDisplayType displayType)
        {
            switch (displayType)
            {
                case ELeaderboardDisplayType.Seconds:
                    TimeSpan time = TimeSpan.FromSeconds(value);                    
                    return string.Format("{0:00}d {1:00}h {2:00}m", time.Days, time.Hours, time.Minutes);               
            }

            return value.ToString();
        }
    }
}
