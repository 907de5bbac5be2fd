/*
 * Provides a static battery-level query that returns the constant 1.0.
 */
using System.Runtime.InteropServices;

    public class BatteryLevel {
    
        /// <summary>
        /// "__Internal" resolves this native function within the app's own executable.
        /// </summary>
        [DllImport ("__Internal")]
        private static extern float _GetBatteryLevel ();

        public BatteryLevel () {}

        public static float GetBatteryLevel ()
        {
            return 1.0f;
        }
    }
