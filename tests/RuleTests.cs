/*
 * Checks single rules. PositionHandler's distance and bearing are called directly, while the
 * search defaults, the no-result error, the list pop-up's size limits and the direction matching
 * go through the scene that Radar.Start runs.
 */
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;
using static Radar;

public class RuleTests
{
    [Fact]
    public void Distance_is_the_great_circle_km_and_bearing_is_clockwise_from_north_in_each_quadrant()
    {
        var handler = new PositionHandler();
        var origin = new Position(0, 0);

        // One degree of longitude on the equator: 6371 km × π/180 ≈ 111.195 km.
        Assert.Equal(111.195, handler.CalculateDistance(origin, new Position(0, 1), DistanceType.Kilometers), 3);
        // Positions are (latitude, longitude). The eight neighbours go clockwise from north in 45
        // degree steps.
        Assert.Equal(new[] { 0, 45, 90, 135, 180, 225, 270, 315 },
            new[] { (1, 0), (1, 1), (0, 1), (-1, 1), (-1, 0), (-1, -1), (0, -1), (1, -1) }
                .Select(p => (int)System.Math.Round(handler.CalculateBearing(origin, new Position(p.Item1, p.Item2)))));
        // Just west of north gives a bearing just under 360, never 360 or a negative value.
        Assert.InRange(handler.CalculateBearing(origin, new Position(1, -0.0001)), 359.99, 360 - 1e-9);
    }

    [Fact]
    public void An_empty_address_rereads_the_kind_and_radius_and_an_empty_kind_becomes_Restaurants()
    {
        App app = Start("type Cafe", "radius 2", "search");

        Assert.Equal(new[] { "Brew Bean Cafe" }, Sectors(app)["w"]);
        Assert.Equal(new[] { "Spice Route Cafe Kitchen" }, Sectors(app)["se1"]);

        // "type" with no text empties the kind, so the next search must fill in Restaurants.
        app.Run("type");
        app.Run("search");
        Assert.Equal("Restaurants", app.SearchField.text);
        Assert.Equal("2 more Restaurants Nearby you!", Sectors(app)["n"].Last());
    }

    [Fact]
    public void A_search_that_finds_nothing_says_so()
    {
        App app = Start("type Zoo", "search");

        Assert.True(app.ErrorPanel.activeSelf);
        Assert.Equal("Couldn't Find Your Searched Location", app.Radar.errorMessageText.text);
        Assert.Empty(Sectors(app));
    }

    [Fact]
    public void List_pop_up_keeps_430_at_least_and_26_rows_at_most()
    {
        App app = Start();
        // 24 extras on top of north's six make 30 places, above the 26-row cap.
        RadarSystem.NorthItemList.AddRange(Enumerable.Range(1, 24).Select(i => new PubData { Name = "Extra " + i, FormattedAddress = "Somewhere", Distance = 1 }));

        app.Run("open e");
        // East holds a single place, whose 1·99 + 30 = 129 is raised to the 430 floor.
        Assert.Equal((242f, 430f), (app.PopUp.contentPanel.sizeDelta.x, app.PopUp.contentPanel.sizeDelta.y));
        Assert.Equal(3, Texts(app.PopUpCanvas).Length);

        app.Run("close");
        app.Run("open n");
        // Capped at 26 rows: 26·99 + 30 = 2604, with one row object per place shown.
        Assert.Equal((242f, 26 * 99 + 30f), (app.PopUp.contentPanel.sizeDelta.x, app.PopUp.contentPanel.sizeDelta.y));
        Assert.Equal(26, GameObject.FindGameObjectsWithTag("InfoGameObject").Length);
    }

    [Fact]
    public void An_unknown_direction_opens_nothing()
    {
        // A full direction word matches no sector key, while the one-letter "N" works in JobTests.
        App app = Start("open north");

        Assert.False(app.PopUpCanvas.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("InfoGameObject"));
    }
}
