/*
 * Translates a UI label. Start takes the text set on the component as the lookup key, from a
 * legacy Text if there is one and otherwise from a TextMeshProUGUI. SetLocText then replaces the
 * shown text with that key's value from the given category. Because originalTag is kept,
 * SetLocText can be run again later.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string category;
    private string originalTag;
    private TextMeshProUGUI textMeshPro;
    private Text text;

    private void Start()
    {
        text = GetComponent<Text>();
        if (text == null)
        {
            textMeshPro = GetComponent<TextMeshProUGUI>();
            originalTag = textMeshPro.text;
        }
        else
        {
            originalTag = text.text;
        }

        SetLocText();
    }

    public void SetLocText()
    {
        if (text == null)
            textMeshPro.text = LocalizationManager.instance.GetValue(category, originalTag);
        else
            text.text = LocalizationManager.instance.GetValue(category, originalTag);
    }
}
