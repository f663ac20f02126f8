/*
 * Holds navigation settings as static members with defaults, shared by every caller without an
 * instance. FreeNavigationToggleCmd flips FreeNavigationMode and reports it as its checked state.
 * SpaceDeviceCommand keeps a single SpaceDeviceCmd reference that any code can read or replace.
 */
using ESRI.ArcGIS; 

namespace ArcGIS3DxWare
{
    class SpaceDeviceEnvClass
    {
        #region class private members
        /// <summary>
        /// Both scale factors start at 0.5, and their setters store any value without range checks.
        /// </summary>
        private static double s_rotationFactor = .5;
        private static double s_translationFactor = .5;


        private static bool s_bDominantAxis=true;

        private static bool s_bAutoSyncWithAltitude = true;

        private static bool s_bAutoSwitchNavMode = true;

        private static bool s_bFreeNavMode = false;

        /// <summary>
        /// Unlike the other settings, this is a public field that callers read and write directly
        /// rather than through a property; its unit is degrees.
        /// </summary>
        public static double s_angleLimitDegrees = 0.8;


        private static SpaceDeviceCmd s_spaceDeviceCmd = null;
        #endregion

        #region class properties
        public static SpaceDeviceCmd SpaceDeviceCommand
        {
            get { return s_spaceDeviceCmd; }
            set { s_spaceDeviceCmd = value; }
        }


        
        public static double RotationFactor
        {
            get { return s_rotationFactor; }
            set { s_rotationFactor = value; }
        }

        public static double TranslationFactor
        {
            get { return s_translationFactor; }
            set { s_translationFactor = value; }
        }


        public static bool DominantAxis
        {
            get { return s_bDominantAxis; }
            set { s_bDominantAxis = value; }
        }

        public static bool AutoSyncWithAltitude
        {
            get { return s_bAutoSyncWithAltitude; }
            set { s_bAutoSyncWithAltitude = value; }
        }


        public static bool AutoSwitchNavMode
        {
            get { return s_bAutoSwitchNavMode; }
            set { s_bAutoSwitchNavMode = value; }
        }

        public static bool FreeNavigationMode
        {
            get { return s_bFreeNavMode; }
            set { s_bFreeNavMode = value; }
        }
        #endregion
    }
}
