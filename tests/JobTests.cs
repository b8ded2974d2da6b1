/*
 * Drives the radar scene end to end through the Radar helpers. Each test builds a scene with New
 * or Start, lets it settle or feeds it text commands, and then reads sector canvases, icons,
 * pop-ups, GUI draw records and transforms to check what the scripts produced. The sector lists,
 * the WWW base URL and Engine's frame and draw records are static and shared between tests. That
 * is why New clears the lists and the assembly disables parallel test runs.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Radar;

public class JobTests
{
    [Fact]
    public void Nearby_search_finds_the_kind_within_the_radius_across_result_pages()
    {
        App app = Start("radius 5", "search");

        // Reads all twelve static direction lists on every call, so calling it again after the
        // second search counts that search's places only.
        PubData[] Found() => new[]
        {
            RadarSystem.NorthItemList, RadarSystem.NorthEast1ItemList, RadarSystem.NorthEast2ItemList, RadarSystem.EastItemList,
            RadarSystem.SouthEast1ItemList, RadarSystem.SouthEast2ItemList, RadarSystem.SouthItemList, RadarSystem.SouthWest1ItemList,
            RadarSystem.SouthWest2ItemList, RadarSystem.WestItemList, RadarSystem.NorthWest1ItemList, RadarSystem.NorthWest2ItemList,
        }.SelectMany(l => l).ToArray();
        PubData[] found = Found();
        // 26 restaurants lie within 5 km; the service answers 20 a page, so the farthest come from the second page.
        Assert.Equal(26, found.Length);
        Assert.Contains(found, p => p.Name == "Little Lahore");
        // Every place must lie within the 5 km radius set by the first command.
        Assert.All(found, p => Assert.True(p.Distance <= 5));
        Assert.DoesNotContain(found, p => p.Name == "Outer Ring Kitchen");
        Assert.False(app.LoadingPanel.activeSelf);

        // "Current location" tapped while the second page downloads: the new search holds its own places alone, neither
        // the cut search's first page nor a page of its own read twice.
        app.Radar.GoSearch();
        while (!Engine.Waiting) Engine.Frame();
        // Frames run until Engine.Waiting first reports true, and one more frame confirms it still
        // does, so the location change below starts from that waiting state rather than after the
        // search has ended.
        Engine.Frame();
        Assert.True(Engine.Waiting);
        app.Radar.ChangeToCurrentLocation();
        app.Settle();
        // Still 26, not 46 or 52, so no page from the cut search or a repeated page was added.
        Assert.Equal(26, Found().Length);
    }

    [Fact]
    public void Nearby_search_uses_the_fake_coordinates_when_fakeLoc_is_set()
    {
        App app = New();
        Input.location.lastData = new LocationInfo { latitude = 30.7412f, longitude = 76.7788f };
        app.Run("fake");

        Assert.Contains("Saffron Tandoor", Sectors(app)["n"]);
    }

    [Fact]
    public void List_mode_shows_sector_canvases_on_the_ring_with_four_places_and_a_more_line()
    {
        App app = Start();

        var sectors = Sectors(app);
        // Only active canvases appear, in App.Directions order, so the five other directions held
        // no places.
        Assert.Equal(new[] { "n", "ne1", "e", "se2", "s", "w", "nw2" }, sectors.Keys);
        // North has six places: the canvas names four, with the fourth cut short, and then counts
        // the other 2.
        Assert.Equal(new[] { "Saffron Tandoor", "Green Chilli Kitchen", "The Grand Punjabi Dhaba A....", "Masala Junction", "2 more Restaurants Nearby you!" },
            sectors["n"]);
        // Index 1 is the first place's distance line, which Sectors drops but Texts keeps.
        Assert.Equal("0.1500360246947574 Km", Texts(app.Canvases[0])[1]);
        Vector3 east = Relative(app, app.Canvases[3]);
        // x grows eastward and z northward relative to the player, so the east canvas sits 300
        // along x.
        Assert.Equal((300f, 0f), (east.x, east.z));
        Vector3 northEast = Relative(app, app.Canvases[1]);
        Assert.Equal((145f, 256f), (northEast.x, northEast.z));
    }

    [Fact]
    public void Icon_mode_gives_each_place_an_icon_by_type_scaled_by_distance_and_stacked_in_its_sector()
    {
        App app = Start("type Mohali", "radius 5", "mode");

        Assert.Equal(("list off", "icon on"), (app.ListModeImage.sprite.name, app.IconModeImage.sprite.name));
        Assert.All(app.Canvases, c => Assert.False(c.activeSelf));
        var icons = app.Icons.ToDictionary(c => Icon(c).GetComponentInChildren<Text>().text);
        // Every Mohali place within 5 km of any kind gets one icon, and each icon's text is
        // unique, so they key the dictionary.
        Assert.Equal(33, icons.Count);
        string Sprite(string name) => Icon(icons[name]).GetComponent<Image>().sprite.name;
        Assert.Equal(new[] { "restaurant", "bar", "cafe", "hospital", "atm", "school", "pharmacy", "other" },
            new[] { "Saffron Tandoor", "Hop And Barrel", "Brew Bean Cafe", "City Care Hospital", "Metro Bank ATM", "Sunrise Public School", "Wellness Pharmacy", "Petal Florist" }.Select(Sprite));
        // Distance over the 5 km radius: under 0.4 keeps 1, then 0.8, 0.6, and 0.4 from 0.8 up to 1.
        float Scale(string name) => Icon(icons[name]).transform.localScale.x;
        Assert.Equal(new[] { 1f, 0.8f, 0.6f, 0.4f, 0.4f },
            new[] { "Saffron Tandoor", "Royal Biryani Hall", "Coconut Grove", "Highway Dhaba", "Little Lahore" }.Select(Scale));
        // Bearing 135 lies in the 132-144 sector, whose centre is 138.
        Vector3 grove = Relative(app, icons["Coconut Grove"]);
        // Placed at the 138 degree sector centre on a ring of 300: 300·sin 138° ≈ 200.7 and
        // 300·cos 138° ≈ −222.9. The icon itself still faces its own bearing of 135.
        Assert.Equal((200.7f, -222.9f), (grove.x, grove.z), new Near());
        Assert.Equal(135f, icons["Coconut Grove"].transform.eulerAngles.y, 0.5f);
        // Bearings 0, 5 and 10 share the 0-12 sector: each icon stands 100 above the one before.
        Assert.Equal(new[] { -60f, 40f, 140f, 240f },
            new[] { "Green Chilli Kitchen", "Masala Junction", "Butter Leaf Diner", "Paratha Point" }.Select(n => Relative(app, icons[n]).y));

        // A second "mode" switches back: the icons are gone and the canvases return.
        app.Run("mode");
        Assert.Equal(("list on", "icon off"), (app.ListModeImage.sprite.name, app.IconModeImage.sprite.name));
        Assert.Empty(app.Icons);
        Assert.True(app.Canvases[0].activeSelf);
    }

    [Fact]
    public void Sector_pop_up_lists_the_sectors_places_and_closes()
    {
        App app = Start("open N");

        Assert.True(app.PopUpCanvas.activeSelf);
        string[] rows = Texts(app.PopUpCanvas);
        // Six north places with three rows each (name, address, distance) give 18 rows. The fourth
        // row shown starts the next place, whose name is cut shorter than on the canvas.
        Assert.Equal(18, rows.Length);
        Assert.Equal(new[] { "Green Chilli Kitchen", "SCO 12, Sector 70, Mohali, Punjab, India", "0.3001052982006536 Km", "The Grand Punjabi..." },
            rows.Skip(3).Take(4));
        // Six places at 99 each plus 30 gives 624, above the 430 floor that RuleTests checks.
        Assert.Equal(new Vector2(242, 6 * 99 + 30), app.PopUp.contentPanel.sizeDelta);

        app.Run("close");
        Assert.False(app.PopUpCanvas.activeSelf);
        // Closing removes every row object, not just the canvas.
        Assert.Empty(GameObject.FindGameObjectsWithTag("InfoGameObject"));
    }

    [Fact]
    public void Place_pop_up_shows_the_tapped_icons_place_and_its_photo()
    {
        App app = Start("mode", "tap 1");

        Assert.True(app.IconPopUpCanvas.activeSelf);
        Assert.Equal(new[] { "Saffron Tandoor", "SCO 11, Sector 70, Mohali, Punjab, India", "0.1500360246947574 Km" }, Texts(app.IconPopUpCanvas));
        Texture photo = app.IconPopUpCanvas.GetComponentInChildren<RawImage>().texture;
        Assert.Equal((256, 256), (photo.width, photo.height));

        app.Run("closeicon");
        Assert.False(app.IconPopUpCanvas.activeSelf);
    }

    [Fact]
    public void Address_search_moves_the_search_and_current_location_brings_it_back()
    {
        App app = Start("address Sector 17 Chandigarh", "search");

        Assert.Equal(new[] { "Plaza Curry House" }, Sectors(app)["n"]);

        app.Run("here");
        Assert.Equal("", app.AddressField.text);
        Assert.Contains("Saffron Tandoor", Sectors(app)["n"]);
    }

    [Fact]
    public void Error_panel_tells_of_no_connection_and_closes()
    {
        // Binding to port 0 gets a free port, and stopping the listener leaves nothing on it, so
        // every request to it fails to connect.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        App app = New($"http://127.0.0.1:{port}");
        app.Settle();

        Assert.True(app.ErrorPanel.activeSelf);
        Assert.Equal("Please Check Your Internet Connection", app.Radar.errorMessageText.text);

        app.Run("closeerror");
        Assert.False(app.ErrorPanel.activeSelf);
        Assert.Equal("", app.Radar.errorMessageText.text);
    }

    [Fact]
    public void Compass_hud_draws_at_the_bottom_left_with_the_needle_turned_by_the_heading()
    {
        App app = Start("heading 90", "wait 3");

        var (compass, needle) = (Engine.Drawn[0], Engine.Drawn[1]);
        // 1920 − 300 = 1620 puts the 300-pixel compass at the bottom left, drawn unrotated.
        Assert.Equal(("compass", new Rect(0, 1620, 300, 300), 0f), (compass.texture.name, compass.rect, compass.rotation));
        // The 64-pixel needle is centred on the compass: 150 − 32 = 118 and 1620 + 150 − 32 =
        // 1738. Its rotation is what RotateAroundPivot added to GUI.rotation before the draw.
        Assert.Equal(("needle", new Rect(118, 1738, 64, 64)), (needle.texture.name, needle.rect));
        Assert.Equal(90, needle.rotation, 0.5f);
    }

    [Fact]
    public void Device_orientation_turns_the_player_to_the_heading_and_holds_the_camera_pitch()
    {
        App app = Start("heading 90", "wait 3", "tilt 30");

        Assert.Equal(90, app.Player.transform.eulerAngles.y, 0.5f);
        // The expected angles fit a running tilt total held within ±70 and applied as negative
        // pitch: 30 gives 330.
        Assert.Equal(330, app.Camera.transform.localEulerAngles.x, 0.1f);

        app.Run("tilt 60");
        // 30 + 60 = 90, held at 70, gives −70, that is 290. Then 90 − 200 = −110, held at −70,
        // gives 70.
        Assert.Equal(290, app.Camera.transform.localEulerAngles.x, 0.1f);
        app.Run("tilt -200");
        Assert.Equal(70, app.Camera.transform.localEulerAngles.x, 0.1f);
    }

    [Fact]
    public void Mouse_look_turns_the_view_with_the_pitch_held_in_each_axis_mode()
    {
        App app = Start();
        Transform view = app.EditorView.transform;
        Assert.True(app.EditorView.GetComponent<Rigidbody>().freezeRotation);

        app.Look.axes = MouseLook.RotationAxes.MouseX;
        app.Run("mouse 1 -10");
        // The expectations fit 15 degrees per axis unit with pitch held within ±60. In MouseX
        // mode, X = 1 turns yaw to 15 and Y is ignored.
        Assert.Equal((0f, 15f), (view.localEulerAngles.x, view.localEulerAngles.y), new Near());

        app.Look.axes = MouseLook.RotationAxes.MouseY;
        app.Run("mouse 1 -20");
        // Y = −20 would pitch 300, held at 60. The X input is ignored, so yaw stays 15.
        Assert.Equal((60f, 15f), (view.localEulerAngles.x, view.localEulerAngles.y), new Near());

        app.Look.axes = MouseLook.RotationAxes.MouseXAndY;
        app.Run("mouse 2 1");
        // Yaw 15 + 2·15 = 45, and pitch 60 − 15 = 45.
        Assert.Equal((45f, 45f), (view.localEulerAngles.x, view.localEulerAngles.y), new Near());
        app.Run("mouse 0 10");
        // 45 − 150 = −105, held at −60, reads as 300.
        Assert.Equal((300f, 45f), (view.localEulerAngles.x, view.localEulerAngles.y), new Near());
    }

    [Fact]
    public void Location_check_searches_again_once_the_device_has_moved()
    {
        App app = Start("gps 30.72 76.70");

        Assert.Contains("Saffron Tandoor", Sectors(app)["n"]);

        app.Run("wait 10");
        Assert.Equal(new[] { "Golden Wok" }, Sectors(app)["e"]);
        // After the move and the new search, the north sector is empty and its canvas is hidden.
        Assert.DoesNotContain("n", Sectors(app).Keys);
    }

    private class Near : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        /// <summary>
        /// Each component may differ by under 0.1.
        /// </summary>
        public bool Equals((float, float) a, (float, float) b) => System.Math.Abs(a.Item1 - b.Item1) < 0.1 && System.Math.Abs(a.Item2 - b.Item2) < 0.1;

        /// <summary>
        /// A constant hash makes any hashing caller fall back on Equals, where the tolerance is
        /// applied.
        /// </summary>
        public int GetHashCode((float, float) a) => 0;
    }
}
