using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    /// <summary>
    /// Global <see cref="MonoBehaviour"/> singleton that maintains a list of <see cref="ITick"/>s that will have their <see cref="ITick.Tick"/> called
    /// from <see cref="MonoBehaviour.Update"/>.
    /// </summary>
    public class Ticker : MonoBehaviour
    {
		// -------------------------------------------------------------------------------------------------------------
		#region Private Members

        private readonly List<ITick> _tickables = new List<ITick>();

		#endregion
		
		// -------------------------------------------------------------------------------------------------------------
		#region Public Properties
		
		private static Ticker _Instance;

		/// <summary>
		/// Returns the runtime's <see cref="Ticker"/> instance. The <see cref="Ticker"/> object is instantiated the first time this is accessed, automatically.
		/// </summary>
		public static Ticker Instance
		{
			get
		    {
		        // No Ticker is created while the game is quitting, so callers then get null.
		        if( _Instance == null && !Game.IsQuitting )
		        {
		            _Instance = new GameObject( "~Ticker" ).AddComponent<Ticker>();
		            // Placed first in the scene root and at the origin.
		            _Instance.transform.SetAsFirstSibling();
		            _Instance.transform.position = Vector3.zero;
		            _Instance.transform.rotation = Quaternion.identity;
		        }

		        return _Instance;    	    
		    }
		}
		
		#endregion

		// -------------------------------------------------------------------------------------------------------------
		#region Public Methods

		private void Awake()
        {
            // A second Ticker destroys itself. Awake runs inside AddComponent before _Instance is
            // set, so the first Ticker survives.
            if( _Instance != null )
            {
                GameObject.Destroy( gameObject );
                return;
            }
        }
		
        /// <summary>
        /// Unity Engine's OnDestroy
        /// </summary>
        private void OnDestroy()
        {
            if( _Instance != this )
            {
                return;
            }

            _Instance = null;
        }

		/// <summary>
		/// Adds the specified <see cref="ITick"/> to the tick list.
		/// </summary>
		/// <param name="tickable">The <see cref="ITick"/> to be added.</param>
		public void Add( ITick tickable )
		{
		    _tickables.Add( tickable );
		}

		/// <summary>
		/// Removes the specified <see cref="ITick"/> from the tick list.
		/// </summary>
		/// <param name="tickable">The <see cref="ITick"/> to remove.</param>
		public void Remove( ITick tickable )
		{
		    _tickables.Remove( tickable );
		}

		#endregion

		// -------------------------------------------------------------------------------------------------------------
		#region Private methods
        
		private void Update()
		{
            // No ticks run while a scene is loading.
            if( LevelLoader.IsLoadingScene() )
            {
                return;
            }
            // Add and Remove during a Tick change this list mid-loop, which can skip or repeat
            // entries.
            for( int i = 0; i < _tickables.Count; i++ )
            {
                ITick tickable = _tickables[ i ];
                if( tickable.Active )
                {
                    try
                    {
                        tickable.Tick();
                    }
                    catch( Exception exception )
                    {
                        // A tickable that throws is removed for good, and the rest are skipped
                        // until the next frame.
                        _tickables.RemoveAt( i );
                        Debug.LogException( exception );
                        break;
                    }
                }
            }
		}
        
		#endregion
    }
}
