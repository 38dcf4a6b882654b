/*
 * Generic base class that gives each MonoBehaviour type one shared instance, found lazily in the
 * scene and released when that instance is destroyed. C# keeps a separate static _Instance for
 * every TBehaviour.
 */
using UnityEngine;

namespace Prinelix
{
	// -----------------------------------------------------------------------------------------------------------------

	public class Singleton<TBehaviour> : MonoBehaviour where TBehaviour : MonoBehaviour
	{
		// -------------------------------------------------------------------------------------------------------------
		#region Private Members
	
		private static TBehaviour _Instance;

		#endregion
		
		// -------------------------------------------------------------------------------------------------------------
		#region Public Properties
		
		public static TBehaviour Instance
		{
			get
			{
				// Unity's bool conversion treats a destroyed object as missing, so a stale
				// reference triggers a fresh search. While none is found, each access searches
				// again.
				if( !_Instance )
				{
					_Instance = GameObject.FindObjectOfType<TBehaviour>();
				}	
				return _Instance;
			}
			protected set 
            {
                _Instance = value;
            }
		}
		
		#endregion

		// -------------------------------------------------------------------------------------------------------------
		#region Public Interface

        protected virtual void OnDestroy()
        {
            // Only the cached instance clears the slot, so destroying a duplicate leaves it
            // intact. Subclasses that override this call base.OnDestroy.
            if( _Instance == this )
            {
                _Instance = null;
            }
        }
        
		#endregion
	}
	
	// -----------------------------------------------------------------------------------------------------------------
}
