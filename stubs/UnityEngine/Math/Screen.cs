// Part of the engine stand-in (UnityEngine): the screen's size and sleep setting, and the sleep-timeout constants.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Starts at a fixed 1280 by 720, while Unity reports the real screen or window size.
        /// </summary>
        private static int s_Width = 1280;
        private static int s_Height = 720;
        private static bool s_FullScreen = true;

        public static int width { get { return s_Width; } }

        public static int height { get { return s_Height; } }

        public static bool fullScreen
        {
            get { return s_FullScreen; }
            set { s_FullScreen = value; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0)
            {
                s_Width = width;
            }
            if (height > 0)
            {
                s_Height = height;
            }
            s_FullScreen = fullscreen;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
