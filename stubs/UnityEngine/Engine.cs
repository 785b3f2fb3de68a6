// Stands in for the small Unity engine classes the scripts call: Mathf, Debug, Application and
// WaitForSeconds.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }
    }

    public static class Debug
    {
        /// <summary>Draws nothing: there is no renderer.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
        }
    }
}
