/*
 * Runs the lobby screen while players wait for a game to start. Start registers the scene as the
 * ClientController's event listener, asks for LOBBY_INFO and sets the Discord activity.
 * OnLobbyReceive then reads a lobby event type byte and, depending on it, updates the player list,
 * the setting panels or the owner-only controls, or changes scene. The owner's buttons change
 * numberPanelControllers locally and send the matching lobby event to the server.
 */
using System.Collections.Generic;
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using Discord;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LobbyScene : MonoBehaviour, IGameEventListener
{
    public PlayerListPanelController playerListPanelController;
    private ClientController clientController;
    private DiscordManager discordManager;
    public GameObject startGameButton;
    public List<NumberPanelController> numberPanelControllers;
    public List<NumberPanelController> numberPanelControllersTimers;
    public GameObject resetButton;
    public GameObject removeTimerButton;
    public GameObject saveButton;
    public GameObject loadButton;
    private int playerCount;

    private void Start()
    {
        clientController = ClientController.getClientController();
        // Registers this scene as the event listener before requesting info, so the LOBBY_INFO reply
        // is delivered here.
        clientController.SetSceneEventListener(this);
        discordManager = DiscordManager.getDiscordManager();
        // Asks for the full lobby state; the reply arrives as a LOBBY_INFO event in OnLobbyReceive.
        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.LOBBY_INFO);
        // The first activity has no party size; the size is filled in once LOBBY_INFO arrives.
        var activity = new Activity
        {
            State = "In Lobby",
            Instance = true
        };
        discordManager.UpdateActivity(activity);
    }

    public void StartGame()
    {
        // Sends START_GAME with no payload. The scene switches only when a GAME_STATE_CHANGE to
        // GAME is received.
        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.START_GAME);
    }

    public void LeaveGame()
    {
        // MenuScene is loaded right after sending, without waiting for any reply.
        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.LEAVE_GAME,
            new GameLeave(clientController.currentGameId));

        SceneManager.LoadScene("MenuScene");
    }

    /// <summary>
    /// Empty: the lobby takes no action on connect or disconnect.
    /// </summary>
    public void OnConnect(NetPeer peer)
    {
    }

    public void OnDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
    {
    }

    public void OnLobbyReceive(NetPeer peer, NetPacketReader reader)
    {
        // The first byte of every lobby packet is the event type. Each case then reads its own
        // payload from the same reader, so the read order must match the order the sender wrote.
        var lobbyEventType = (GameEvent.LobbyEventType) reader.GetByte();
        Debug.Log(lobbyEventType);
        switch (lobbyEventType)
        {
            // PLAYER_LIST only refreshes the list and whether the start button can be clicked. It
            // never makes the button visible; only the owner branch of LOBBY_INFO does that.
            case GameEvent.LobbyEventType.PLAYER_LIST:
                var playerList = new PlayerList();
                playerList.Deserialize(reader);

                playerCount = playerList.userInfos.Count;
                // Starting needs at least two players: with one player the button stays disabled,
                // except in the Unity editor, where a single player can start.
                startGameButton.GetComponent<Button>().interactable = playerList.userInfos.Count > 1 || Application.isEditor;

                playerListPanelController.SetUserInfo(playerList.userInfos);
                break;
            case GameEvent.LobbyEventType.GAME_STATE_CHANGE:
                var gameState = (GameInfo.GameState) reader.GetByte();
                // Only GAME switches to the game scene; other states are ignored.
                if (gameState == GameInfo.GameState.GAME) SceneManager.LoadScene("GameScene");
                break;
            // A LEAVE_GAME from the server returns to the menu in the same way LeaveGame does, but
            // sends nothing back.
            case GameEvent.LobbyEventType.LEAVE_GAME:
                SceneManager.LoadScene("MenuScene");
                break;
            case GameEvent.LobbyEventType.GAME_SETTING_RESET:
                // Only the local panels are reset here; nothing is sent back.
                foreach (var numberPanelController in numberPanelControllers)
                    numberPanelController.ResetValue();
                break;
            case GameEvent.LobbyEventType.GAME_SETTING:
                var allChange = new GameSetting();
                allChange.Deserialize(reader);
                // Each entry is applied as an absolute SET, whatever option the sender used.
                foreach (var oneGameSettingSet in allChange.settings)
                    SetGameSetting(FindNumberPanelController(oneGameSettingSet.settings), SettingsOption.SET,
                        oneGameSettingSet.value);
                break;

            // A single change may be relative (ADD, SUB, RESET) or absolute (SET), unlike the
            // batch above.
            case GameEvent.LobbyEventType.GAME_SETTING_ONE:
                var settingChange = new OneGameSetting();
                settingChange.Deserialize(reader);
                // FindNumberPanelController returns null for a setting with no panel, which
                // SetGameSetting skips.
                SetGameSetting(FindNumberPanelController(settingChange.settings), settingChange.settingsOption,
                    settingChange.value);
                break;
            case GameEvent.LobbyEventType.LOBBY_INFO:
                var gameInfo = new GameInfo();
                gameInfo.Deserialize(reader);
                // LOBBY_INFO overwrites every setting with absolute values;
                // SetPanelControllerValue skips any setting that has no panel.
                SetPanelControllerValue(FindNumberPanelController(Settings.SelectCharacter),
                    gameInfo.gameSettings.selectingCharacters);
                SetPanelControllerValue(FindNumberPanelController(Settings.Calm),
                    gameInfo.gameSettings.calmRounds);
                SetPanelControllerValue(FindNumberPanelController(Settings.SelfHarm),
                    gameInfo.gameSettings.selfHarm);
                SetPanelControllerValue(FindNumberPanelController(Settings.CharTimer),
                    gameInfo.gameSettings.characterTimer);
                SetPanelControllerValue(FindNumberPanelController(Settings.P0Timer),
                    gameInfo.gameSettings.phase0Timer);
                SetPanelControllerValue(FindNumberPanelController(Settings.P1Timer),
                    gameInfo.gameSettings.phase1Timer);
                SetPanelControllerValue(FindNumberPanelController(Settings.P2Timer),
                    gameInfo.gameSettings.phase2Timer);
                SetPanelControllerValue(FindNumberPanelController(Settings.P3Timer),
                    gameInfo.gameSettings.phase3Timer);
                SetPanelControllerValue(FindNumberPanelController(Settings.ActionTimer),
                    gameInfo.gameSettings.actionTimer);

                playerListPanelController.SetUserInfo(gameInfo.players);
                // This branch only turns the owner controls on, so a non-owner keeps whatever
                // visibility the scene starts with.
                if (clientController.currentGameOwner)
                {
                    startGameButton.SetActive(true);
                    startGameButton.GetComponent<Button>().interactable = gameInfo.players.Count > 1 ||
                                                                          Application.isEditor;
                    foreach (var numberPanelController in numberPanelControllers)
                        numberPanelController.Enable(true);

                    resetButton.SetActive(true);
                    removeTimerButton.SetActive(true);
                    saveButton.SetActive(true);
                    loadButton.SetActive(true);
                }

                // Party size is reported against a fixed maximum of seven, so three players show
                // as 3 of 7.
                var activity = new Activity
                {
                    State = "In Lobby",
                    Instance = true,
                    Party =
                    {
                        Size =
                        {
                            CurrentSize = gameInfo.players.Count,
                            MaxSize = 7
                        }
                    }
                };
                discordManager.UpdateActivity(activity);
                break;
        }
    }

    /// <summary>
    /// Null-tolerant setter used by LOBBY_INFO, so a setting with no matching panel is skipped.
    /// </summary>
    private void SetPanelControllerValue(NumberPanelController numberPanelController, int value)
    {
        if (numberPanelController != null)
            numberPanelController.SetValue(value);
    }

    /// <summary>
    /// A linear search that returns the first panel with the given setting type, or null when none
    /// matches.
    /// </summary>
    private NumberPanelController FindNumberPanelController(Settings settings)
    {
        foreach (var numberPanelController in numberPanelControllers)
            if (numberPanelController.settingType == settings)
                return numberPanelController;
        return null;
    }

    /// <summary>
    /// ADD, SUB and RESET ignore value; only SET applies it. A null panel turns the whole call into
    /// a no-op.
    /// </summary>
    private void SetGameSetting(NumberPanelController numberPanelController, SettingsOption settingsOption, int value)
    {
        if (numberPanelController == null)
            return;
        switch (settingsOption)
        {
            case SettingsOption.ADD:
                numberPanelController.AddNumber();
                break;
            case SettingsOption.SUB:
                numberPanelController.SubNumber();
                break;
            case SettingsOption.RESET:
                numberPanelController.ResetValue();
                break;
            case SettingsOption.SET:
                numberPanelController.SetValue(value);
                break;
        }
    }

    /// <summary>
    /// Resets the panels locally first, then tells the server with GAME_SETTING_RESET, which
    /// carries no values.
    /// </summary>
    public void ResetValues()
    {
        foreach (var numberPanelController in numberPanelControllers) numberPanelController.ResetValue();

        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.GAME_SETTING_RESET);
    }

    /// <summary>
    /// Zeroes only the timer panels and sends them as one GAME_SETTING so the server gets a
    /// single update.
    /// </summary>
    public void RemoveTimerValues()
    {
        var allChange = new GameSetting();
        allChange.settings = new List<GameSetting.OneGameSettingSet>();
        foreach (var numberPanelController in numberPanelControllersTimers)
        {
            numberPanelController.SetValue(0);
            allChange.settings.Add(new GameSetting.OneGameSettingSet
            {
                settings = numberPanelController.settingType,
                value = 0
            });
        }

        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.GAME_SETTING, allChange);
    }

    public void SaveValues()
    {
        // Calls Save on each panel; nothing is sent to the server.
        foreach (var numberPanelController in numberPanelControllers) numberPanelController.Save();
    }

    public void LoadValues()
    {
        // Values are loaded into every panel first. Then all of them, timers included, are sent as
        // one GAME_SETTING of absolute values, which a receiving LobbyScene applies as SET.
        foreach (var numberPanelController in numberPanelControllers) numberPanelController.Load();

        var allChange = new GameSetting();
        allChange.settings = new List<GameSetting.OneGameSettingSet>();
        foreach (var numberPanelController in numberPanelControllers)
            allChange.settings.Add(new GameSetting.OneGameSettingSet
            {
                settings = numberPanelController.settingType,
                value = numberPanelController.value
            });

        clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.GAME_SETTING, allChange);
    }

    /// <summary>
    /// Game and generic packets are ignored while in the lobby.
    /// </summary>
    public void OnGameReceive(NetPeer peer, NetPacketReader reader)
    {
    }

    public void OnAnyReceive(NetPeer peer, NetPacketReader reader)
    {
    }
}
