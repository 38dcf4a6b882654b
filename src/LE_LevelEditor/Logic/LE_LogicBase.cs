namespace LE_LevelEditor.Logic
{
    /// <summary>
    /// LE_LogicBase: Level editor logic that need Update function. 
    /// </summary>
    public abstract class LE_LogicBase
    {
        /// <summary>
        /// Subclasses supply the editor logic run each frame and their own cleanup.
        /// </summary>
        public abstract void Update();
        public abstract void Destroy();
    }
}
