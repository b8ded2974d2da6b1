/// <summary>
/// One place from a Places search, as SetResultToDataModel fills it: only the first type and the first photo are kept,
/// and Distance is in km from the search origin.
/// </summary>
public class PubData
{
    public string Name;
    public string FormattedAddress;
    public string Vicinity;
    public string Id;
    public string PlaceId;
    public string Types;
    public double Distance;
    public Photo photo = new Photo();
    public Geometry Geometry = new Geometry();

    public class Photo
    {
        public int Height;
        public int Width;
        public string PhotoReference;
    }
}

public class Geometry
{
    public Location Location = new Location();
}

public class Location
{
    public double Lat;
    public double Lng;
}
