/*
 * Applies graphics quality choices to Unity settings. SetVSync maps a vertical sync option to
 * QualitySettings.vSyncCount. ToInt turns a fixed frame rate option into frames per second.
 * SetFixedFrameRate uses that number to set Application.targetFrameRate, then logs the screen
 * refresh rate and the chosen target.
 */
using UnityEngine;

namespace Prinelix
{
    public static class GraphicsUtilities
    {
        public static void SetVSync( Quality_VerticalSync quality )
        {
            switch (quality)
            {
                case Quality_VerticalSync.TWO_FRAMES:
                    QualitySettings.vSyncCount = 2; break;
                case Quality_VerticalSync.ONE_FRAME:
                    QualitySettings.vSyncCount = 1; break;
                case Quality_VerticalSync.OFF:
                    QualitySettings.vSyncCount = 0; break;
                // Any other value leaves vSyncCount unchanged.
                default: break;
            }
        }
        
        public static int ToInt( this Quality_FixedFrameRate rate )
        {
            switch( rate )
            {
                case Quality_FixedFrameRate.THIRTY:
                {
                    return 30;
                }
                    
                case Quality_FixedFrameRate.FORTY:
                {
                    return 40;
                }
                    
                case Quality_FixedFrameRate.FIFTY:
                {
                    return 50;
                }
                    
                case Quality_FixedFrameRate.SIXTY:
                {
                    return 60;
                }
                    
                case Quality_FixedFrameRate.SEVENTY:
                {
                    return 70;
                }
                    
                case Quality_FixedFrameRate.EIGHTY:
                {
                    return 80;
                }
                    
                case Quality_FixedFrameRate.NINETY:
                {
                    return 90;
                }
                    
                case Quality_FixedFrameRate.ONE_HUNDRED:
                {
                    return 100;
                }
		
                case Quality_FixedFrameRate.ONE_HUNDRED_TEN:
                {
                    return 110;
                }
		
                case Quality_FixedFrameRate.ONE_HUNDRED_TWENTY:
                {
                    return 120;
                }
                
                // -1 marks "no fixed rate" and is also returned for any value without its own case
                // above.
                case Quality_FixedFrameRate.OFF:
                default:
                {
                    return -1;
                }

            }
        }

        public static void SetFixedFrameRate( Quality_FixedFrameRate fixedFrameRate )
        {
            int appTargetFrameRate;
			
            float refreshRate = ( float )Screen.currentResolution.refreshRate;
            
            if( fixedFrameRate == Quality_FixedFrameRate.OFF )
            {
                // In Unity, a target of -1 leaves the frame rate at the platform default.
                appTargetFrameRate = -1;
                SetFrameRateAndTimeStep( appTargetFrameRate );
            }
            else
            {
                int frameRate = fixedFrameRate.ToInt();
                // ToInt returns 30 to 120 for every listed rate, so this branch is reached only
                // when ToInt fell through to -1 for a value other than OFF. The target then
                // becomes the screen's refresh rate, cast to an int.
                if( frameRate < 30 ||
                    frameRate > 120 )
                {
                    frameRate = ( int )refreshRate;
                    UnityEngine.Debug.LogError( "GraphicsUtilities::SetFixedFrameRate:: " +
                                                "Something went wrong. Saved " +
                                                "frame rate value was out of bounds." +
                                                "Frame rate is now set to 60 FPS." );
                }
                appTargetFrameRate = frameRate;
                SetFrameRateAndTimeStep( appTargetFrameRate );
            }
            
            UnityEngine.Debug.Log( 
                $"Refresh Rate: { refreshRate }Hz"
            );
            
            UnityEngine.Debug.Log( 
                $"Application Target Frame Rate: { appTargetFrameRate }FPS"
            );
        }
        
        private static void SetFrameRateAndTimeStep( float rate )
        {
            // Only the target frame rate is set here. The float is truncated, so 59.94 would
            // become 59.
            Application.targetFrameRate = ( int )rate;
        }
    }
}
