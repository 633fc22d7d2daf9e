/*
 * Shows a localized message from the UI category in a popup panel. The overloads differ in when
 * the OK button appears and in the title color.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InfoTextPanel : MonoBehaviour
{
    public TMPro.TMP_Text title;
    public Button okButton;
    public Color normalColor = Color.white;
    public Color negativeColor = Color.red;

    public enum Type { NORMAL, NEGATIVE }

    public void ShowInfo(string info)
    {
        // The color is reset on each call because an earlier NEGATIVE message leaves it red.
        title.color = normalColor;
        title.text = LocalizationManager.instance.GetValue("UI", info);
        gameObject.SetActive(true);
        okButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// waitTime 0 hides OK permanently, for messages closed by other code; positive values reveal
    /// it after that many seconds.
    /// </summary>
    public void ShowInfo(string info, int waitTime)
    {
        okButton.gameObject.SetActive(false);
        title.color = normalColor;
        title.text = LocalizationManager.instance.GetValue("UI", info);
        gameObject.SetActive(true);
        if (waitTime > 0) 
            StartCoroutine(AllowOKButton(waitTime));
    }

    public void ShowInfo(string info, Type type)
    {
        // The red color must be set after this call, which resets it to normal.
        ShowInfo(info);
        if (type == Type.NEGATIVE)
            title.color = negativeColor;
    }

    private IEnumerator AllowOKButton(int waitTime)
    {
        // If the panel is deactivated before the wait ends, Unity stops the coroutine and OK stays
        // hidden.
        yield return new WaitForSeconds(waitTime);
        okButton.gameObject.SetActive(true);
    }
}
