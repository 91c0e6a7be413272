/*
 * Shared static values: hex color strings for the display states, and the ping and port-scan
 * timeouts taken from the settings.
 */
namespace BriteNo
{
    public class Const
    {
        public Const() { }

        public static string white_color = "#FFFFFF";
        public static string normal_color = "#6AAE2D";
        public static string low_color = "#FF7C25";
        public static string exception_color = "#507cc4";
        public static string lost_color = "#F56262";
        public static string failed_color = "#999999";
        public static string default_color = "#666666";
        /// <summary>
        /// Settings hold seconds, so the value is multiplied by 1000 to give milliseconds, e.g. 5
        /// becomes 5000. Static initializers run once, so later edits to the setting are not seen
        /// here.
        /// </summary>
        public static int PingTimeout = Properties.Settings.Default.PingTimeoutSec * 1000;
        public static int ScanPortTimeout = Properties.Settings.Default.ScanPortTimeoutSec * 1000;
    }
}
