// Stand-in for UnityEngine.Application: the data folder is a setting (the host's argument).
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string dataPath { get; set; } = "data";

        // A setting: this machine is on a local network unless a test says otherwise.
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static bool isPlaying
        {
            get { return true; }
        }

        internal static void Report(string text, LogType type)
        {
            if (logMessageReceived != null)
                logMessageReceived(text, "", type);
        }

        public static void Quit()
        {
            PlayerLoop.quitRequested = true;
        }
    }
}
