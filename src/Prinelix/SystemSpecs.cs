using UnityEngine; 

namespace Prinelix
{
    /// <summary>
    /// Represents class which takes care about any necessary system hardware checks.
    /// </summary>
    public static class SystemSpecs
    {
        /// <summary>
        /// Units are megabytes, as reported by SystemInfo.
        /// </summary>
        private const int MINIMUM_SYSTEM_MEMORY = 2000;
        private const int MINIMUM_GRAPHICS_MEMORY = 500;

        public static bool CheckSystemMemory()
        {            
            // Notes - Some architectures report 0 system memory, treat it as sufficient.
            if( Mathf.Approximately( ( float )SystemInfo.systemMemorySize, 0.0f ) )
            {
                return true;                
            }
            
            return SystemInfo.systemMemorySize >= MINIMUM_SYSTEM_MEMORY;
        }
        
        public static bool CheckGraphicsMemory()
        {
            // Notes - Some architectures report 0 graphics memory, treat it as sufficient.
            if( Mathf.Approximately( ( float )SystemInfo.graphicsMemorySize, 0.0f ) )
            {
                return true;                
            }
            
            return SystemInfo.graphicsMemorySize >= MINIMUM_GRAPHICS_MEMORY;
        }

        public static bool CheckOperatingSystem()
        {
            return true;
        }

        public static bool CheckDirectX11Support()
        {
            var graphicsApi = SystemInfo.graphicsDeviceVersion.ToLower();
            // Matches on the lower-cased device version string, so other APIs such as Direct3D 12
            // report false.
            return graphicsApi.Contains("direct3d 11") || graphicsApi.Contains("directx 11");
        }
        
        public static bool CheckGPUInstancingSupport()
        {
            return SystemInfo.supportsInstancing;
        }
    }
}
