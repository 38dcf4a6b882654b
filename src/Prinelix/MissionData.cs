/*
 * Holds the inspector-set data for a mission: localization terms for its name and description, a
 * reward provider, intro and loop music tracks, and the intro track length. All of it is exposed
 * read-only through IMissionData.
 */
using Prinelix.Language;
using System;
using UnityEngine;

namespace Prinelix
{
    [Serializable]
    public class MissionData : IMissionData
    {
        /// <summary>
        /// The field holds a localization term picked from a dropdown, not display text.
        /// </summary>
        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _name;
        public string Name { get { return _name; } }

        [SerializeField]
        [LocalizationTermDropdown]
        [LocalizationTermPreview]
        private string _description;
        public string Description { get { return _description; } }

        [SerializeField]
        private MissionRewardProvider _rewardProvider = null;
        public IMissionRewardProvider RewardProvider { get { return _rewardProvider; } }

        [SerializeField]
        private TrackType _introTrack;
        public TrackType IntroTrack { get { return _introTrack; } }

        [SerializeField]
        private TrackType _loopTrack;
        public TrackType LoopTrack { get { return _loopTrack; } }

        [SerializeField]
        private float _introTrackLength;
        public float IntroTrackLength { get { return _introTrackLength; } }
    }
}
