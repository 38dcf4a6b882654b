using Prinelix.Obfuscated.Serialization;
using UnityEngine;

namespace Prinelix.Obfuscated.Users
{
    /// <summary>
    /// Session stats plus running totals; base marks how much of the session was already added to
    /// the totals.
    /// </summary>
    [System.Serializable]
    public class AccountUserStats
    {
        public Stats SessionStats { get => _sessionStats; set => _sessionStats = value; }

        public Stats TotalStats { get => _totalStats; set => _totalStats = value; }

        [SerializeField] private Stats _sessionStats = new Stats();
        [SerializeField] private Stats _totalStats = new Stats();
        /// <summary>
        /// Not serialized, so Load must rebuild it or the whole session would be counted again.
        /// </summary>
        private Stats _base = new Stats();

        /// <summary>
        /// Call at the end of the session (NOT for loading session data) to add new stats to total.
        /// </summary>
        public void Rebase()
        {
            // Calc current increase over time
            var _change = _sessionStats - _base;

            // Apply to total: _total = _total + (_session - _base) 
            _totalStats += _change;

            // Reset base and set it to current
            _base.Reset();
            // Base is cleared and then set equal to the session, so later rebases add only new
            // gains. Example: session 10, base 4 gives totals +6 and base 10.
            _base += _sessionStats;
        }

        /// <summary>
        /// Call on session start to load old session if it exists.
        /// </summary>
        public void Load()
        {
            var loaded = SavingUtilities.LoadFromPrefs<Stats>(FilePath.GetPrefsTotalKey(Options.GeneralSettings.LastSaveSlotUsed));
            if (loaded != null) _totalStats = loaded;

            loaded = SavingUtilities.LoadFromPrefs<Stats>(FilePath.GetPrefsSessionKey(Options.GeneralSettings.LastSaveSlotUsed));
            if (loaded != null) _sessionStats = loaded;

            // Base is set to the loaded session so stats already in the loaded totals are not
            // added again.
            _base.Reset(); _base += _sessionStats;
        }
    }
}
