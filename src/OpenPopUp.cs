/*
 * Shows place details for twelve compass sectors in two pop-ups: a scrolling list for one sector,
 * and a single-place card with a downloaded photo. Start grabs the list rows and card objects from
 * fixed child paths. OpenCanvasPopUp copies RadarSystem's sector lists into static caches and
 * fills up to 26 rows for the chosen sector. The close methods hide what was shown. Rows are never
 * created or destroyed: they are pooled children that are only switched with SetActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenPopUp : MonoBehaviour
{

    public GameObject popUpCanvas;
    public RectTransform contentPanel;

    public GameObject iconPopUpCanvas;

    /// <summary>
    /// Pooled list rows in child order. SetListValues uses index i of this list for the i-th place,
    /// so it needs as many rows as places shown.
    /// </summary>
    private List<GameObject> infoContentBox = new List<GameObject>();
    private List<string> placeInfoList;
    private GameObject iconInfoContentBox;

    private GameObject PlacePhoto;

    //Constants that represents the list object
    private const string nameLabel = "Name";
    private const string addressLabel = "Address";
    private const string distanceLabel = "Distance";

    /// <summary>
    /// These are static, so one copy is shared by every OpenPopUp instance and kept across scene
    /// loads.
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

    /// <summary>
    /// Sets the label order Name, Address, Distance. FindInfoLabels searches in this order, and the
    /// switch in SetListValues indexes by it.
    /// </summary>
    public OpenPopUp()
    {
        placeInfoList = new List<string> { nameLabel, addressLabel, distanceLabel};
    }

    // Start is called before the first frame update
    void Start()
    {
        // Both captures run only when a canvas starts inactive. If it starts active,
        // infoContentBox stays empty and the icon references stay null.
        if (!popUpCanvas.activeInHierarchy)
        {
            popUpCanvas.SetActive(true);
            GetInfoContentList(popUpCanvas.transform.GetChild(0).transform.GetChild(0).GetChild(0));
            popUpCanvas.SetActive(false);
           
        }

        if (!iconPopUpCanvas.activeInHierarchy)
        {
            iconPopUpCanvas.SetActive(true);
            // The card's text block and photo sit at fixed child paths, so reordering the canvas
            // hierarchy breaks these lookups.
            iconInfoContentBox =  iconPopUpCanvas.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject;
            PlacePhoto = (iconPopUpCanvas.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1)).gameObject;
            iconPopUpCanvas.SetActive(false);
        }
    }

    /// <summary>
    /// Caches must be filled before the sector's rows are populated, which is why SetListItems runs
    /// first.
    /// </summary>
    public void OpenCanvasPopUp(string direction)
    {
        SetListItems();
        GetDirectionCanvas(direction);
    }

    public void CloseCanvasPopUp()
    {
        DestroyList();
        popUpCanvas.SetActive(false);
    }

    public void CloseIconCanvasPopUp()
    {
        DestroyIconValues();
        iconPopUpCanvas.SetActive(false);
    }

    private void GetInfoContentList(Transform childs)
    {
        int itemCount = childs.childCount;

        for(int i = 0; i < itemCount; i++)
        {
            GameObject go = childs.GetChild(i).gameObject;
            // Each row is switched on and then off again, so every row starts hidden.
            go.SetActive(true);
            infoContentBox.Add(go);
            go.SetActive(false);
        }
    }

    private void SetListItems()
    {
        List<PubData> NorthItems = RadarSystem.NorthItemList;
        List<PubData> NorthEast1Items = RadarSystem.NorthEast1ItemList;
        List<PubData> NorthEast2Items = RadarSystem.NorthEast2ItemList;
        List<PubData> EastItems = RadarSystem.EastItemList;
        List<PubData> SouthEast1Items = RadarSystem.SouthEast1ItemList;
        List<PubData> SouthEast2Items = RadarSystem.SouthEast2ItemList;
        List<PubData> SouthItems = RadarSystem.SouthItemList;
        List<PubData> SouthWest1Items = RadarSystem.SouthWest1ItemList;
        List<PubData> SouthWest2Items = RadarSystem.SouthWest2ItemList;
        List<PubData> WestItems = RadarSystem.WestItemList;
        List<PubData> NorthWest1Items = RadarSystem.NorthWest1ItemList;
        List<PubData> NorthWest2Items = RadarSystem.NorthWest2ItemList;

        // A sector is copied only while its cache is empty and the source has items. Once filled,
        // later changes in RadarSystem are not picked up.
        if (NorthItemList.Count == 0 && NorthItems.Count > 0) NorthItemList.AddRange(NorthItems);
        if (NorthEast1ItemList.Count == 0 && NorthEast1Items.Count > 0) NorthEast1ItemList.AddRange(NorthEast1Items);
        if (NorthEast2ItemList.Count == 0 && NorthEast2Items.Count > 0) NorthEast2ItemList.AddRange(NorthEast2Items);
        if (EastItemList.Count == 0 && EastItems.Count > 0) EastItemList.AddRange(EastItems);
        if (SouthEast1ItemList.Count == 0 && SouthEast1Items.Count > 0) SouthEast1ItemList.AddRange(SouthEast1Items);
        if (SouthEast2ItemList.Count == 0 && SouthEast2Items.Count > 0) SouthEast2ItemList.AddRange(SouthEast2Items);
        if (SouthItemList.Count == 0 && SouthItems.Count > 0) SouthItemList.AddRange(SouthItems);
        if (SouthWest1ItemList.Count == 0 && SouthWest1Items.Count > 0) SouthWest1ItemList.AddRange(SouthWest1Items);
        if (SouthWest2ItemList.Count == 0 && SouthWest2Items.Count > 0) SouthWest2ItemList.AddRange(SouthWest2Items);
        if (WestItemList.Count == 0 && WestItems.Count > 0) WestItemList.AddRange(WestItems);
        if (NorthWest1ItemList.Count == 0 && NorthWest1Items.Count > 0) NorthWest1ItemList.AddRange(NorthWest1Items);
        if (NorthWest2ItemList.Count == 0 && NorthWest2Items.Count > 0) NorthWest2ItemList.AddRange(NorthWest2Items);
    }

    private void GetDirectionCanvas(string direction)
    {
        // Matching is case-insensitive. A string that matches no case does nothing, and the pop-up
        // stays closed.
        string _direction = direction.ToLower();

        switch(_direction)
        {
            case "n":
                SetListValues(NorthItemList);
                break;
            case "ne1":
                SetListValues(NorthEast1ItemList);
                break;
            case "ne2":
                SetListValues(NorthEast2ItemList);
                break;
            case "e":
                SetListValues(EastItemList);
                break;
            case "se1":
                SetListValues(SouthEast1ItemList);
                break;
            case "se2":
                SetListValues(SouthEast2ItemList);
                break;
            case "s":
                SetListValues(SouthItemList);
                break;
            case "sw1":
                SetListValues(SouthWest1ItemList);
                break;
            case "sw2":
                SetListValues(SouthWest2ItemList);
                break;
            case "w":
                SetListValues(WestItemList);
                break;
            case "nw1":
                SetListValues(NorthWest1ItemList);
                break;
            case "nw2":
                SetListValues(NorthWest2ItemList);
                break;
        }
    }

    private void DestroyList()
    {
        try
        {
            // FindGameObjectsWithTag returns only active objects, which are exactly the rows shown
            // last time. Any exception, such as the one Unity throws for an undefined tag, is
            // swallowed.
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("InfoGameObject");

            foreach (GameObject g in gameObjects)
            {
                g.SetActive(false);
            }
        }
        catch(System.Exception)
        {

        }
    }

    private void DestroyIconValues()
    {
        if (iconInfoContentBox.activeInHierarchy) iconInfoContentBox.SetActive(false);
        if (PlacePhoto.activeInHierarchy) PlacePhoto.SetActive(false);
    }

    /// <summary>
    /// Hides old rows, sizes the scroll content for the number of places, fills each row's labels,
    /// then shows the canvas.
    /// </summary>
    private void SetListValues(List<PubData> pubDataList)
    {
        DestroyList();

        int itemCount = pubDataList.Count;
        // Each row is 99 units high. 3 places give 297, below 430, so the height stays at 430. 10
        // places give 990 + 30 = 1020. 30 places are capped at 99 × 26 = 2574, giving 2604.
        int innerBoxHeight = itemCount * 99;
       
        int limitValue = 99 * 26;

        if (innerBoxHeight >= 430)
        {
            if (limitValue < innerBoxHeight) innerBoxHeight = limitValue;
            contentPanel.sizeDelta = new Vector2(242f, innerBoxHeight + 30f);
        }
        else
        {
            contentPanel.sizeDelta = new Vector2(242f, 430);
        }
        
        // Only 26 rows are filled, matching the height cap above.
        if (itemCount > 26) itemCount = 26;
        

        for (int i = 0; i < itemCount; i++)
        {
            PubData pubData = pubDataList[i];
            GameObject content = infoContentBox[i];
            content.SetActive(true);

            // Only labels that are found are returned, so if a label is missing, the ones after it
            // move to a lower index and the switch below writes to the wrong text.
            List<Transform> infoTransforms = FindInfoLabels(placeInfoList, ref content);

            for (int j = 0; j < infoTransforms.Count; j++)
            {
                Transform t = infoTransforms[j];

                switch (j)
                {
                    case 0:
                        string pubName = pubData.Name;
                        // Names longer than 20 characters are cut to 17 plus "...". A 25-character
                        // name becomes 20 characters, and a name of exactly 20 stays whole.
                        t.GetComponent<Text>().text = pubName.Length > 20 ? $"{pubName.Substring(0, 17)}..." : pubName;
                        break;
                    case 1:
                        t.GetComponent<Text>().text = pubData.FormattedAddress;
                        break;
                    case 2:
                        t.GetComponent<Text>().text = $"{pubData.Distance} Km";
                        break;
                }
            }
        }

        popUpCanvas.SetActive(true);
    }

    /// <summary>
    /// This is a coroutine, so it must be started with StartCoroutine. The text is shown at once
    /// and the photo is filled in once the download completes.
    /// </summary>
    public IEnumerator SetIconPopUpValues(string _name, string _address, string _distance, string photourl)
    {
        DestroyIconValues();

        iconInfoContentBox.SetActive(true);
        PlacePhoto.SetActive(true);
        // Clears the previous photo and turns on the photo's first child, which is shown until the
        // download returns.
        PlacePhoto.GetComponent<RawImage>().texture = null;
        PlacePhoto.transform.GetChild(0).gameObject.SetActive(true);

        iconInfoContentBox.transform.GetChild(0).gameObject.GetComponent<Text>().text = _name.Length > 20 ? $"{_name.Substring(0, 17)}..." : _name;
        iconInfoContentBox.transform.GetChild(1).gameObject.GetComponent<Text>().text = _address;
        // Distance is found by its child name and written to the first Text under it, unlike name
        // and address, which use child positions.
        iconInfoContentBox.transform.Find(distanceLabel).GetComponentInChildren<Text>().text = $"{_distance} Km";
        
        WWW www = new WWW(photourl);
        // The canvas opens before the yield, so the details are visible while the photo is still
        // loading.
        iconPopUpCanvas.SetActive(true);
        yield return www;
        PlacePhoto.transform.GetChild(0).gameObject.SetActive(false);
        PlacePhoto.GetComponent<RawImage>().texture = www.texture;
        // The request is disposed only after its texture has been assigned.
        www.Dispose();
        

    }

    private List<Transform> FindInfoLabels(List<string> labelNames, ref GameObject detailBox)
    {
        List<Transform> labels = new List<Transform>();

        foreach (string labelName in labelNames)
        {
            // The Distance label sits one level deeper, under the box's third child, while Name
            // and Address are direct children.
            Transform label = labelName == distanceLabel ? detailBox.transform.GetChild(2).transform.Find(labelName) : detailBox.transform.Find(labelName);
            if (label != null)
                labels.Add(label);
        }

        return labels;
    }
}
