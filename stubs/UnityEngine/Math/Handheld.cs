// Part of the engine stand-in (UnityEngine): handheld-device features; with no device, no movie plays: the one asked for goes to the log.
namespace UnityEngine
{
    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path)
        {
            return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor)
        {
            return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
        }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
        }

        /// <summary>The path of the last movie asked for (none plays; it is logged), for a host or a test to read.</summary>
        public static string LastMovie { get; set; }

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            LastMovie = path;
            Debug.Log("PlayFullScreenMovie " + path);
            return false;
        }

        public static void Vibrate()
        {
        }
    }
}
