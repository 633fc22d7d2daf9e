/*
 * UI panel for chat. On Start it registers with the shared ChatController, picks the local channel
 * unless disableLocal is set, and redraws that history. Enter sends the input text, and
 * ChatController pushes new lines through AddText.
 */
using SymeRix.Event;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SymeRix.Event.GameEvent;

public class ChatPanelController : MonoBehaviour
{
    public TMP_Text chatText;
    public TMP_InputField chatInputText;
    public ScrollRect chatScrollRect;
    public Toggle globalToggle, localToggle;

    public bool disableLocal = false;

    ChatController chatController;

    void Start()
    {
        chatController = ChatController.GetChatController();
        chatController.SetChatPanelContoller(this);

        if (!disableLocal)
        {
            localToggle.isOn = true;
        }

        chatController.SelectChat(disableLocal ? ChatEventType.GLOBAL : ChatEventType.LOCAL);

        ResetText();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
        {
            SendText();
        }
    }

    public void SendText()
    {
        // Empty text is not sent, and nothing is sent while the log is the selected channel.
        if (chatInputText.text.Length > 0 && chatController.selectedChat != ChatEventType.LOG)
        {
            chatController.SendText(chatInputText.text);
            chatInputText.Select();
            chatInputText.text = "";
        }
    }

    public void AddText(string text)
    {
        // The scroll position is checked before appending. Below 0.01 is the bottom, and exactly 1
        // also counts, so in those cases the view follows new text; otherwise the reader's
        // position is kept.
        bool bottom = chatScrollRect.verticalNormalizedPosition < 0.01f || chatScrollRect.verticalNormalizedPosition == 1f;
        chatText.text += string.Format("{0}\r\n", text);

        if(bottom)
        {
            Refresh();
        }
    }

    public void SelectChat(ChatEventType chatType)
    {
        if (chatController == null)
        {
            return;
        }
        chatController.SelectChat(chatType);
        ResetText();
    }

    public void SelectGlobalChat() => SelectChat(ChatEventType.GLOBAL);
    public void SelectLocalChat() => SelectChat(ChatEventType.LOCAL);

    public void ResetText()
    {
        // With local chat disabled, every redraw forces the global channel and drops local and log
        // history.
        if (disableLocal)
        {
            chatController.SelectChat(ChatEventType.GLOBAL);
            chatController.ClearLocal();
        }

        chatText.text = "";
        foreach (var s in chatController.actualChat)
        {
            chatText.text += s + "\r\n";
        }

        Refresh();
    }

    public void Refresh()
    {
        // The size fitter is recomputed first so that scrolling to 0, the bottom, uses the new
        // content height.
        chatText.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        chatScrollRect.verticalNormalizedPosition = 0f;
    }
}
