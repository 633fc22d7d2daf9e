/*
 * Builds a lobby CREATE_GAME request from the form and sends it through the shared
 * ClientController. A private game must have a password of at least four characters. Once that
 * check passes, both buttons are disabled and the request carries the panel's player count, the
 * title and, for private games only, the password.
 */
using SymeRix.Event;
using SymeRix.Event.Game;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.UI;

public class CreateGameController : MonoBehaviour
{
    public InfoTextPanel infoTextPanel;
    public Button createGameButton;
    public Button cancelCreateGameButton;
    public Toggle togglePrivate;
    public TMPro.TMP_InputField gameName;
    public TMPro.TMP_InputField gamePass;
    public NumberPanelController numberPanel;

    private ClientController clientController;

    private void Start()
    {
        clientController = ClientController.getClientController();
    }

    public void CreateGame()
    {
        // A public game skips the length check: with the toggle off, even a three-character
        // password passes, and pass is sent as null.
        if (togglePrivate.isOn && gamePass.text.Length < 4)
        {
            infoTextPanel.ShowInfo("SHORT_PASSWORD");
            return;
        }

        createGameButton.interactable = false;
        cancelCreateGameButton.interactable = false;
        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.CREATE_GAME, new GameCreate
        {
            maxPlayers = numberPanel.value,
            title = gameName.text,
            pass = togglePrivate.isOn ? gamePass.text : null
        });
    }
}
