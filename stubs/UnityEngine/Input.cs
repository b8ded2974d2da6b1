// Stand-in for the Unity engine's device input and IMGUI calls. The host sets the device's values; GUI draws nothing
// and records what was drawn in Engine.Drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude;
        public float longitude;
    }

    public class LocationService
    {
        public bool isEnabledByUser = true;
        public LocationServiceStatus status = LocationServiceStatus.Stopped;
        public LocationInfo lastData;

        public void Start() => status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed;
    }

    public class Compass
    {
        public bool enabled;
        public float magneticHeading;
    }

    public class Gyroscope
    {
        public bool enabled;
        public Vector3 rotationRateUnbiased;
    }

    public static class Input
    {
        public static LocationService location;
        public static Compass compass;
        public static Gyroscope gyro;
        /// <summary>The value of each named axis, such as "Mouse X", this frame.</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        static Input() => Reset();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;

        internal static void Reset()
        {
            location = new LocationService();
            compass = new Compass();
            gyro = new Gyroscope();
            axes.Clear();
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        /// <summary>The rotation that RotateAroundPivot has added up in the current OnGUI call.</summary>
        internal static float rotation;

        public static void DrawTexture(Rect position, Texture image) => Engine.Drawn.Add((image, position, rotation));
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) => GUI.rotation += angle;
    }
}
