// The engine's part of the example, not the engine: it builds the objects that the scripts' inspector fields and
// GetChild/Find paths expect, as the engine would load them from the scene, runs the frames through the engine
// stand-in, turns typed commands into what a user does on the device, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class App
{
    /// <summary>
    /// One entry per direction canvas; the constructor names each canvas after its entry in upper
    /// case, so "ne1" gives "Canvas NE1".
    /// </summary>
    public static readonly string[] Directions = { "n", "ne1", "ne2", "e", "se1", "se2", "s", "sw1", "sw2", "w", "nw1", "nw2" };

    /// <summary>The sprite names, by the index that SetIconImage gives each first type; the last is for any other type.</summary>
    public static readonly string[] IconNames =
    {
        "restaurant", "hospital", "bar", "school", "airport", "bus_station", "train_station", "church", "hindu_temple", "mosque",
        "hotel", "doctor", "pharmacy", "courthouse", "fire_station", "police", "post_office", "shopping_mall", "movie_theater",
        "stadium", "library", "bank", "atm", "gas_station", "cafe", "gym", "store", "supermarket", "other",
    };

    public const float StartLatitude = 30.711306f;
    public const float StartLongitude = 76.689830f;

    public readonly GameObject Player, Camera, EditorView, IconPrefab, PopUpCanvas, IconPopUpCanvas, ErrorPanel, LoadingPanel;
    public readonly RadarSystem Radar;
    public readonly OpenPopUp PopUp;
    public readonly MouseLook Look;
    public readonly InputField SearchField, AddressField;
    public readonly Slider RadiusSlider, ModeSlider;
    public readonly Image ListModeImage, IconModeImage;
    /// <summary>
    /// Filled by the constructor in Directions order and handed to Radar as canvasList, the same
    /// list object, so Show's Contains check sees the canvases Radar works with.
    /// </summary>
    public readonly List<GameObject> Canvases = new List<GameObject>();

    public App()
    {
        // Makes float.Parse in Run and the number formats in Show use a dot as decimal mark
        // whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Clears the engine's roots, coroutines and input first, so the scene holds only the
        // objects made below and a second App starts afresh.
        Engine.Reset();
        UnityEngine.Screen.width = 1080;
        UnityEngine.Screen.height = 1920;
        Input.location.lastData = new LocationInfo { latitude = StartLatitude, longitude = StartLongitude };

        Player = new GameObject("Player");
        Camera = Child(Player, "Main Camera");
        Camera.tag = "MainCamera";
        Camera.AddComponent<Camera>();
        // These three behaviours sit on Player, so their transform is the one whose heading Show
        // prints.
        Radar = Player.AddComponent<RadarSystem>();
        PopUp = Player.AddComponent<OpenPopUp>();
        Player.AddComponent<CameraRotation>();

        EditorView = new GameObject("Editor View");
        Look = EditorView.AddComponent<MouseLook>();
        EditorView.AddComponent<Rigidbody>();

        Radar.googleApiKey = "example-key";
        Radar.Navtexture = new Texture2D(64, 64) { name = "needle" };
        Radar.CompassBackground = new Texture2D(300, 300) { name = "compass" };
        Radar.searchGameObejct = new GameObject("Search Field");
        SearchField = Radar.searchGameObejct.AddComponent<InputField>();
        Radar.newAddressGameObject = new GameObject("Address Field");
        AddressField = Radar.newAddressGameObject.AddComponent<InputField>();
        Radar.radiusGameObejct = new GameObject("Radius Panel");
        Radar.radiusSliderObject = Child(Radar.radiusGameObejct, "Radius Slider");
        RadiusSlider = Radar.radiusSliderObject.AddComponent<Slider>();
        RadiusSlider.minValue = 1;
        ErrorPanel = Radar.errorPanel = new GameObject("Error Panel");
        Radar.errorMessageText = Label(ErrorPanel, "Message", "");
        // Panels start hidden; Show lists only active roots, so they appear only once a script
        // activates them.
        ErrorPanel.SetActive(false);
        LoadingPanel = Radar.loadingPanel = new GameObject("Loading Panel");
        Label(LoadingPanel, "Text", "Loading...");
        LoadingPanel.SetActive(false);

        foreach (string direction in Directions)
        {
            var canvas = new GameObject("Canvas " + direction.ToUpperInvariant());
            // Each canvas holds Panel/Items with five hidden slots, Item 1 to Item 5, each built
            // by Slot.
            GameObject panel = Child(Child(canvas, "Panel"), "Items");
            for (int i = 1; i <= 5; i++) Slot(panel, "Item " + i).SetActive(false);
            canvas.SetActive(false);
            Canvases.Add(canvas);
        }
        Radar.canvasList = Canvases;

        // The template that icons are cloned from: a 120x120 RectTransform root that Show leaves
        // out; clones get "(Clone)" appended to the name, which is what Icons looks for.
        IconPrefab = Radar.iconCanvas = new GameObject("Icon Canvas", typeof(RectTransform));
        ((RectTransform)IconPrefab.transform).sizeDelta = new Vector2(120, 120);
        GameObject icon = Slot(Child(IconPrefab, "Panel"), "Icon");
        // Slot names its first child "Title"; the icon's is renamed "Name", so the icon holds Name
        // and GameObject/Distance texts.
        icon.transform.GetChild(0).gameObject.name = "Name";
        icon.AddComponent<Image>();
        icon.AddComponent<Button>();
        icon.SetActive(false);
        // One sprite per IconNames entry in the same order, so a sprite's list index equals its
        // IconNames index, 0 for restaurant up to 28 for other.
        Radar.iconList = IconNames.Select(n => new Sprite { name = n }).ToList();

        PopUpCanvas = PopUp.popUpCanvas = new GameObject("List Pop-up");
        // Content is made with a RectTransform so the cast to contentPanel below holds; the levels
        // above it get a plain Transform.
        GameObject content = Child(Child(Child(PopUpCanvas, "Panel"), "Scroll View"), "Content", typeof(RectTransform));
        PopUp.contentPanel = (RectTransform)content.transform;
        for (int i = 1; i <= 26; i++)
        {
            GameObject row = Child(content, "Row " + i);
            // FindGameObjectsWithTag returns only objects active in the hierarchy, so these rows
            // are found only while the list pop-up is shown.
            row.tag = "InfoGameObject";
            Label(row, "Name", "");
            Label(row, "Address", "");
            Label(Child(row, "Distance Box"), "Distance", "");
        }
        PopUpCanvas.SetActive(false);

        IconPopUpCanvas = PopUp.iconPopUpCanvas = new GameObject("Place Pop-up");
        // Place pop-up layout: Panel/Box/Details/Info holds the Name, Address and Distance/Text
        // labels, and Box/Photo holds the RawImage with its loading label.
        GameObject box = Child(Child(IconPopUpCanvas, "Panel"), "Box");
        GameObject info = Child(Child(box, "Details"), "Info");
        Label(info, "Name", "");
        Label(info, "Address", "");
        Label(Child(info, "Distance"), "Text", "");
        GameObject photo = Child(box, "Photo");
        photo.AddComponent<RawImage>();
        Label(photo, "Loading", "Loading photo...");
        IconPopUpCanvas.SetActive(false);

        var mode = new GameObject("Mode Slider");
        ModeSlider = mode.AddComponent<Slider>();
        var toggle = mode.AddComponent<ChangeToggleImage>();
        ListModeImage = toggle.ListModeImage = Child(mode, "List Mode").AddComponent<Image>();
        IconModeImage = toggle.IconModeImage = Child(mode, "Icon Mode").AddComponent<Image>();
        toggle.ListModeImgOn = new Sprite { name = "list on" };
        toggle.ListModeImgOff = new Sprite { name = "list off" };
        toggle.IconModeImgOn = new Sprite { name = "icon on" };
        toggle.IconModeImgoff = new Sprite { name = "icon off" };
    }

    /// <summary>The icon canvases that RadarSystem made, in the order it made them.</summary>
    public List<GameObject> Icons => Engine.Roots.Where(g => g.name == IconPrefab.name + "(Clone)").ToList();

    /// <summary>
    /// The child is made as a root, then SetParent takes it off the engine's roots and puts it
    /// under the parent; types can ask for a RectTransform.
    /// </summary>
    private static GameObject Child(GameObject parent, string name, params Type[] types)
    {
        var child = new GameObject(name, types);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static Text Label(GameObject parent, string name, string text)
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A canvas slot: a Text for the name, and a child "GameObject" holding the distance's Text.</summary>
    private static GameObject Slot(GameObject parent, string name)
    {
        GameObject slot = Child(parent, name);
        Label(slot, "Title", "");
        Label(Child(slot, "GameObject"), "Distance", "");
        return slot;
    }

    /// <summary>Runs frames until no download is in flight and the layout has settled.</summary>
    public void Settle()
    {
        // Stops after five frames in a row with no coroutine waiting on a WWW download, or after
        // 10000 frames (about 333 s of game time); e.g. if the last awaited download is finished
        // during frame 3, frames 3 to 7 are the five quiet ones.
        for (int quiet = 0, frames = 0; quiet < 5 && frames < 10000; frames++)
        {
            Engine.Frame();
            // Any frame that ends with a download in flight starts the count over.
            quiet = Engine.Waiting ? 0 : quiet + 1;
        }
    }

    /// <summary>Does what one typed command asks, then lets the frames settle.</summary>
    public void Run(string line)
    {
        // Only the first space splits: "type coffee shops" gives command "type" and arg "coffee
        // shops"; args splits arg again for the two-number commands.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "type": SearchField.text = arg; break;
            // float.Parse throws FormatException for text that is not a number and nothing in Run
            // catches it; the same holds for the other numeric commands.
            case "radius": RadiusSlider.value = float.Parse(arg); break;
            case "address": AddressField.text = arg; break;
            case "search": Radar.GoSearch(); break;
            case "here": Radar.ChangeToCurrentLocation(); break;
            case "mode":
                // Flips between 0 and 1, any value other than 1 becoming 1, before
                // ChangeToggleMode is called.
                ModeSlider.value = ModeSlider.value == 1 ? 0 : 1;
                Radar.ChangeToggleMode();
                break;
            case "open": PopUp.OpenCanvasPopUp(arg); break;
            case "close": PopUp.CloseCanvasPopUp(); break;
            // tap N presses the Button on icon N, counted from 1 in creation order, reached
            // through the clone's Panel and then its Icon child; tap 0 or a number past the count
            // throws.
            case "tap": Icons[int.Parse(arg) - 1].transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.Invoke(); break;
            case "closeicon": PopUp.CloseIconCanvasPopUp(); break;
            case "closeerror": Radar.CloseErrorPopUp(); break;
            // gps LAT LNG; with fewer than two numbers, args[1] throws IndexOutOfRangeException.
            case "gps": Input.location.lastData = new LocationInfo { latitude = float.Parse(args[0]), longitude = float.Parse(args[1]) }; break;
            case "heading": Input.compass.magneticHeading = float.Parse(arg); break;
            case "tilt":
                // The rotation rate is set for one frame only, then zeroed before Settle runs more
                // frames.
                Input.gyro.rotationRateUnbiased = new Vector3(float.Parse(arg), 0, 0);
                Engine.Frame();
                Input.gyro.rotationRateUnbiased = new Vector3(0, 0, 0);
                break;
            case "mouse":
                Input.axes["Mouse X"] = float.Parse(args[0]);
                Input.axes["Mouse Y"] = float.Parse(args[1]);
                Engine.Frame();
                Input.axes.Clear();
                break;
            case "fake": Radar.fakeLoc = true; break;
            case "wait":
                // Runs frames until the summed deltaTime reaches the argument, so "wait 1" is
                // about 30 frames at 1/30 s each; float rounding can add one.
                for (float s = 0; s < float.Parse(arg); s += Time.deltaTime) Engine.Frame();
                break;
            default: Console.WriteLine("commands: type, radius, address, search, here, mode, open, close, tap, closeicon, closeerror, gps, heading, tilt, mouse, fake, wait"); break;
        }
        // Every command, unknown ones included, ends with the frames settled, so Show sees
        // finished downloads.
        Settle();
    }

    /// <summary>The texts of the active objects, sprites, photos, where each shown canvas stands, and the radar's draws.</summary>
    public string Show()
    {
        var screen = new StringBuilder();
        Vector3 at = Player.transform.position;
        // localEulerAngles gives 0 to 360; values above 180 are printed as negative, so 350 shows
        // as -10.
        float pitch = Camera.transform.localEulerAngles.x;
        Vector3 look = EditorView.transform.localEulerAngles;
        // Adding 0 turns a negative zero into 0 for printing.
        screen.AppendLine($"heading {Player.transform.eulerAngles.y:0.#}, camera pitch {(pitch > 180 ? pitch - 360 : pitch) + 0f:0.#}, editor view ({look.x + 0f:0.#}, {look.y:0.#}, {look.z:0.#})");
        foreach (var (texture, rect, rotation) in Engine.Drawn)
            screen.AppendLine($"radar: {texture.name} at ({rect.x:0.#}, {rect.y:0.#}) size {rect.width:0.#}x{rect.height:0.#}, turned {rotation:0.#}");
        // Only roots are listed, each with its active descendants; hidden roots and the icon
        // template are left out.
        foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy && r != IconPrefab))
        {
            var shown = new List<string>();
            // Positions are printed only for direction canvases and clones, relative to the
            // Player, e.g. a canvas at (0, 0, 10) with the Player at (0, 0, 2) shows at (0, 0, 8).
            if (Canvases.Contains(root) || root.name.EndsWith("(Clone)"))
            {
                Vector3 p = root.transform.position - at;
                shown.Add($"at ({p.x:0.#}, {p.y:0.#}, {p.z:0.#})");
            }
            // GetComponentsInChildren also returns inactive objects here, hence the filter.
            foreach (Transform t in root.GetComponentsInChildren<Transform>().Where(t => t.gameObject.activeInHierarchy))
            {
                if (t.localScale.x != 1) shown.Add($"scale {t.localScale.x:0.##}");
                if (t.GetComponent<Text>() is Text text && text.text != "") shown.Add($"\"{text.text}\"");
                if (t.GetComponent<Image>() is Image image && image.sprite) shown.Add($"[{image.sprite.name}]");
                // A RawImage is always listed, as "[no photo]" until it has a texture.
                if (t.GetComponent<RawImage>() is RawImage raw) shown.Add(raw.texture ? $"[photo {raw.texture.width}x{raw.texture.height}]" : "[no photo]");
                if (t.GetComponent<InputField>() is InputField field) shown.Add($"[{field.text}]");
                if (t.GetComponent<Slider>() is Slider slider) shown.Add($"[slider {slider.value}]");
            }
            if (shown.Count > 0) screen.AppendLine($"{root.name}: {string.Join(" ", shown)}");
        }
        return screen.ToString();
    }
}
