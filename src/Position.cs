namespace Assets.Scripts
{
    /// <summary>A point on the earth in degrees.</summary>
    public class Position
    {
        public double Latitude;
        public double Longitude;

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }
    }
}
