// The game's outcome of a world or map load or save: whether it succeeded, and the message (a localization term, with details) when not.
namespace Prinelix.Terrain
{
    /// <summary>
    /// Succeeded tells whether the operation worked; Message holds a localization term, maybe
    /// followed by details, for the dialogue that reports it.
    /// </summary>
    public struct LoadingResult
    {
        public bool Succeeded;
        public string Message;
    }
}
