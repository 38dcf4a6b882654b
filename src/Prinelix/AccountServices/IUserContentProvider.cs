using Prinelix.Terrain;
using System;

namespace Prinelix.AccountServices
{
    /// <summary>
    /// One content folder and the tags that say what kind of content it holds.
    /// </summary>
    public class LoadedContent
    {
        public string[] Tags;
        public string Path;
    }

    public class LoadedContentArgs
    {
        public System.Collections.Generic.IEnumerable<LoadedContent> LoadedContent;
    }

    /// <summary>
    /// Interface to request mods installed on users platfomr. 
    /// </summary>
    public interface IUserContentProvider
    {
        /// <summary>
        /// Request user content by on-interface event completion 'LoadedUserContent'.
        /// </summary>
        void RequestUserContent();

        /// <summary>
        /// Event to subscribe that will pull 'LoadedContentArgs' information from the interface.
        /// </summary>
        event Action<LoadedContentArgs> LoadedUserContent;
    }

    /// <summary>
    /// Provider that does nothing and never raises its event.
    /// </summary>
    public class NoUserContentProvider : NullObject<NoUserContentProvider>, IUserContentProvider
    {
        public void RequestUserContent()
        {
        }

        event Action<LoadedContentArgs> IUserContentProvider.LoadedUserContent
        {
            add { }
            remove { }
        }
    }

    public static class GUserContentProvider
    {
        /// <summary>
        /// Read once when the class first runs; if the provider has not woken by then, this stays
        /// null.
        /// </summary>
        private static IUserContentProvider m_provider = ModFolderContentProvider.Instance;

        public static IUserContentProvider Get()
        {
            return m_provider;
        }
    }
}
