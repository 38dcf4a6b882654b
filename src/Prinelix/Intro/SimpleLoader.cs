/*
 * Minimal ILoader that only collects actions into three lists and carries an IsLoading flag.
 * AircraftAssetLoader installs one while restoring an aircraft, then runs the deferred, post and
 * physical lists itself.
 */
using System;
using System.Collections.Generic;

namespace Prinelix.Intro
{
    public class SimpleLoader : ILoader
    {
        /// <summary>
        /// The lists are created once and handed out directly, so callers add to them in place.
        /// </summary>
        private List<Action> _deferredLoading = new List<Action>();
        private List<Action> _postLoading = new List<Action>();
        private List<Action> _physicalLoading = new List<Action>();

        public IList<Action> DeferredLoading
        {
            get
            {
                return _deferredLoading;
            }
        }

        public IList<Action> PostLoading
        {
            get
            {
                return _postLoading;
            }
        }

        public IList<Action> PhysicalLoading
        {
            get
            {
                return _physicalLoading;
            }
        }

        public bool IsLoading
        {
            get;
            set;
        }
    }
}
