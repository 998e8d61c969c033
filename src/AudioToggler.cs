using UnityEngine;
using UnityEngine.UI;

public class AudioToggler : MonoBehaviour
{
    public Image imageOn;
    public Image imageOff;
    public Text text;

    void Start()
    {
        SetButtonVisuals();
    }

    /// <summary>
    /// State is toggled first, so the visuals read the new value.
    /// </summary>
    public void ToggleAudio()
    {
        GameManager.instance.ToggleAudio();
        SetButtonVisuals();
    }

    // Whichever image is set to active seems to take the visual prescedence - 
    // Doesn't look like boolean state of object deactivated changes the active button display
    private void SetButtonVisuals()
    {
        // Both images are switched every time, because the active image decides what is drawn; Off
        // uses text at half alpha.
        if (GameManager.instance.audioEnabled)
        {
            imageOn.gameObject.SetActive(true);
            imageOff.gameObject.SetActive(false);
            text.text = "Sound  On";
            text.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            imageOn.gameObject.SetActive(false);
            imageOff.gameObject.SetActive(true);
            text.text = "Sound  Off";
            text.color = new Color(1f, 1f, 1f, 0.5f);
        }
    }
}
