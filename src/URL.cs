namespace Assets.Scripts
{
    /// <summary>
    /// The query-string names of the Places text search and the values that RadarSystem last set for them; each name
    /// is written right before its value.
    /// </summary>
    public static class URL
    {
        public const string radius = "radius=";
        public const string queryTypes = "query=";
        public const string key = "key=";
        public const string pagetoken = "pagetoken=";

        public static string apiKey;
        public static int radiusValue;
        public static string queryTypesValue;
        public static string pagetokenValue;
    }
}
