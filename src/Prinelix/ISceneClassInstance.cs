// A plain class instance that lives as long as a scene (made with Game.CreateSceneClassInstance).
namespace Prinelix
{
    public interface ISceneClassInstance
    {
        /// <summary>
        /// Called when the scene it was made in is unloaded; the instance lets go of what it holds
        /// and clears its static reference, so the next access makes a new one.
        /// </summary>
        void OnSceneDestroy();
    }
}
