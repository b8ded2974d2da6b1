/*
 * Finds places of a searched type around the device, or around a geocoded address, and shows them
 * either as text slots on twelve fixed compass-sector canvases or as icon canvases stacked in
 * thirty 12-degree bearing bins, with an OnGUI compass drawn over the screen. Update starts
 * updatePosition every frame, and updatePosition calls SetLocation, which starts a paged Places
 * text search only while www is null; GetResultPage then gathers the matches inside the radius
 * into placesList. When the last page lands, SetPubDataListCount clears isStillApiHit, OnGUI moves
 * placesList into pubDataViewModelList, and once the counts agree Update builds the chosen view a
 * single time. Reset runs from the 10-second CheckLocation timer and from the public UI handlers.
 * It tears the views down, clears the shared static lists here and in OpenPopUp, and nulls www so
 * the next frame starts a new search. Every canvas position is an offset from this object's
 * transform.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Assets.Scripts;
using UnityEngine.UI;

/// <summary>
/// Expects an OpenPopUp component on the same GameObject, because GetPlacePhoto and
/// ResetIconPopUpCanvas fetch it with GetComponent.
/// </summary>
public class RadarSystem : MonoBehaviour
{
    /// <summary>
    /// Computes distance and bearing between two Position values; result filtering and every sector
    /// or bin choice go through it.
    /// </summary>
    private PositionHandler positionHandler;

    /// <summary>
    /// GetPlacePhoto replaces this with the OpenPopUp component on this GameObject before the click
    /// listener captures it.
    /// </summary>
    private OpenPopUp openPopUp = new OpenPopUp();
    /// <summary>
    /// Each of these twelve static lists holds the results whose bearing falls in one sector.
    /// AddItemToDirectionItemList fills them before any canvas is built, CreateChild reads a list's
    /// Count for the summary line of that sector, and ResetCanvasInfoList clears them all.
    /// </summary>
    public static List<PubData> NorthItemList = new List<PubData>();
    public static List<PubData> NorthEast1ItemList = new List<PubData>();
    public static List<PubData> NorthEast2ItemList = new List<PubData>();
    public static List<PubData> EastItemList = new List<PubData>();
    public static List<PubData> SouthEast1ItemList = new List<PubData>();
    public static List<PubData> SouthEast2ItemList = new List<PubData>();
    public static List<PubData> SouthItemList = new List<PubData>();
    public static List<PubData> SouthWest1ItemList = new List<PubData>();
    public static List<PubData> SouthWest2ItemList = new List<PubData>();
    public static List<PubData> WestItemList = new List<PubData>();
    public static List<PubData> NorthWest1ItemList = new List<PubData>();
    public static List<PubData> NorthWest2ItemList = new List<PubData>();

    #region local properties
    /// <summary>
    /// Side of the radar square in GUI pixels; SetRadar uses it to anchor the square to a screen
    /// edge, and OnGUI uses it to find the square's centre.
    /// </summary>
    private float Size = 300f;
    /// <summary>
    /// Alpha applied to GUI.color while the compass background and needle are drawn.
    /// </summary>
    private float Transparency = 0.5f;

    private Vector2 inposition;
    private Vector2 PositionOffset = new Vector2(0, 0);

    private Texture2D NavCompass;

    private float Scale = 1f;
    /// <summary>
    /// Picks where SetRadar anchors the radar; LeftBot puts the square in the bottom-left corner.
    /// </summary>
    private Alignment PositionAlignment = Alignment.LeftBot;

    /// <summary>
    /// OnGUI rotates the background only while this is true and draws nothing while Show is false.
    /// </summary>
    private bool MapRotation = false;

    private bool Show = true;
    private Color ColorMult = Color.white;

    private GameObject Player;
    /// <summary>
    /// The request in flight or last finished, shared by the Places pages and the geocoding lookup.
    /// SetLocation starts a search only while it is null, Reset nulls it, and a coroutine that
    /// finds it replaced after its download drops the response.
    /// </summary>
    private WWW www;
    private WWW _www;
    /// <summary>
    /// Origin for the distance filter and for every bearing; set from latitude and longitude when a
    /// response arrives.
    /// </summary>
    private Position sourcePosition;
    /// <summary>
    /// True after GoSearch sends an address; updatePosition then stops reading the device so the
    /// geocoded coordinates are kept.
    /// </summary>
    private bool isSearchByNewAddress = false;

    #endregion
    #region Const & Global Variable

    /// <summary>
    /// Query text sent with the search and also shown in each sector's summary slot; while it is
    /// empty updatePosition never calls SetLocation.
    /// </summary>
    private string searchtype = string.Empty;

    private float latitude;
    private float longitude;
    private const float kRadiusOfEarth = 6367f;
    /// <summary>
    /// Staging list for the current search: every page appends its in-radius matches, and OnGUI
    /// moves them into pubDataViewModelList once the final page is in.
    /// </summary>
    List<PubData> placesList;

    /// <summary>
    /// Results the views are built from; only ResetCanvasInfoList empties it.
    /// </summary>
    private List<PubData> pubDataViewModelList = new List<PubData>();

    /// <summary>
    /// Coordinates at which the current search started; CheckLocation compares them with the live
    /// ones.
    /// </summary>
    private float oldLat;
    private float oldLon;

    /// <summary>
    /// Number of results the final page left in placesList. The Generate methods wait until
    /// pubDataViewModelList reaches this count and then zero it, so each search builds its view
    /// once.
    /// </summary>
    private int pubDatacount;
    /// <summary>
    /// True from each Reset until the final page is stored; while it is true Update builds nothing
    /// and OnGUI moves no results.
    /// </summary>
    private bool isStillApiHit = true;
    /// <summary>
    /// Set when SetLocation starts a search, so that the next Update lays out the sector canvases
    /// once.
    /// </summary>
    private bool isLocation;
    //#Canvas List of gameobject
    List<GameObject> NorthList = new List<GameObject>();
    List<GameObject> NorthEast1List = new List<GameObject>();
    List<GameObject> NorthEast2List = new List<GameObject>();
    List<GameObject> EastList = new List<GameObject>();
    List<GameObject> SouthEast1List = new List<GameObject>();
    List<GameObject> SouthEast2List = new List<GameObject>();
    List<GameObject> SouthList = new List<GameObject>();
    List<GameObject> SouthWest1List = new List<GameObject>();
    List<GameObject> SouthWest2List = new List<GameObject>();
    List<GameObject> WestList = new List<GameObject>();
    List<GameObject> NorthWest1List = new List<GameObject>();
    List<GameObject> NorthWest2List = new List<GameObject>();

    //Canvas child Count
    int northCount = 0;
    /// <summary>
    /// Like northCount, each counter records how many results its sector canvas has taken.
    /// CreateChild stops counting at 6, and ResetListCount zeroes them all.
    /// </summary>
    int NE1Count = 0;
    int NE2Count = 0;
    int eastCount = 0;
    int SE1Count = 0;
    int SE2Count = 0;
    int southCount = 0;
    int SW1Count = 0;
    int SW2Count = 0;
    int westCount = 0;
    int NW1Count = 0;
    int NW2Count = 0;

    /// <summary>
    /// Search radius in whole kilometres, taken from the slider. It becomes the request radius in
    /// metres, the cutoff for keeping a result and the divisor for icon scaling.
    /// </summary>
    int radiusInKm;

    /// <summary>
    /// Sector canvases taken from canvasList by index in SetCanvasPositions: index 0 is north, and
    /// the order runs clockwise to index 11.
    /// </summary>
    GameObject northCanvas;
    GameObject northEastCanvas1;
    GameObject northEastCanvas2;
    GameObject eastCanvas;
    GameObject southEastCanvas1;
    GameObject southEastCanvas2;
    GameObject southCanvas;
    GameObject southWestCanvas1;
    GameObject southWestCanvas2;
    GameObject westCanvas;
    GameObject northWestCanvas1;
    GameObject northWestCanvas2;

    /// <summary>
    /// Icon Canvas
    /// </summary>
    GameObject iconCanvasMain;

    /// <summary>
    /// Icon Canvas list
    /// </summary>
    public List<GameObject> canvasList = new List<GameObject>();

    /// <summary>
    /// Sprites chosen by place type in SetIconImage. Indices 0 to 27 are named there and the last
    /// entry covers any other type, so the list needs at least 28 entries.
    /// </summary>
    public List<Sprite> iconList = new List<Sprite>();

    /// <summary>
    /// Each Icon list holds the icon canvases instantiated for one 12-degree bearing bin, in the
    /// order they were stacked. ResetIconChildValues destroys them and clears the list.
    /// </summary>
    List<GameObject> IconNorth1List = new List<GameObject>();
    List<GameObject> IconNorth2List = new List<GameObject>();
    List<GameObject> IconNorthEast1List = new List<GameObject>();
    List<GameObject> IconNorthEast2List = new List<GameObject>();
    List<GameObject> IconNorthEast3List = new List<GameObject>();
    List<GameObject> IconNorthEast4List = new List<GameObject>();
    List<GameObject> IconNorthEast5List = new List<GameObject>();
    List<GameObject> IconNorthEast6List = new List<GameObject>();

    List<GameObject> IconEastList = new List<GameObject>();

    List<GameObject> IconSouthEast1List = new List<GameObject>();
    List<GameObject> IconSouthEast2List = new List<GameObject>();
    List<GameObject> IconSouthEast3List = new List<GameObject>();
    List<GameObject> IconSouthEast4List = new List<GameObject>();
    List<GameObject> IconSouthEast5List = new List<GameObject>();
    List<GameObject> IconSouthEast6List = new List<GameObject>();

    List<GameObject> IconSouth1List = new List<GameObject>();
    List<GameObject> IconSouth2List = new List<GameObject>();

    List<GameObject> IconSouthWest1List = new List<GameObject>();
    List<GameObject> IconSouthWest2List = new List<GameObject>();
    List<GameObject> IconSouthWest3List = new List<GameObject>();
    List<GameObject> IconSouthWest4List = new List<GameObject>();
    List<GameObject> IconSouthWest5List = new List<GameObject>();
    List<GameObject> IconSouthWest6List = new List<GameObject>();

    List<GameObject> IconWestList = new List<GameObject>();

    List<GameObject> IconNorthWest1List = new List<GameObject>();
    List<GameObject> IconNorthWest2List = new List<GameObject>();
    List<GameObject> IconNorthWest3List = new List<GameObject>();
    List<GameObject> IconNorthWest4List = new List<GameObject>();
    List<GameObject> IconNorthWest5List = new List<GameObject>();
    List<GameObject> IconNorthWest6List = new List<GameObject>();

    #endregion


    #region UI Elements

    private InputField _searchInputField;
    private InputField _radiusInputField;
    /// <summary>
    /// Assigned in SearchRequiredGameobjects; its value, truncated to whole kilometres, becomes
    /// radiusInKm.
    /// </summary>
    private Slider _radiusSlider;
    public InputField _newAddress;

    #endregion

    #region UI Game object Variable
    /// <summary>
    /// Selects the view: false fills text slots on the sector canvases, and true instantiates icon
    /// canvases. ChangeToggleMode flips it.
    /// </summary>
    bool iconMode = false;
    #region Inspector Objects
    public Texture2D Navtexture;
    public Texture2D CompassBackground;
    /// <summary>
    /// Sent as the key on every Places, geocoding and photo URL.
    /// </summary>
    public string googleApiKey;
    public GameObject newAddressGameObject;
    public GameObject searchGameObejct;
    public GameObject radiusGameObejct;
    public GameObject radiusSliderObject;
    /// <summary>
    /// OpenErrorPanel uses this, errorPanel and loadingPanel directly, so all three must be
    /// assigned before the first search.
    /// </summary>
    public Text errorMessageText;
    public GameObject errorPanel;
    public GameObject loadingPanel;
    /// <summary>
    /// When set, updatePosition takes fakeLatitude and fakeLongitude in place of the device's
    /// location service, and a geocoded address is written into those two fields.
    /// </summary>
    public bool fakeLoc = false;
    public float fakeLatitude = 30.711306f;
    public float fakeLongitude = 76.689830f;
    /// <summary>
    /// Prefab instantiated once per result in icon mode; the first child of its first child is the
    /// element that carries the Button, the Image and the texts.
    /// </summary>
    public GameObject iconCanvas;
    public GameObject SearchMultipleSelectionPanel;

    #endregion

    #endregion

    /// <summary>
    /// Ensures the PositionHandler exists before Start or any request uses it.
    /// </summary>
    public RadarSystem()
    {
        if (positionHandler == null)
        {
            positionHandler = new PositionHandler();
        }
    }


    /// <summary>
    /// Starts the location service, reads the initial search text and radius, and copies them with
    /// the API key into the static URL settings that the request builders read.
    /// </summary>
    void Start()
    {
        UnityEngine.Input.location.Start();
        NavCompass = Navtexture;
        SearchRequiredGameobjects();
        if (placesList == null)
        {
            placesList = new List<PubData>();
        }
        URL.apiKey = googleApiKey;
        URL.radiusValue = ConvertKMIntoMeter(radiusInKm);
        URL.queryTypesValue = searchtype;
        // CheckLocation is invoked by name, right away and then every 10 seconds, so renaming that
        // method means changing this string too.
        InvokeRepeating("CheckLocation", 0.0f, 10.0f);
    }

    /// <summary>
    /// Places each inactive sector canvas at a fixed offset from this transform and collects its
    /// slot objects into the matching list. The offsets form a ring of roughly 300 units, clockwise
    /// from north; (145, 256) is about 294 units out at roughly 29.5 degrees east of north. Each
    /// canvas is switched off again afterwards, and CreateChild turns it on when its first result
    /// arrives. Only indices 0 to 11 are used, and a canvas that is still active is skipped, so
    /// Reset must deactivate them first.
    /// </summary>
    private void SetCanvasPositions()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            GameObject item = canvasList[i];
            if (!item.activeInHierarchy)
            {
                item.SetActive(true);

                int x; int z;

                switch (i)
                {
                    case 0:
                        x = 0; z = 300;
                        // AddRange appends, so the slot list has to be empty at this point;
                        // ResetCanvasGameObjectList clears it during Reset.
                        NorthList.AddRange(SetCanvasPosition(item, x, z));
                        northCanvas = item;
                        break;
                    case 1:
                        x = 145; z = 256;
                        NorthEast1List.AddRange(SetCanvasPosition(item, x, z));
                        northEastCanvas1 = item;
                        break;
                    case 2:
                        x = 256; z = 145;
                        NorthEast2List.AddRange(SetCanvasPosition(item, x, z));
                        northEastCanvas2 = item;
                        break;
                    case 3:
                        x = 300; z = 0;
                        EastList.AddRange(SetCanvasPosition(item, x, z));
                        eastCanvas = item;
                        break;
                    case 4:
                        x = 256; z = -145;
                        SouthEast1List.AddRange(SetCanvasPosition(item, x, z));
                        southEastCanvas1 = item;
                        break;
                    case 5:
                        x = 145; z = -256;
                        SouthEast2List.AddRange(SetCanvasPosition(item, x, z));
                        southEastCanvas2 = item;
                        break;
                    case 6:
                        x = 0; z = -300;
                        SouthList.AddRange(SetCanvasPosition(item, x, z));
                        southCanvas = item;
                        break;
                    case 7:
                        x = -145; z = -256;
                        SouthWest1List.AddRange(SetCanvasPosition(item, x, z));
                        southWestCanvas1 = item;
                        break;
                    case 8:
                        x = -256; z = -145;
                        SouthWest2List.AddRange(SetCanvasPosition(item, x, z));
                        southWestCanvas2 = item;
                        break;
                    case 9:
                        x = -300; z = 0;
                        WestList.AddRange(SetCanvasPosition(item, x, z));
                        westCanvas = item;
                        break;
                    case 10:
                        x = -256; z = 145;
                        NorthWest1List.AddRange(SetCanvasPosition(item, x, z));
                        northWestCanvas1 = item;
                        break;
                    case 11:
                        x = -145; z = 256;
                        NorthWest2List.AddRange(SetCanvasPosition(item, x, z));
                        northWestCanvas2 = item;
                        break;
                    default:
                        break;
                }
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Instantiates a fresh copy of the iconCanvas prefab for one result and hands its placement
    /// on; the inner element that comes back is stored in iconCanvasMain.
    /// </summary>
    private void SetIconCanvasPosition(ref List<GameObject> iconcanvaslist, ref Vector3 placementlocation, ref double degree)
    {
        GameObject item = UnityEngine.Object.Instantiate(iconCanvas);
        float x = placementlocation.x;
        float z = placementlocation.z;
        iconCanvasMain = SetIconCanvasLocation(item, iconcanvaslist, x, z, (float)degree);
    }

    /// <summary>
    /// The first canvas in a bin sits 60 units below this transform, and each later one goes above
    /// the previous one by its rect height divided by 1.2; a 120-unit-tall canvas puts the stack
    /// 100 units apart. Every canvas is turned to the result's own bearing rather than the bin
    /// centre, and is added to the list before its inner element is returned.
    /// </summary>
    private GameObject SetIconCanvasLocation(GameObject item, List<GameObject> iconcanvaslist, float x, float z, float degree)
    {
        float placingoffsetvalue = -60;
        if (iconcanvaslist.Count < 1)
        {
            item.transform.position = new Vector3(transform.position.x + x, transform.position.y + placingoffsetvalue, transform.position.z + z);
            item.transform.rotation = Quaternion.Euler(0, degree, 0);
            iconcanvaslist.Add(item);
            return item.transform.GetChild(0).transform.GetChild(0).gameObject;
        }
        else
        {
            int listcount = iconcanvaslist.Count;
            float lastIconY = iconcanvaslist[listcount - 1].transform.position.y;
            item.transform.position = new Vector3(transform.position.x + x, lastIconY + (item.GetComponent<RectTransform>().rect.height / 1.2f), transform.position.z + z);
            item.transform.rotation = Quaternion.Euler(0, degree, 0);
            iconcanvaslist.Add(item);
            return item.transform.GetChild(0).transform.GetChild(0).gameObject;
        }
    }

    /// <summary>
    /// Moves the canvas to the given offset at this transform's height and returns the children of
    /// its first child's first child, which are the slots CreateChild fills by index.
    /// </summary>
    private List<GameObject> SetCanvasPosition(GameObject item, int x, int z)
    {
        item.transform.position = new Vector3(transform.position.x + x, transform.position.y, transform.position.z + z);
        var child = item.transform.GetChild(0).transform.GetChild(0);
        return GetCanvasChild(child);
    }

    /// <summary>
    /// Collects the direct children in sibling order, so slot 1 is the first child; a transform
    /// with no children gives an empty list.
    /// </summary>
    private List<GameObject> GetCanvasChild(Transform child)
    {
        List<GameObject> nearItemList = new List<GameObject>();
        for (int i = 0; i < child.childCount; i++)
        {
            var obj = child.GetChild(i).gameObject;
            nearItemList.Add(obj);
        }
        return nearItemList;
    }

    /// <summary>
    /// Each frame, Update lays out the sector canvases after a new search starts and tries to build
    /// the current view. It also starts another updatePosition; the Generate methods keep the build
    /// to once per search.
    /// </summary>
    void Update()
    {
        if (isLocation)
        {
            isLocation = false;
            if (!iconMode)
            {
                // Runs only in the frame after a search starts; in icon mode the sector canvases
                // are left alone.
                SetCanvasPositions();
            }
        }

        if (!isStillApiHit)
        {
            if (iconMode)
            {
                GenerateIconCanvases();
            }
            else
            {
                GenerateCanvases();
            }
        }


        // A new coroutine starts every frame, so while the location service is initializing
        // several instances can wait at once.
        StartCoroutine(updatePosition());


    }

    /// <summary>
    /// Refreshes the coordinates from the device, keeps them for an address search, or takes the
    /// fake values. Then, when a search type and a positive radius are set, it calls SetLocation,
    /// which decides whether a request goes out.
    /// </summary>
    IEnumerator updatePosition()
    {
        if (!fakeLoc)
        {
            if (!isSearchByNewAddress)
            {
                if (!UnityEngine.Input.location.isEnabledByUser)
                {
                    yield break;
                }

                // A service that the user has enabled but that is stopped gets restarted here.
                if (UnityEngine.Input.location.isEnabledByUser && UnityEngine.Input.location.status == LocationServiceStatus.Stopped)
                {
                    UnityEngine.Input.location.Start();
                }

                // Waits at most 20 one-second steps for the service to leave Initializing; a count
                // that reaches zero counts as a timeout even if the status changed during the last
                // step.
                int maxWait = 20;
                while (UnityEngine.Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
                {
                    yield return new WaitForSeconds(1);
                    maxWait--;
                }

                if (maxWait < 1)
                {
                    print("Timed out");
                    yield break;
                }

                if (UnityEngine.Input.location.status == LocationServiceStatus.Failed)
                {
                    print("Unable to determine device location");
                    yield break;
                }
                else
                {
                    latitude = UnityEngine.Input.location.lastData.latitude;

                    // Yielding a plain value resumes on the next frame, so longitude is read one
                    // frame after latitude.
                    yield return latitude;

                    longitude = UnityEngine.Input.location.lastData.longitude;

                    yield return longitude;

                    // Without a search text or a positive radius, no search is attempted.
                    if (searchtype != string.Empty && radiusInKm > 0)
                    {
                        SetLocation(latitude, longitude);
                    }
                }
            }
            else
            {
                // Copying the coordinates into oldLat and oldLon stops CheckLocation from seeing a
                // move while the geocoded position is in use.
                oldLat = latitude;
                oldLon = longitude;
                if (searchtype != string.Empty && radiusInKm > 0)
                {
                    SetLocation(latitude, longitude);
                }
            }
        }
        else
        {
            // In fake mode the inspector values replace the device position each time, and oldLat
            // and oldLon follow them, so CheckLocation sees no movement.
            latitude = fakeLatitude;
            longitude = fakeLongitude;
            oldLat = latitude;
            oldLon = longitude;
            if (searchtype != string.Empty && radiusInKm > 0)
            {
                SetLocation(latitude, longitude);
            }
        }
    }

    /// <summary>
    /// Moves this object to the converted coordinates on every call, but starts a search only while
    /// www is null, which holds before the first search and after each Reset. Starting one records
    /// the origin for CheckLocation, zeroes pubDatacount and asks Update to lay out the sector
    /// canvases.
    /// </summary>
    private void SetLocation(float lat, float lon)
    {
        transform.position = SphericalToCartesian(lat, lon);
        //New API Hit Call
        if (www == null)
        {
            oldLat = lat;
            oldLon = lon;
            isLocation = true;
            pubDatacount = 0;
            // Pages of a search that a Reset cut short must not join this one.
            placesList.Clear();
            GetResponseBasedOnGeoLocation();
        }
    }

    /// <summary>
    /// Shows the loading panel and requests the first page around the current coordinates, using
    /// the radius in metres, the query text and the key from the static URL settings.
    /// </summary>
    private void GetResponseBasedOnGeoLocation()
    {
        loadingPanel.SetActive(true);

        string place_url = $"https://maps.googleapis.com/maps/api/place/textsearch/json?location={latitude},{longitude}&{URL.radius}{URL.radiusValue}&{URL.queryTypes}{URL.queryTypesValue}&{URL.key}{URL.apiKey}";
        StartCoroutine(GetResultPage(place_url));
    }

    /// <summary>
    /// Fetches one result page, appends its matches to placesList and follows next_page_token by
    /// starting itself again. A failure on any page shows the error panel, but results from earlier
    /// pages stay in placesList until the next search starts. A page whose request a Reset or a
    /// newer request replaced in www while it downloaded is dropped.
    /// </summary>
    private IEnumerator GetResultPage(string url)
    {
        // Keeping this coroutine's own request lets the check after the download tell whether
        // Reset nulled www or a newer request replaced it in the meantime.
        www = new WWW(url);
        WWW request = www;
        yield return www;
        if (www != request)
            yield break;
        if (www.error == null)
        {
            sourcePosition = new Position(latitude, longitude);
            var nextPageToken = SetResultToDataModel();

            if (nextPageToken != null)
            {
                Debug.Log("GetResultPage1 if (nextPageToken != null) and list count" + placesList.Count);
                string secondary_place_url = GetNextPageUrl(nextPageToken);
                // The next page's coroutine assigns www again, so only the newest page can pass
                // the replacement check.
                StartCoroutine(GetResultPage(secondary_place_url));
            }
            else
            {
                Debug.Log("GetResultPage1 eslse and list count" + placesList.Count);
                // The empty check runs only on the final page. A search whose pages brought no
                // in-radius matches shows the not-found message and leaves isStillApiHit true.
                if (placesList.Count > 0)
                {
                    SetPubDataListCount();
                }
                else
                {
                    OpenErrorPanel("Couldn't Find Your Searched Location");
                }
            }
        }
        else
        {
            OpenErrorPanel("Please Check Your Internet Connection");
        }
    }


    /// <summary>
    /// Parses the last downloaded response and keeps each result whose distance from
    /// sourcePosition, in kilometres from PositionHandler, is at most radiusInKm. Only the first
    /// photo and the first type of a result are copied. Returns the next_page_token node, which the
    /// caller tests against null to decide whether another page follows.
    /// </summary>
    private SimpleJSON.JSONNode SetResultToDataModel()
    {
        var jsonNode = SimpleJSON.JSON.Parse(www.text);

        var nextPageToken = jsonNode["next_page_token"];
        Debug.Log("GetResultPage1 " + (string)nextPageToken);
        var results = jsonNode["results"];

        Debug.Log(jsonNode["status"].ToString());

        for (int i = 0; i < results.Count; i++)
        {
            JSONNode node = results[i];
            if (node != null)
            {
                var resultLocation = node["geometry"]["location"];
                Position destinationPosition = new Position(resultLocation["lat"], resultLocation["lng"]);
                double distance = positionHandler.CalculateDistance(sourcePosition, destinationPosition, DistanceType.Kilometers);
                // The comparison includes equality, so a result exactly on the radius stays; with
                // a 2 km radius, one at 2.3 km is dropped.
                if (distance <= radiusInKm)
                {
                    PubData pubvalue = new PubData();
                    pubvalue.FormattedAddress = node["formatted_address"];
                    pubvalue.Name = node["name"];
                    pubvalue.photo.Height = node["photos"][0]["height"];
                    pubvalue.photo.PhotoReference = node["photos"][0]["photo_reference"];
                    pubvalue.photo.Width = node["photos"][0]["width"];
                    pubvalue.Vicinity = node["vicinity"];
                    pubvalue.Id = node["id"];
                    pubvalue.PlaceId = node["place_id"];
                    pubvalue.Types = node["types"][0];
                    pubvalue.Geometry.Location.Lat = resultLocation["lat"];
                    pubvalue.Geometry.Location.Lng = resultLocation["lng"];
                    pubvalue.Distance = distance;
                    placesList.Add(pubvalue);
                }
            }
        }
        return nextPageToken;
    }

    /// <summary>
    /// Stores the token in the static URL settings and rebuilds the first page's query with the
    /// pagetoken parameter added, so every page uses the same location, radius and type.
    /// </summary>
    private string GetNextPageUrl(SimpleJSON.JSONNode nextPageToken)
    {
        URL.pagetokenValue = string.Empty;
        URL.pagetokenValue = nextPageToken.Value.Replace('"', '\0');
        return $"https://maps.googleapis.com/maps/api/place/textsearch/json?location={latitude},{longitude}&{URL.radius}{URL.radiusValue}&{URL.queryTypes}{URL.queryTypesValue}&{URL.pagetoken}{URL.pagetokenValue}&{URL.key}{URL.apiKey}";
    }

    /// <summary>
    /// Marks the search finished. Clearing isStillApiHit lets OnGUI move placesList across and lets
    /// Update build the view, and pubDatacount records how many results that move must bring.
    /// </summary>
    private void SetPubDataListCount()
    {
        isStillApiHit = false;
        pubDatacount = placesList.Count;

        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Sorts each result into one of the twelve static sector lists by its bearing from
    /// sourcePosition. North, east, south and west each span 45 degrees, for example 67.5 to 112.5
    /// for east, and each diagonal is split into two 22.5-degree halves. A bearing of 100 goes to
    /// EastItemList and one of 30 goes to NorthEast1ItemList. Branches are tried in order, so a
    /// bearing on a shared boundary goes to the first branch that accepts it.
    /// </summary>
    private void AddItemToDirectionItemList()
    {
        foreach (var item in pubDataViewModelList)
        {
            if (item != null)
            {
                var location = item.Geometry.Location;
                var destinationPosition = new Position(location.Lat, location.Lng);
                double degree = positionHandler.CalculateBearing(sourcePosition, destinationPosition);
                if ((degree >= 0 && degree <= 22.5) || (degree >= 337.5 && degree <= 360))
                {
                    NorthItemList.Add(item);
                }
                else if (degree > 22.5 && degree <= 45)
                {
                    NorthEast1ItemList.Add(item);
                }
                else if (degree > 45 && degree <= 67.5)
                {
                    NorthEast2ItemList.Add(item);
                }
                else if (degree > 67.5 && degree <= 112.5)
                {
                    EastItemList.Add(item);
                }
                else if (degree > 112.5 && degree <= 135)
                {
                    SouthEast1ItemList.Add(item);
                }
                else if (degree > 135 && degree <= 157.5)
                {
                    SouthEast2ItemList.Add(item);
                }
                else if (degree > 157 && degree <= 202.5)
                {
                    SouthItemList.Add(item);
                }
                else if (degree > 202.5 && degree <= 225)
                {
                    SouthWest1ItemList.Add(item);
                }
                else if (degree > 225 && degree <= 247.5)
                {
                    SouthWest2ItemList.Add(item);
                }
                else if (degree >= 247.5 && degree <= 292.5)
                {
                    WestItemList.Add(item);
                }
                else if (degree >= 292.5 && degree <= 315)
                {
                    NorthWest1ItemList.Add(item);
                }
                else if (degree >= 315 && degree <= 337.5)
                {
                    NorthWest2ItemList.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Builds the icon view once per search, after OnGUI has moved all results across. Each result
    /// goes into one of thirty 12-degree bins by bearing and is placed on a 300-unit ring at the
    /// bin's centre angle. A bearing of 50 falls in the 48-to-60 bin, whose centre of 54 gives
    /// roughly x 242.7 and z 176.3, and results that share a bin stack upward in that bin's list.
    /// </summary>
    void GenerateIconCanvases()
    {
        if (pubDatacount == pubDataViewModelList.Count)
        {
            // Zeroing the counter makes the equality fail on later frames while the list is
            // non-empty, so nothing is built again until the next search.
            pubDatacount = 0;
            AddItemToDirectionItemList();
            foreach (var item in pubDataViewModelList)
            {
                if (item != null)
                {
                    var location = item.Geometry.Location;
                    var destinationPosition = new Position(location.Lat, location.Lng);
                    double degree = positionHandler.CalculateBearing(sourcePosition, destinationPosition);
                    float radius = 300;
                    // Each bin excludes its lower bound and includes its upper one, for example
                    // above 12 up to 24; the first bin also takes 0.
                    if (degree >= 0 && degree <= 12)
                    {
                        float angle = 6;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorth1List, item, degree, radius, angle);
                    }
                    else if (degree > 12 && degree <= 24)
                    {
                        float angle = 18;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast1List, item, degree, radius, angle);
                    }
                    else if (degree > 24 && degree <= 36)
                    {
                        float angle = 30;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast2List, item, degree, radius, angle);
                    }
                    else if (degree > 36 && degree <= 48)
                    {
                        float angle = 42;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast3List, item, degree, radius, angle);
                    }
                    else if (degree > 48 && degree <= 60)
                    {
                        float angle = 54;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast4List, item, degree, radius, angle);
                    }
                    else if (degree > 60 && degree <= 72)
                    {
                        float angle = 66;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast5List, item, degree, radius, angle);
                    }
                    else if (degree > 72 && degree <= 84)
                    {
                        float angle = 78;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthEast6List, item, degree, radius, angle);
                    }
                    else if (degree > 84 && degree <= 96)
                    {
                        float angle = 90;
                        SetIconCanvasPositionAndItsChildValues(ref IconEastList, item, degree, radius, angle);
                    }
                    else if (degree > 96 && degree <= 108)
                    {
                        float angle = 102;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast1List, item, degree, radius, angle);
                    }
                    else if (degree > 108 && degree <= 120)
                    {
                        float angle = 114;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast2List, item, degree, radius, angle);
                    }
                    else if (degree > 120 && degree <= 132)
                    {
                        float angle = 126;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast3List, item, degree, radius, angle);
                    }
                    else if (degree > 132 && degree <= 144)
                    {
                        float angle = 138;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast4List, item, degree, radius, angle);
                    }
                    else if (degree > 144 && degree <= 156)
                    {
                        float angle = 150;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast5List, item, degree, radius, angle);
                    }
                    else if (degree > 156 && degree <= 168)
                    {
                        float angle = 162;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthEast6List, item, degree, radius, angle);
                    }
                    else if (degree > 168 && degree <= 180)
                    {
                        float angle = 174;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouth1List, item, degree, radius, angle);
                    }
                    else if (degree > 180 && degree <= 192)
                    {
                        float angle = 186;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouth2List, item, degree, radius, angle);
                    }
                    else if (degree > 192 && degree <= 204)
                    {
                        float angle = 198;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest1List, item, degree, radius, angle);
                    }
                    else if (degree > 204 && degree <= 216)
                    {
                        float angle = 210;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest2List, item, degree, radius, angle);
                    }
                    else if (degree > 216 && degree <= 228)
                    {
                        float angle = 222;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest3List, item, degree, radius, angle);
                    }
                    else if (degree > 228 && degree <= 240)
                    {
                        float angle = 234;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest4List, item, degree, radius, angle);
                    }
                    else if (degree > 240 && degree <= 252)
                    {
                        float angle = 246;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest5List, item, degree, radius, angle);
                    }
                    else if (degree > 252 && degree <= 264)
                    {
                        float angle = 258;
                        SetIconCanvasPositionAndItsChildValues(ref IconSouthWest6List, item, degree, radius, angle);
                    }
                    else if (degree > 264 && degree <= 276)
                    {
                        float angle = 270;
                        SetIconCanvasPositionAndItsChildValues(ref IconWestList, item, degree, radius, angle);
                    }
                    else if (degree > 276 && degree <= 288)
                    {
                        float angle = 282;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest1List, item, degree, radius, angle);
                    }
                    else if (degree > 288 && degree <= 300)
                    {
                        float angle = 294;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest2List, item, degree, radius, angle);
                    }
                    else if (degree > 300 && degree <= 312)
                    {
                        float angle = 306;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest3List, item, degree, radius, angle);
                    }
                    else if (degree > 312 && degree <= 324)
                    {
                        float angle = 318;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest4List, item, degree, radius, angle);
                    }
                    else if (degree > 324 && degree <= 336)
                    {
                        float angle = 330;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest5List, item, degree, radius, angle);
                    }
                    else if (degree > 336 && degree <= 348)
                    {
                        float angle = 342;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorthWest6List, item, degree, radius, angle);
                    }
                    else if (degree > 348 && degree <= 360)
                    {
                        float angle = 354;
                        SetIconCanvasPositionAndItsChildValues(ref IconNorth2List, item, degree, radius, angle);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Computes the ring position for the bin centre, then instantiates and places a canvas there
    /// and fills it with the result.
    /// </summary>
    private void SetIconCanvasPositionAndItsChildValues(ref List<GameObject> IconDirectionList, PubData item, double degree, float radius, float angle)
    {
        Vector3 iconposition = IconWorldLocation(angle, radius);
        SetIconCanvasPosition(ref IconDirectionList, ref iconposition, ref degree);
        // SetIconCanvasPosition leaves the new inner element in iconCanvasMain, which this call
        // reads, so the two calls must stay in this order.
        SetIconChildValues(ref iconCanvasMain, item);
    }

    /// <summary>
    /// Builds the list view once per search. After the sector lists are filled, each result is
    /// written to the next free slot of its sector's canvas, using the same bearing tests as
    /// AddItemToDirectionItemList, so each canvas's summary count matches the items written to it.
    /// </summary>
    void GenerateCanvases()
    {
        if (pubDatacount == pubDataViewModelList.Count)
        {
            pubDatacount = 0;
            AddItemToDirectionItemList();
            foreach (var item in pubDataViewModelList)
            {
                if (item != null)
                {
                    var location = item.Geometry.Location;
                    var destinationPosition = new Position(location.Lat, location.Lng);
                    double degree = positionHandler.CalculateBearing(sourcePosition, destinationPosition);
                    if ((degree >= 0 && degree <= 22.5) || (degree >= 337.5 && degree <= 360))//north
                    {
                        CreateChild(ref northCanvas, ref northCount, item, ref NorthList, ref NorthItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 22.5 && degree <= 45)//north east
                    {
                        CreateChild(ref northEastCanvas1, ref NE1Count, item, ref NorthEast1List, ref NorthEast1ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 45 && degree <= 67.5)
                    {
                        CreateChild(ref northEastCanvas2, ref NE2Count, item, ref NorthEast2List, ref NorthEast2ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 67.5 && degree <= 112.5)//east
                    {
                        CreateChild(ref eastCanvas, ref eastCount, item, ref EastList, ref EastItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 112.5 && degree <= 135)//south east
                    {
                        CreateChild(ref southEastCanvas1, ref SE1Count, item, ref SouthEast1List, ref SouthEast1ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 135 && degree <= 157.5)
                    {
                        CreateChild(ref southEastCanvas2, ref SE2Count, item, ref SouthEast2List, ref SouthEast2ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 157 && degree <= 202.5)//south
                    {
                        CreateChild(ref southCanvas, ref southCount, item, ref SouthList, ref SouthItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 202.5 && degree <= 225)
                    {
                        CreateChild(ref southWestCanvas1, ref SW1Count, item, ref SouthWest1List, ref SouthWest1ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree > 225 && degree <= 247.5)
                    {
                        CreateChild(ref southWestCanvas2, ref SW2Count, item, ref SouthWest2List, ref SouthWest2ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree >= 247.5 && degree <= 292.5)//west
                    {
                        CreateChild(ref westCanvas, ref westCount, item, ref WestList, ref WestItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree >= 292.5 && degree <= 315)
                    {
                        CreateChild(ref northWestCanvas1, ref NW1Count, item, ref NorthWest1List, ref NorthWest1ItemList, ref destinationPosition, ref degree);
                    }
                    else if (degree >= 315 && degree <= 337.5)
                    {
                        CreateChild(ref northWestCanvas2, ref NW2Count, item, ref NorthWest2List, ref NorthWest2ItemList, ref destinationPosition, ref degree);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the sector canvas and hands the result to the next slot. The counter rises by one per
    /// result, up to 6: results 1 to 4 fill slots with names and distances, the fifth writes the
    /// summary line, the sixth only moves the counter to 6, and later ones are ignored.
    /// </summary>
    private void CreateChild(ref GameObject canvas, ref int count, PubData item, ref List<GameObject> directionlist, ref List<PubData> directionItemList, ref Position destinationPosition, ref double degree)
    {
        if (!canvas.activeInHierarchy)
        {
            canvas.SetActive(true);
        }
        if (count <= 5)
        {
            count++;
            CreateChild(item.Name, item.Distance.ToString(), count, directionlist, directionItemList, destinationPosition, degree);
        }
    }
    /// <summary>
    /// Fills the 1-based slot number count. Slots 1 to 4 show a name and a distance, and slot 5
    /// shows how many of the sector's results lie beyond the first four. Nine results in the east
    /// list with the search text Restaurants read "5 more Restaurants Nearby you!". Any exception,
    /// such as a canvas with too few slots, is logged and not rethrown.
    /// </summary>
    private void CreateChild(string name, string distance, int count, List<GameObject> childList, List<PubData> pubDataList, Position destinationPosition, double degree)
    {
        try
        {
            switch (count)
            {
                case 1:
                    SetChildValues(name, distance, count, childList, destinationPosition, degree);
                    break;
                case 2:
                    SetChildValues(name, distance, count, childList, destinationPosition, degree);
                    break;
                case 3:
                    SetChildValues(name, distance, count, childList, destinationPosition, degree);
                    break;
                case 4:
                    SetChildValues(name, distance, count, childList, destinationPosition, degree);
                    break;
                case 5:
                    var child_5 = childList[count - 1];
                    child_5.SetActive(true);
                    var text5 = child_5.GetComponentInChildren<UnityEngine.UI.Text>();
                    if (text5 != null)
                    {
                        text5.text = string.Format("{0} more {1} Nearby you!", pubDataList.Count - 4, searchtype);
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.Log("Error in CreateChild " + ex.ToString());
        }
    }

    /// <summary>
    /// Activates the icon element and moves it by a random local offset of up to 10 units sideways
    /// and 2 in depth, which spreads out elements that share a bin. It then shrinks the element for
    /// farther results: with a 5 km radius, a place 4.5 km away gives a fraction of 0.9 and a scale
    /// of 0.4, while one 1 km away keeps a scale of 1.
    /// </summary>
    void SetIconChildValues(ref GameObject iconcanvas, PubData item)
    {
        float minimumSpread = 2;
        float maximumSpread = 10;

        if (!iconcanvas.activeInHierarchy)
        {
            iconcanvas.SetActive(true);
        }

        string itemPlaceName = item.Name;
        string itemDistance = item.Distance.ToString();
        float fractionvalue = (float)item.Distance / radiusInKm;
        iconcanvas.transform.localPosition = new Vector3(UnityEngine.Random.Range(-maximumSpread, maximumSpread), 0, UnityEngine.Random.Range(-minimumSpread, minimumSpread));
        // Multiplying keeps whatever scale the prefab had; each instance is new, so the factor is
        // applied only once.
        iconcanvas.transform.localScale *= ObjectScaling(fractionvalue);
        SetIconImage(ref iconcanvas, item);
        StartCoroutine(GetPlacePhoto(iconcanvas, item, itemPlaceName, itemDistance));
    }


    /// <summary>
    /// Sets the name and distance texts and attaches a click listener that opens the pop-up with
    /// the name, the address, the distance and a photo URL capped at 256 by 256. Nothing is
    /// downloaded here, and all the work happens before the single yield.
    /// </summary>
    private IEnumerator GetPlacePhoto(GameObject iconcanvas, PubData item, string placename, string distance)
    {
        int height = 256;
        int width = 256;
        string photoReference = item.photo.PhotoReference;
        string photourl = $"https://maps.googleapis.com/maps/api/place/photo?&maxheight={height}&maxwidth={width}&photoreference={photoReference}&key={googleApiKey}";

        #region generate Canvas Preview UI values
        var pubplacetext = iconcanvas.GetComponentInChildren<UnityEngine.UI.Text>();
        // Names longer than 29 characters are cut to their first 25 followed by four dots, so a
        // 30-character name becomes 29 characters.
        pubplacetext.text = placename.Length > 29 ? string.Format("{0}....", placename.Substring(0, 25)) : placename;

        var pubdistancetext = iconcanvas.transform.Find("GameObject").GetComponentInChildren<UnityEngine.UI.Text>();
        pubdistancetext.text = string.Format("{0} Km", distance);
        #endregion

        #region icon canvasbutton function

        openPopUp = GetComponent<OpenPopUp>();
        // ResetIconChildValues removes this listener before it destroys the canvas.
        iconcanvas.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => StartCoroutine(openPopUp.SetIconPopUpValues(placename, item.FormattedAddress, distance, photourl)));
        #endregion
        yield return null;
    }

    /// <summary>
    /// Picks a sprite from the result's first type, and several types share an index. Types not
    /// named here get the last sprite in iconList, and a null type leaves the prefab's sprite
    /// unchanged.
    /// </summary>
    void SetIconImage(ref GameObject _iconCanvas, PubData item)
    {
        if (item.Types != null)
        {
            var type = item.Types;
            switch (type)
            {

                case "restaurant":
                case "meal_takeaway":
                case "meal_delivery":
                case "food":
                case "bakery":
                case "establishment":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[0];
                    }
                    break;
                case "bar":
                case "night_club":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[2];
                    }
                    break;
                case "hospital":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[1];
                    }
                    break;

                case "school":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[3];
                    }
                    break;

                case "airport":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[4];
                    }
                    break;

                case "bus_station":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[5];
                    }
                    break;

                case "train_station":
                case "subway_station":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[6];
                    }
                    break;

                case "church":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[7];
                    }
                    break;

                case "hindu_temple":
                case "temple":
                case "place_of_worship":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[8];
                    }
                    break;

                case "mosque":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[9];
                    }
                    break;

                case "hotel":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[10];
                    }
                    break;

                case "doctor":
                case "health":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[11];
                    }
                    break;

                case "pharmacy":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[12];
                    }
                    break;

                case "courthouse":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[13];
                    }
                    break;

                case "fire_station":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[14];
                    }
                    break;

                case "police":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[15];
                    }
                    break;

                case "post_office":
                case "post_box":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[16];
                    }
                    break;

                case "shopping_mall":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[17];
                    }
                    break;

                case "movie_theater":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[18];
                    }
                    break;

                case "stadium":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[19];
                    }
                    break;

                case "library":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[20];
                    }
                    break;

                case "bank":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[21];
                    }
                    break;

                case "atm":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[22];
                    }
                    break;


                case "gas_station":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[23];
                    }
                    break;

                case "cafe":
                case "point_of_interest":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[24];
                    }
                    break;

                case "gym":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[25];
                    }
                    break;


                case "store":
                case "department_store":
                case "hardware_store":
                case "electronics_store":
                case "furniture_store":
                case "book_store":
                case "clothing_store":
                case "jewelery_store":
                case "liqour_store":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[26];
                    }
                    break;

                case "supermarket":
                    {
                        _iconCanvas.GetComponent<Image>().sprite = iconList[27];
                    }
                    break;

                default:
                    _iconCanvas.GetComponent<Image>().sprite = iconList[iconList.Count - 1];
                    break;
            }
        }
    }

    /// <summary>
    /// Maps distance as a fraction of the radius to a scale. 0.8 to 1 gives 0.4, 0.6 up to 0.8
    /// gives 0.6, 0.4 up to 0.6 gives 0.8, and anything below 0.4 or above 1 keeps 1, so nearer
    /// places look larger.
    /// </summary>
    float ObjectScaling(float scalingFraction)
    {
        float scaleValue = 1f;
        if (scalingFraction <= 1f && scalingFraction >= 0.8f)
        {
            scaleValue = 0.4f;
        }
        else if (scalingFraction < 0.8f && scalingFraction >= 0.6f)
        {
            scaleValue = 0.6f;
        }
        else if (scalingFraction < 0.6f && scalingFraction >= 0.4f)
        {
            scaleValue = 0.8f;
        }
        else if (scalingFraction < 0.4f)
        {
            scaleValue = 1f;
        }
        return scaleValue;
    }

    /// <summary>
    /// Turns a compass angle, measured clockwise from +z, into an offset on a circle of the given
    /// radius. 0 gives (0, 0, radius) and 90 gives (radius, 0, 0), matching the sector canvas
    /// offsets.
    /// </summary>
    private Vector3 IconWorldLocation(double degree, float radius)
    {
        float posX = (Mathf.Sin((float)degree * Mathf.Deg2Rad) * radius);
        float posZ = Mathf.Cos((float)degree * Mathf.Deg2Rad) * radius;
        return new Vector3(posX, 0, posZ);
    }


    /// <summary>
    /// Fills the 1-based slot number count with the result's name, shortened as in the icon view,
    /// and its distance in Km, and makes the slot active so it shows.
    /// </summary>
    void SetChildValues(string name, string distance, int count, List<GameObject> childList, Position itemPosition, double degree)
    {
        var child = childList[count - 1];
        child.SetActive(true);


        var text = child.GetComponentInChildren<UnityEngine.UI.Text>();
        text.text = name.Length > 29 ? string.Format("{0}....", name.Substring(0, 25)) : name;

        var distanceText = child.transform.Find("GameObject").GetComponentInChildren<UnityEngine.UI.Text>();
        distanceText.text = string.Format("{0} Km", distance);
    }

    /// <summary>
    /// OnGUI can run several times per frame. The first pass after a search finishes moves every
    /// stored result into pubDataViewModelList and empties placesList, so later passes have nothing
    /// to move. Nothing here runs until both coordinates are non-zero.
    /// </summary>
    void OnGUI()
    {
        if (latitude != 0 && longitude != 0)
        {
            if (!isStillApiHit && placesList != null)
            {
                for (int i = 0; i < placesList.Count; i++)
                {
                    var item = placesList[i];
                    if (item != null)
                    {
                        pubDataViewModelList.Add(item);
                    }
                    // Clearing at the last index also ends the loop, because Count drops to zero.
                    if (i == placesList.Count - 1)
                    {
                        placesList.Clear();
                    }
                }
            }
            // Recomputes the radar corner each pass, so a change in screen size moves the radar at
            // once.
            SetRadar();
            if (!Show)
                return;
            // Only the alpha comes from Transparency; ColorMult supplies the tint.
            GUI.color = new Color(ColorMult.r, ColorMult.g, ColorMult.b, Transparency);
            if (MapRotation)
                GUIUtility.RotateAroundPivot(-transform.eulerAngles.y, inposition + new Vector2(Size / 2, Size / 2));
            if (CompassBackground)
                GUI.DrawTexture(new Rect(inposition.x, inposition.y, Size, Size), CompassBackground);
            // The needle turns by this object's yaw around the radar centre; this rotation
            // combines with any background rotation applied just above in the same pass.
            GUIUtility.RotateAroundPivot(transform.eulerAngles.y, inposition + new Vector2(Size / 2, Size / 2));
            if (NavCompass)
                GUI.DrawTexture(new Rect(inposition.x + Size / 2 - NavCompass.width / 2f, inposition.y + Size / 2 - NavCompass.height / 2f, NavCompass.width, NavCompass.height), NavCompass);
        }
    }


    /// <summary>
    /// Runs every 10 seconds and resets only when both coordinates differ from those that
    /// SetLocation last started a search at.
    /// </summary>
    private void CheckLocation()
    {
        if (oldLat != latitude && oldLon != longitude)
        {
            // Reset nulls www, so the next updatePosition frame starts a new search at the current
            // coordinates.
            Reset();
        }
    }

    /// <summary>
    /// An empty field is filled with "Restaurants" and written back into the input. This also
    /// assigns _searchInputField, which GoSearch and ChangeUserLocation require to be non-null.
    /// </summary>
    private string GetSearchText()
    {
        _searchInputField = searchGameObejct.GetComponent<InputField>();
        if (_searchInputField != null && _searchInputField.text == "")
        {
            _searchInputField.text = "Restaurants";
        }
        return _searchInputField.text;
    }

    /// <summary>
    /// A non-empty address is geocoded URL-escaped, with spaces turned into '+'. The search restarts
    /// only after the lookup lands; until then updatePosition keeps the old coordinates. An empty
    /// address re-reads the type and radius and resets at once.
    /// </summary>
    public void GoSearch()
    {
        if (newAddressGameObject != null)
        {
            _newAddress = newAddressGameObject.GetComponent<InputField>();
            if (_newAddress != null)
            {
                string newAddress = WWW.EscapeURL(_newAddress.text.Trim());
                if (newAddress != string.Empty)
                {
                    // While this stays true, updatePosition stops reading the device location;
                    // ChangeToCurrentLocation clears it.
                    isSearchByNewAddress = true;
                    string geocode_url = "https://maps.googleapis.com/maps/api/geocode/json?address=" + newAddress + "&key=" + googleApiKey;
                    StartCoroutine(GetGeoLatLonFromAddress(geocode_url));
                }
                else
                {
                    // Both fields must already be set, which Start does through
                    // SearchRequiredGameobjects; if either is missing, nothing happens.
                    if (_searchInputField != null && _radiusSlider != null)
                    {
                        searchtype = GetSearchText();
                        radiusInKm = (int)_radiusSlider.value;
                        if (searchtype != string.Empty && radiusInKm != 0)
                        {
                            URL.queryTypesValue = searchtype;
                            URL.radiusValue = ConvertKMIntoMeter(radiusInKm);
                            Reset();
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-reads the search text and the slider, truncating the slider to whole kilometres, so 2.7
    /// becomes 2, or 2000 metres in the request. It then resets so the next frame searches again; a
    /// radius that truncates to 0, or a missing input, leaves everything unchanged.
    /// </summary>
    public void ChangeUserLocation()
    {
        if (_searchInputField != null && _radiusSlider != null)
        {
            searchtype = GetSearchText();
            radiusInKm = (int)_radiusSlider.value;
            if (searchtype != string.Empty && radiusInKm != 0)
            {
                URL.queryTypesValue = searchtype;
                URL.radiusValue = ConvertKMIntoMeter(radiusInKm);
                Reset();
            }

        }
    }

    /// <summary>
    /// Goes back to the device or fake position. It clears the address flag, puts the fake
    /// coordinates back to their built-in values, empties the address field and restarts the search
    /// through ChangeUserLocation.
    /// </summary>
    public void ChangeToCurrentLocation()
    {
        isSearchByNewAddress = false;
        if (fakeLoc)
        {
            fakeLatitude = 30.711306f;
            fakeLongitude = 76.689830f;
        }
        if (newAddressGameObject != null)
        {
            _newAddress = newAddressGameObject.GetComponent<InputField>();
            if (_newAddress != null)
            {
                _newAddress.text = string.Empty;
            }
        }
        ChangeUserLocation();
    }

    /// <summary>
    /// Shares www with the Places requests, so no Places search starts until ChangeUserLocation
    /// resets it. A lookup whose request a Reset or a newer request replaced meanwhile is dropped.
    /// </summary>
    private IEnumerator GetGeoLatLonFromAddress(string url)
    {
        www = new WWW(url);
        WWW request = www;
        yield return www;
        if (www != request)
            yield break;
        if (www.error == null)
        {
            // sourcePosition still holds the coordinates from before the lookup; GetResultPage
            // sets it again once the Places search answers.
            sourcePosition = new Position(latitude, longitude);
            SetResultToGeoLocationModel();
        }
        else
        {
            OpenErrorPanel("Please Check Your Internet Connection");
        }
    }
    /// <summary>
    /// Writes each geocoding result's coordinates into the fake or the live fields, depending on
    /// fakeLoc, and calls ChangeUserLocation for each one. With several results the last one's
    /// coordinates stay and Reset runs once per result; an empty results array changes nothing and
    /// starts no search here.
    /// </summary>
    private SimpleJSON.JSONNode SetResultToGeoLocationModel()
    {
        var jsonNode = SimpleJSON.JSON.Parse(www.text);

        var nextPageToken = jsonNode["next_page_token"];
        Debug.Log("GetResultPage1 " + (string)nextPageToken);
        var results = jsonNode["results"];

        for (int i = 0; i < results.Count; i++)
        {
            JSONNode node = results[i];
            if (node != null)
            {
                var resultLocation = node["geometry"]["location"];
                if (fakeLoc)
                {
                    fakeLatitude = resultLocation["lat"];
                    fakeLongitude = resultLocation["lng"];
                }
                else
                {
                    latitude = resultLocation["lat"];
                    longitude = resultLocation["lng"];
                }
                ChangeUserLocation();
            }
        }
        return nextPageToken;
    }

    /// <summary>
    /// Clears and hides the error panel; if errorMessageText is unassigned, the panel stays as it
    /// is.
    /// </summary>
    public void CloseErrorPopUp()
    {
        if (errorMessageText != null)
        {
            errorMessageText.text = string.Empty;
            errorPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the starting search text and moves the slider to its minimum, which becomes the
    /// starting radius. Convert.ToInt32 rounds the value to the nearest whole kilometre, so a
    /// minimum of 1.6 gives 2.
    /// </summary>
    private void SearchRequiredGameobjects()
    {
        if (searchGameObejct != null)
        {
            searchtype = GetSearchText();
        }

        if (radiusGameObejct != null)
        {
            _radiusSlider = radiusSliderObject.GetComponent<Slider>();
            _radiusSlider.value = _radiusSlider.minValue;
            radiusInKm = Convert.ToInt32(_radiusSlider.value);
        }
    }

    /// <summary>
    /// Hides the loading panel and shows the message; no search state changes.
    /// </summary>
    private void OpenErrorPanel(string errormessage)
    {
        loadingPanel.SetActive(false);
        errorPanel.SetActive(true);
        errorMessageText.text = errormessage;
    }

    /// <summary>
    /// Convert.ToInt32 returns 0 for null and throws a FormatException for text that is not a whole
    /// number.
    /// </summary>
    private int ConvertStringIntoInt(string text)
    {
        return Convert.ToInt32(text);
    }

    /// <summary>
    /// Turns the whole-kilometre radius into the metre value sent with the request; 5 km gives
    /// 5000.
    /// </summary>
    private int ConvertKMIntoMeter(int kms)
    {
        return (kms * 1000);
    }

    /// <summary>
    /// Scales the terms by kRadiusOfEarth and returns them in the order posX, posZ, posY;
    /// SetLocation assigns the result to this object's position.
    /// </summary>
    public static Vector3 SphericalToCartesian(float latitude, float longitude)
    {
        float lsinAngle = kRadiusOfEarth * Mathf.Cos(longitude);
        float posX = lsinAngle * Mathf.Cos(latitude);
        float posZ = kRadiusOfEarth * Mathf.Sin(longitude);
        float posY = lsinAngle * Mathf.Sin(latitude);

        return new Vector3(posX, posZ, posY);
    }


    /// <summary>
    /// Sets Player to this GameObject if it is unset, and a non-positive Scale to 100. It then sets
    /// inposition, the top-left corner of the radar square in GUI coordinates, where y grows
    /// downward. On a 1920 by 1080 screen with Size 300, LeftBot gives (0, 780) and RightBot gives
    /// (1620, 780), each plus PositionOffset.
    /// </summary>
    private void SetRadar()
    {
        if (!Player)
            Player = gameObject;
        if (Scale <= 0)
            Scale = 100f;

        switch (PositionAlignment)
        {
            case Alignment.None:
                inposition = PositionOffset;
                break;
            case Alignment.LeftTop:
                inposition = new Vector2(0, 0) + PositionOffset;
                break;
            case Alignment.RightTop:
                inposition = new Vector2(Screen.width - Size, 0) + PositionOffset;
                break;
            case Alignment.LeftBot:
                inposition = new Vector2(0, Screen.height - Size) + PositionOffset;
                break;
            case Alignment.RightBot:
                inposition = new Vector2(Screen.width - Size, Screen.height - Size) + PositionOffset;
                break;
            case Alignment.MiddleTop:
                inposition = new Vector2(Screen.width / 2 - Size / 2, Size) + PositionOffset;
                break;
            case Alignment.MiddleBot:
                inposition = new Vector2(Screen.width / 2 - Size / 2, Screen.height - Size) + PositionOffset;
                break;
        }
    }


    /// <summary>
    /// Switches between the list and icon views and reruns GoSearch, which resets and searches
    /// again, or geocodes first when an address is entered.
    /// </summary>
    public void ChangeToggleMode()
    {
        iconMode = !iconMode;
        GoSearch();
    }

    /// <summary>
    /// Tears down both views and every list a search fills, sets isStillApiHit so nothing is
    /// rebuilt, and nulls www so the next SetLocation starts a fresh search while any response
    /// still downloading is dropped. ResetCanvasChildValues needs the slot lists, so
    /// ResetCanvasGameObjectList must run after it. ResetCanvas leaves every canvas inactive so
    /// that SetCanvasPositions takes them up again.
    /// </summary>
    private void Reset()
    {
        ResetCanvasInfoList();
        ResetPopUpLists();
        ResetIconPopUpCanvas();
        ResetListCount();
        ResetIconCanvasChildValues();
        ResetCanvasChildValues();
        ResetCanvas();
        ResetCanvasGameObjectList();
        isStillApiHit = true;
        www = null;
    }

    /// <summary>
    /// Destroys the icon canvases of all thirty bins and empties their lists.
    /// </summary>
    private void ResetIconCanvasChildValues()
    {
        ResetIconChildValues(IconNorth1List);
        ResetIconChildValues(IconNorth2List);
        ResetIconChildValues(IconNorthEast1List);
        ResetIconChildValues(IconNorthEast2List);
        ResetIconChildValues(IconNorthEast3List);
        ResetIconChildValues(IconNorthEast4List);
        ResetIconChildValues(IconNorthEast5List);
        ResetIconChildValues(IconNorthEast6List);
        ResetIconChildValues(IconEastList);
        ResetIconChildValues(IconSouthEast1List);
        ResetIconChildValues(IconSouthEast2List);
        ResetIconChildValues(IconSouthEast3List);
        ResetIconChildValues(IconSouthEast4List);
        ResetIconChildValues(IconSouthEast5List);
        ResetIconChildValues(IconSouthEast6List);
        ResetIconChildValues(IconSouth1List);
        ResetIconChildValues(IconSouth2List);
        ResetIconChildValues(IconSouthWest1List);
        ResetIconChildValues(IconSouthWest2List);
        ResetIconChildValues(IconSouthWest3List);
        ResetIconChildValues(IconSouthWest4List);
        ResetIconChildValues(IconSouthWest5List);
        ResetIconChildValues(IconSouthWest6List);
        ResetIconChildValues(IconWestList);
        ResetIconChildValues(IconNorthWest1List);
        ResetIconChildValues(IconNorthWest2List);
        ResetIconChildValues(IconNorthWest3List);
        ResetIconChildValues(IconNorthWest4List);
        ResetIconChildValues(IconNorthWest5List);
        ResetIconChildValues(IconNorthWest6List);
    }

    /// <summary>
    /// Blanks and hides the text slots of all twelve sector canvases while their lists still hold
    /// them.
    /// </summary>
    private void ResetCanvasChildValues()
    {
        ResetChildValues(NorthList);
        ResetChildValues(NorthEast1List);
        ResetChildValues(NorthEast2List);
        ResetChildValues(EastList);
        ResetChildValues(SouthEast1List);
        ResetChildValues(SouthEast2List);
        ResetChildValues(SouthList);
        ResetChildValues(SouthWest1List);
        ResetChildValues(SouthWest2List);
        ResetChildValues(WestList);
        ResetChildValues(NorthWest1List);
        ResetChildValues(NorthWest2List);
    }

    private void ResetCanvas()
    {
        foreach (var item in canvasList)
        {
            if (item.activeInHierarchy)
            {
                item.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Removes the click listener from each canvas's inner button, then destroys the whole
    /// instantiated canvas, and finally clears the list so it keeps no destroyed objects.
    /// </summary>
    private void ResetIconChildValues(List<GameObject> childList)
    {
        if (childList.Count != 0)
        {
            for (int i = 0; i < childList.Count; i++)
            {
                childList[i].transform.GetChild(0).GetChild(0).gameObject.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                Destroy(childList[i].gameObject);
            }
            childList.Clear();
        }
    }

    /// <summary>
    /// Walks the slots in order. Each slot before the last has its first two Text components
    /// cleared and is hidden, while the last is only hidden; an empty list skips the loop, since
    /// its last index is -1.
    /// </summary>
    private void ResetChildValues(List<GameObject> childList)
    {
        for (int i = childList.Count - 1, j = 0; j <= i; j++)
        {
            var child = childList[j];
            if (j < i)
            {
                var texts = child.GetComponentsInChildren<UnityEngine.UI.Text>();
                texts[0].text = string.Empty;
                texts[1].text = string.Empty;
                child.SetActive(false);
            }
            else
            {
                child.SetActive(false);
            }

        }
    }

    /// <summary>
    /// Closes any open icon pop-up through the OpenPopUp component on this GameObject.
    /// </summary>
    private void ResetIconPopUpCanvas()
    {
        GetComponent<OpenPopUp>().CloseIconCanvasPopUp();
    }

    /// <summary>
    /// Empties OpenPopUp's twelve static sector lists so a new search does not start with the
    /// previous results.
    /// </summary>
    private static void ResetPopUpLists()
    {
        OpenPopUp.NorthItemList.Clear();
        OpenPopUp.NorthEast1ItemList.Clear();
        OpenPopUp.NorthEast2ItemList.Clear();
        OpenPopUp.EastItemList.Clear();
        OpenPopUp.SouthEast1ItemList.Clear();
        OpenPopUp.SouthEast2ItemList.Clear();
        OpenPopUp.SouthItemList.Clear();
        OpenPopUp.SouthWest1ItemList.Clear();
        OpenPopUp.SouthWest2ItemList.Clear();
        OpenPopUp.WestItemList.Clear();
        OpenPopUp.NorthWest1ItemList.Clear();
        OpenPopUp.NorthWest2ItemList.Clear();
    }

    /// <summary>
    /// Empties the static sector lists and the view's result list; pubDataViewModelList has to be
    /// empty so that its count can match the next search's pubDatacount.
    /// </summary>
    private void ResetCanvasInfoList()
    {
        NorthItemList.Clear();
        NorthEast1ItemList.Clear();
        NorthEast2ItemList.Clear();
        EastItemList.Clear();
        SouthEast1ItemList.Clear();
        SouthEast2ItemList.Clear();
        SouthItemList.Clear();
        SouthWest1ItemList.Clear();
        SouthWest2ItemList.Clear();
        WestItemList.Clear();
        NorthWest1ItemList.Clear();
        NorthWest2ItemList.Clear();
        pubDataViewModelList.Clear();
    }
    /// <summary>
    /// Zeroes the per-sector counters so that CreateChild starts again at slot 1.
    /// </summary>
    private void ResetListCount()
    {
        northCount = 0;
        NE1Count = 0;
        NE2Count = 0;
        eastCount = 0;
        SE1Count = 0;
        SE2Count = 0;
        southCount = 0;
        SW1Count = 0;
        SW2Count = 0;
        westCount = 0;
        NW1Count = 0;
        NW2Count = 0;
    }

    /// <summary>
    /// Drops the slot references so that the next SetCanvasPositions can collect them again without
    /// duplicates.
    /// </summary>
    private void ResetCanvasGameObjectList()
    {
        NorthList.Clear();
        NorthEast1List.Clear();
        NorthEast2List.Clear();
        EastList.Clear();
        SouthEast1List.Clear();
        SouthEast2List.Clear();
        SouthList.Clear();
        SouthWest1List.Clear();
        SouthWest2List.Clear();
        WestList.Clear();
        NorthWest1List.Clear();
        NorthWest2List.Clear();
    }
}
