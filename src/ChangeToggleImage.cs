/*
 * Keeps the two mode icons in step with the Slider on this GameObject. Start sets the slider to 1,
 * and Update applies the sprites again every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeToggleImage : MonoBehaviour
{
    public Sprite ListModeImgOn;
    public Sprite ListModeImgOff;
    public Sprite IconModeImgOn;
    public Sprite IconModeImgoff;
    public Image ListModeImage;
    public Image IconModeImage;

    private Slider changeModeSlider;

    // Start is called before the first frame update
    void Start()
    {
        changeModeSlider = GetComponent<Slider>();
        changeModeSlider.value = 1f;
        ChangeImages(changeModeSlider.value);
    }

    // Update is called once per frame
    void Update()
    {
        ChangeImages(changeModeSlider.value);
    }

    private void ChangeImages(float value)
    {
        // Exact 0 and 1 are the only values handled, so any value in between leaves the last
        // sprites in place.
        if (value == 0)
        {
            ListModeImage.sprite = ListModeImgOff;
            IconModeImage.sprite = IconModeImgOn;
        }
        else if (value == 1)
        {
            ListModeImage.sprite = ListModeImgOn;
            IconModeImage.sprite = IconModeImgoff;
        }
    }
}
