/*
 * Shows the chat log in a scroll view. It registers with ChatController, rebuilds the text from
 * its logChat, and appends new lines, scrolling to the bottom only when the view was already
 * there.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LogPanelController : MonoBehaviour
{
    public TMP_Text logText;
    public ScrollRect logScrollRect;
    private ChatController chatController;

    private void Start()
    {
        chatController = ChatController.GetChatController();
        chatController.SetLogPanelContoller(this);
        ResetText();
    }

    public void AddText(string text)
    {
        // Position 0 is the bottom, so anything below 0.01 counts as already there; a position of
        // exactly 1.0 also triggers the scroll.
        var down = logScrollRect.verticalNormalizedPosition < 0.01f ||
                   logScrollRect.verticalNormalizedPosition == 1.0f;

        logText.text += string.Format("{0}\r\n", text);

        if (down)
            Refresh();
    }

    public void Refresh()
    {
        logText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        logScrollRect.verticalNormalizedPosition = 0.0f;
    }

    public void ResetText()
    {
        logText.text = "";
        foreach (var s in chatController.logChat) logText.text += s + "\r\n";

        Refresh();
    }
}
