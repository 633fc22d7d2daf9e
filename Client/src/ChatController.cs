/*
 * Keeps the client's chat and game-log history and turns incoming chat packets into TextMeshPro
 * rich text. ClientController passes each CHAT_EVENT to OnChatEvent. That method deserializes it,
 * appends the formatted line to the matching history list and forwards it to the registered chat
 * or log panel. Panels register through the two setters, and SelectChat points actualChat at the
 * history a panel redraws. Outgoing text is sent with the selected channel as the subtype; nothing
 * is appended locally.
 */
using System.Collections.Generic;
using SymeRix;
using SymeRix.Event;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;
using static SymeRix.Event.GameEvent;

public class ChatController : MonoBehaviour
{
    static ChatController chatController;

    /// <summary>
    /// Only the first instance becomes the shared one and creates the history lists; a later
    /// instance returns before doing either.
    /// </summary>
    void Awake()
    {
        if (ChatController.chatController != null)
        {
            return;
        }

        ChatController.chatController = this;

        clientController = GetComponent<ClientController>();

        actualChat = globalChat = new List<string>();
        localChat = new List<string>();
        logChat = new List<string>();
    }

    public ChatEventType selectedChat = ChatEventType.GLOBAL;
    ChatPanelController chatPanelController;
    LogPanelController logPanelController;
    ClientController clientController;
    UserInfoPanelController userInfoPanelController = new UserInfoPanelController();

    /// <summary>
    /// Indexed by the card's number value: 0 gives an empty string, 2 gives "2", 11 gives "J" and
    /// 14 gives "A".
    /// </summary>
    readonly string[] cardNumbers = { "", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K", "A" };
    public int chatLimit = 0;

    public List<string> globalChat;
    public List<string> localChat;
    public List<string> logChat;
    public List<string> actualChat;

    public void OnChatEvent(ChatEventType chatType, NetPacketReader reader)
    {
        // Without a registered chat panel the packet is not read and nothing is stored, so history
        // only covers events that arrive while a panel exists.
        if (chatPanelController == null)
        {
            return;
        }

        switch (chatType)
        {
            case ChatEventType.GLOBAL:
                ChatEvent globalChatEvent = new ChatEvent();
                globalChatEvent.Deserialize(reader);

                string globalText = string.Format("<b><{0}></b> {1}", userInfoPanelController.GenerateUserName(globalChatEvent.userInfo), EscapeRichText(globalChatEvent.message));
                globalChat.Add(globalText);
                // The line always goes into history but is drawn only when its channel is the one
                // shown.
                if (chatType == selectedChat)
                {
                    chatPanelController.AddText(globalText);
                }
                break;

            case ChatEventType.LOCAL:
                ChatEvent localChatEvent = new ChatEvent();
                localChatEvent.Deserialize(reader);

                string localText = string.Format("<b><{0}></b> {1}", userInfoPanelController.GenerateUserName(localChatEvent.userInfo), EscapeRichText(localChatEvent.message));
                localChat.Add(localText);
                if (chatType == selectedChat)
                {
                    chatPanelController.AddText(localText);
                }
                break;

            case ChatEventType.LOG:
                // Log events also need a log panel; without one the packet is skipped unread.
                if (logPanelController == null)
                {
                    break;
                }

                LogEvent logEvent = new LogEvent();
                logEvent.Deserialize(reader);

                // The template comes from the LOG table by message key, then placeholders are
                // filled: <i> with the i-th name, [i] with the i-th card, {i} with the localized
                // i-th custom string, so "<0> plays [0]" becomes a coloured name and card markup.
                string logText = LocalizationManager.instance.GetValue("LOG", logEvent.message);
                for (int i = 0; i < logEvent.names.Count; i++)
                {
                    logText = logText.Replace("<" + i + ">", PlayerToString(logEvent.names[i]));
                }
                for (int i = 0; i < logEvent.cards.Count; i++)
                {
                    logText = logText.Replace("[" + i + "]", CardToString(logEvent.cards[i]));
                }
                for (int i = 0; i < logEvent.customStringList.Count; i++)
                {
                    logText = logText.Replace("{" + i + "}", LocalizationManager.instance.GetValue("LOG", logEvent.customStringList[i]));
                }

                // <LIST> is filled only when the card list has entries, while <COUNT> is always
                // replaced.
                if (logEvent.cardList.Count > 0)
                {
                    logText = logText.Replace("<LIST>", CardsToString(logEvent.cardList));
                }

                logText = logText.Replace("<COUNT>", logEvent.count.ToString());

                logChat.Add(logText);
                logPanelController.AddText(logText);

                break;
        }
    }


    /// <summary>
    /// The local player's nick gets one highlight colour and every other player gets another; the
    /// name itself is escaped.
    /// </summary>
    string PlayerToString(string playerName) => "<color=" + (playerName.Equals(clientController.Nick) ? "#BBFFBB" : "#FFBBBB") + "><b>" + EscapeRichText(playerName) + "</b></color>";

    /// <summary>
    /// Every '&lt;' is wrapped in noparse tags so TextMeshPro shows it as a character and does not
    /// parse user text as markup; null becomes an empty string.
    /// </summary>
    static string EscapeRichText(string text) => text == null ? "" : text.Replace("<", "<noparse><</noparse>");

    /// <summary>
    /// The name colour depends on the card type. The number is red for hearts and tiles and black
    /// otherwise. The suit sprite index is the symbol value minus one, so symbol 1 uses sprite 0.
    /// </summary>
    string CardToString(SymeRix.Card card) => string.Format("<nobr><color={0}><b>{1}</color> <color=\"{2}\">{3}<sprite index={4}></color></b></nobr>",
    card.type == SymeRix.Card.CardType.BLUE_CARD ? "#BBBBFF" : (card.type == SymeRix.Card.CardType.GREEN_CARD ? "#BBFFBB" : "#EECCAA"),
    LocalizationManager.instance.GetValue("CARD_NAME", card.name),
    card.symbol == SymeRix.Card.CardSymbol.HEARTS || card.symbol == SymeRix.Card.CardSymbol.TILES ? "red" : "black",
    cardNumbers[(int)card.number],
    (byte)card.symbol - 1);

    /// <summary>
    /// Joins cards as "A, B and C": null or empty gives "0", one card gives just that card, and two
    /// cards give "A and B".
    /// </summary>
    string CardsToString(List<SymeRix.Card> cards)
    {
        if (cards == null || cards.Count == 0)
        {
            return "0";
        }

        string s = CardToString(cards[0]);
        if (cards.Count == 1)
        {
            return s;
        }

        for (int i = 1; i < cards.Count - 1; i++)
        {
            s += ", " + CardToString(cards[i]);
        }

        s += " and " + CardToString(cards[cards.Count - 1]);

        return s;
    }

    public void ClearLocal()
    {
        // Global history is kept; only local and log history are dropped.
        localChat.Clear();
        logChat.Clear();
    }

    public void SelectChat(ChatEventType chatType)
    {
        selectedChat = chatType;
        // Only GLOBAL and LOCAL swap actualChat; any other type, such as LOG, changes selectedChat
        // but leaves the shown list as it was.
        switch (chatType)
        {
            case ChatEventType.GLOBAL:
                actualChat = globalChat;
                break;
            case ChatEventType.LOCAL:
                actualChat = localChat;
                break;
        }
    }

    public void SetChatPanelContoller(ChatPanelController chatPanelController) => this.chatPanelController = chatPanelController;
    public void SetLogPanelContoller(LogPanelController logPanelController) => this.logPanelController = logPanelController;

    public void SendText(string text) => clientController.Send(Type.CHAT_EVENT, selectedChat, new ChatEvent { message = text });

    public static ChatController GetChatController() => chatController;
}
