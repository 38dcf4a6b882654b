using LE_LevelEditor.UI;

namespace LE_LevelEditor.Logic
{
	/// <summary>
	/// LE_LogicLevel: Handles all map excluding minigames. (The part that editor will work in primarily.)  
	/// </summary>
	public class LE_LogicLevel : LE_LogicBase
	{
        LE_GUI3dTerrain m_GUI3dTerrain;

		LE_GUI3dObject m_GUI3dObject;

        bool m_isObliqueFocusCentering;

        /// <summary>
        /// This keeps the terrain and object GUI references and the oblique focus flag. Update and
        /// Destroy are empty, so this logic adds no per-frame work or cleanup.
        /// </summary>
        public LE_LogicLevel(LE_GUI3dTerrain p_GUI3dTerrain, LE_GUI3dObject p_GUI3dObject, bool p_isObliqueFocusCentering)
		{
			m_GUI3dTerrain = p_GUI3dTerrain;
			m_GUI3dObject = p_GUI3dObject;
            m_isObliqueFocusCentering = p_isObliqueFocusCentering;
		}

        public override void Destroy() { }

		public override void Update() { }

	}
}
