/*
 * Runs the in-game screen of a networked card game: it lays out one player table for the local
 * player and one for each opponent, turns server game events into table, card, timer and text
 * changes, and turns mouse clicks into selection messages for the server. Start registers the
 * scene as the event listener, and OnGameReceive then parses each incoming packet by its leading
 * event byte. The first FULL_GAME_EVENT builds the tables, and later full events refill them.
 * PLAYER_TIMER messages set the phase and the GameSelectingType mode, which Update reads to decide
 * what a click sends. Card moves, life changes and deaths carry sync ids that must arrive in
 * sequence, and a gap triggers a resync request.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game.Event;
using SymeRix.Event.Game;
using SymeRix.Event.Game.Select;
using Discord;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LiteNetLib;

/// <summary>
/// Start registers this component with the client controller, so the network callbacks further down
/// arrive here.
/// </summary>
public class GameScene : MonoBehaviour, IGameEventListener
{

    public GameObject playerTablePrefab;
    public TextMeshProUGUI timerText;
    public TextMeshProUGUI infoText;
    public TextMeshProUGUI miniInfoText;

    public TextMeshProUGUI resultInfoText;
    /// <summary>
    /// Measured in alpha units per second. At 128 the notification holds full opacity for about 2
    /// seconds and then fades out over about 2 more, because PushNotification starts the alpha at
    /// 511.
    /// </summary>
    public float resulInfoTextFadeOutSpeed;

    public RectTransform mainCanvasRect;
    public RectTransform chatRect;
    public RectTransform logRect;
    public RectTransform mainInfoRect;



    public GameObject centerPanel;
    public CardHolder selectListcardHolder;
    /// <summary>
    /// True while the card list from CARD_LIST_SELECT replaces the center panel. OnPlayerTimer
    /// closes the list on any timer type other than ACTION_EVENT.
    /// </summary>
    bool selectListActive = false;

    public GameObject characterSelectText;
    public TMP_Text roleText;

    public CharacterHolder characterHolder;

    public Card dropCard;
    public Card baseCard;
    public Card blackCard;

    public GameObject skipCancelButtonGameObject;
    public Text skipCancelButton;

    public GameObject leaveButtonGameObject;

    public GameObject playAgainButtonGameObject;

    /// <summary>
    /// ownTurn colours info and timer text during the local player's turn, ownTurnPhase2 colours
    /// the info text in the action phase, and enemyTurn is used while another player acts.
    /// </summary>
    public Color ownTurn;
    public Color ownTurnPhase2;
    public Color enemyTurn;


    /// <summary>
    /// Each field holds at most one highlighted card, yellow for the card the server is asking
    /// about and red for the drop selection. SelectCard and SelectDropCard clear the old highlight
    /// before they set a new one.
    /// </summary>
    Card selectedCard;
    Card selectDropCard;

    public AudioClip roundStartSound;
    public AudioClip actionStartSound;
    public AudioClip hurtSound;
    public AudioClip deathSound;

    /// <summary>
    /// The player table under the mouse while in PLAYER or PLAYER_OWN mode, drawn with a red glow.
    /// It is cleared after the click is sent, when the mouse leaves every table, and on
    /// RESULT_INFO.
    /// </summary>
    PlayerTable selectedPlayerEvent;

    Card selectedCardZoom;
    Character selectedCharacterZoom;
    /// <summary>
    /// These flags tell which zoom copy (card or character) is showing. RefreshZoomCard uses
    /// selectCardZoom to pick which original to size and place.
    /// </summary>
    bool selectCardZoom;
    bool selectCharacterZoom;
    /// <summary>
    /// fullZoom is on while the right mouse button is held. During that time the scroll wheel
    /// changes zoomScale within 1.1 to 4.
    /// </summary>
    bool fullZoom = false;
    float zoomScale = 2.0f;

    public Color selectColor;

    public Card zoomSelectedCard;
    public Character zoomSelectedCharacter;

    /// <summary>
    /// Starts at 255, so the result text fades out once right after the scene opens. It is clamped
    /// only when written to the colour, so it can be above 255 to hold full opacity longer.
    /// </summary>
    float resultInfoTextAlpha = 255;
    Color32 resultInfoTextColor = new Color32(255, 255, 255, 255);

    ClientController clientController;
    /// <summary>
    /// The last sync id accepted. Because it starts at 0, the first synced event must carry id 1.
    /// </summary>
    int lastSyncId;
    /// <summary>
    /// Holds -1 until the tables exist. After that it holds the index into enemyPositions, which is
    /// the player count minus 2.
    /// </summary>
    int playerCount = -1;

    /// <summary>
    /// Seconds left on the current turn. A value above 0 counts down, 0 holds the last shown
    /// number, and -1 marks an event without a time limit, which clears the timer text.
    /// </summary>
    float timer = 0;

    /// <summary>
    /// These hold the screen state seen on the previous CheckWindowSize call. At first they are 0
    /// and false, so the first check always refreshes.
    /// </summary>
    int lastHeight;
    int lastWidth;
    bool lastFullScreen;

    /// <summary>
    /// During the discard phase, needDrop is how many cards must go and needDropCount is how many
    /// are highlighted now. CARD_HIGHLIGHT compares the two to show or hide the skip button.
    /// </summary>
    int needDropCount;
    int needDrop;


    /// <summary>
    /// One layout slot for an opponent table. Refresh divides the world width by width and the
    /// height by height to size the table. positionY times width / widthScale sets the horizontal
    /// place, and positionX times a third of the height sets the vertical place.
    /// </summary>
    public struct EnemyPosition
    {
        public int positionX;
        public int positionY;
        public int width;
        public int height;
        public int widthScale;
    }

    /// <summary>
    /// Entry n holds the slots for n + 1 opponents, in the same order as playerTables. Start fills
    /// entries for 1 to 6 opponents.
    /// </summary>
    List<List<EnemyPosition>> enemyPositions;


    List<PlayerTable> playerTables = new List<PlayerTable>();

    PlayerTable ownPlayerTable;
    public PlayerTable OwnPlayerTable
    {
        get { return ownPlayerTable; }
    }

    /// <summary>
    /// The table of the player whose timer is running now, set by OnPlayerTimer. Clicks on cards
    /// and the skip button only send anything when this is the local table.
    /// </summary>
    PlayerTable selectedPlayer;

    FullGameInfo gameInfo = null;


    Physics2DRaycaster cameraPhysics2DRaycaster;
    AudioSource audioSource;

    MovingCardController movingCardController;

    DiscordManager discordManager;

    GameSelectingType gameSelectingType = GameSelectingType.NONE;
    /// <summary>
    /// Setting the mode also updates the skip/cancel button label and, for the three selection
    /// modes, the local prompt text. PHASE3, PLAYER_OWN, EVENT_CHARACTER and END match no case here
    /// and leave both texts as they were.
    /// </summary>
    GameSelectingType GameSelectingType
    {
        get { return gameSelectingType; }
        set
        {
            gameSelectingType = value;

            switch (gameSelectingType)
            {
                case GameSelectingType.NONE:
                    skipCancelButton.text = LocalizationManager.instance.GetValue("UI", "SKIP");
                    break;
                case GameSelectingType.CARD:
                    SetEmptyActionText("SELECT_CARD", ownPlayerTable);
                    skipCancelButton.text = LocalizationManager.instance.GetValue("UI", "CANCEL");
                    break;
                case GameSelectingType.OWN_CARD:
                    SetEmptyActionText("SELECT_OWN_CARD", ownPlayerTable);
                    skipCancelButton.text = LocalizationManager.instance.GetValue("UI", "CANCEL");
                    break;
                case GameSelectingType.PLAYER:
                    SetEmptyActionText("SELECT_PLAYER", ownPlayerTable);
                    skipCancelButton.text = LocalizationManager.instance.GetValue("UI", "CANCEL");
                    break;
            }
        }
    }
    /// <summary>
    /// Builds the layout table first, because Refresh indexes it. Then it connects to the
    /// controllers, sets the presence activity and starts the window polling. Refresh runs at this
    /// point with no tables yet, so only the UI panels are sized.
    /// </summary>
    void Start()
    {
        // Each block below adds one layout list. The first holds one opponent slot and the last
        // holds six.
        enemyPositions = new List<List<EnemyPosition>>();

        List<EnemyPosition> tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 2, height = 3, widthScale = 4 });
        enemyPositions.Add(tmpPositions);

        tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 0, width = 2, height = 3, widthScale = 2 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 2, height = 3, widthScale = 2 });
        enemyPositions.Add(tmpPositions);

        tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 0, width = 3, height = 3, widthScale = 3 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 3, height = 3, widthScale = 3 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 2, width = 3, height = 3, widthScale = 3 });
        enemyPositions.Add(tmpPositions);

        tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 0, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 0, width = 2, height = 3, widthScale = 2 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 2, height = 3, widthScale = 2 });
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 3, width = 4, height = 3, widthScale = 4 });
        enemyPositions.Add(tmpPositions);

        tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 0, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 0, width = 3, height = 3, widthScale = 3 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 3, height = 3, widthScale = 3 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 2, width = 3, height = 3, widthScale = 3 });
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 3, width = 4, height = 3, widthScale = 4 });
        enemyPositions.Add(tmpPositions);

        tmpPositions = new List<EnemyPosition>();
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 0, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 0, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 1, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 2, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 2, positionY = 3, width = 4, height = 3, widthScale = 4 });
        tmpPositions.Add(new EnemyPosition { positionX = 1, positionY = 3, width = 4, height = 3, widthScale = 4 });
        enemyPositions.Add(tmpPositions);

        cameraPhysics2DRaycaster = Camera.main.GetComponent<Physics2DRaycaster>();
        audioSource = GetComponent<AudioSource>();

        movingCardController = GetComponent<MovingCardController>();
        // From this call on, the controller routes network callbacks to this scene's OnGameReceive
        // and OnLobbyReceive methods.
        clientController = ClientController.getClientController();
        clientController.SetSceneEventListener(this);


        discordManager = DiscordManager.getDiscordManager();
        Discord.Activity activity = new Discord.Activity
        {
            State = "Selecting character",
            Instance = true,
        };
        discordManager.UpdateActivity(activity);

        // Polls the window size once a second, starting after one second, instead of checking it
        // every frame.
        InvokeRepeating(nameof(CheckWindowSize), 1F, 1F);
        Refresh();

        roleText.text = LocalizationManager.instance.GetValue("GAME", "WAITING_FOR_PLAYERS");
        roleText.gameObject.SetActive(true);

        // Sends a BASE card selection to the server as soon as the scene starts, before any game
        // state has arrived.
        clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, new CardSelect { targetType = CardTarget.CardTargetType.BASE });
    }

    /// <summary>
    /// Runs every frame. In order it ticks the timer, handles scroll zoom, shows the hover zoom
    /// copy for a card or character, applies the right-button full zoom, sends a selection on
    /// left-button release, tracks the hovered player in player-selection modes and fades the
    /// result text.
    /// </summary>
    void Update()
    {
        // The display rounds to whole seconds. For example, 12.6 shows "13", and the timer stops
        // at 0 instead of going negative.
        if (timer > 0)
        {
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                timer = 0;
            }
            timerText.text = string.Format("{0:#,0}", timer);
        }
        else if (timer < 0)
        {
            timerText.text = "";
        }

        // Scrolling applies only while the right button is held. The new scale goes straight onto
        // the zoom copy, and RefreshZoomCard then places it.
        float scrollDelta = Input.GetAxis("Mouse ScrollWheel");
        if (scrollDelta != 0 && fullZoom)
        {
            zoomScale += scrollDelta;
            zoomScale = Mathf.Clamp(zoomScale, 1.1f, 4f);
            zoomSelectedCard.transform.localScale = new Vector2(zoomScale, zoomScale);
            RefreshZoomCard();
        }

        // A point raycast finds the card under the mouse. The zoom copy is rebuilt only when the
        // hovered card's data differs from what is already shown, so resting on one card does not
        // redo the work each frame.
        RaycastHit2D hit = RayCastTest(LayerMask.GetMask("Card"));
        if (hit.collider != null)
        {
            Card hitCard = hit.collider.gameObject.GetComponent<Card>();
            // The zoom copy keeps the original's glow colour if the card is selected. Otherwise it
            // glows in selectColor.
            if (hitCard.CardData != null && (!selectCardZoom || zoomSelectedCard.CardData != hitCard.CardData))
            {
                zoomSelectedCharacter.gameObject.SetActive(false);
                zoomSelectedCard.gameObject.SetActive(true);
                selectCardZoom = true;
                selectedCardZoom = hitCard;
                zoomSelectedCard.SetCard(hitCard.CardData, CardTarget.CardTargetType.BASE);

                if (hitCard.IsSelected())
                {
                    zoomSelectedCard.SelectCard(true, hitCard.GetGlowColor());
                }
                else
                {
                    zoomSelectedCard.SelectCard(true, selectColor);
                }
                RefreshZoomCard();
            }
        }
        else if (zoomSelectedCard != null)
        {
            selectCardZoom = false;
            zoomSelectedCard.gameObject.SetActive(false);
        }

        // Works the same way for characters. Showing a character copy hides the card copy, and the
        // reverse is also true, so only one zoom copy is visible at a time.
        hit = RayCastTest(LayerMask.GetMask("Character"));
        if (hit.collider != null)
        {
            Character hitCharacter = hit.collider.gameObject.GetComponent<Character>();
            if (hitCharacter.CardData != null && (!selectCharacterZoom || zoomSelectedCharacter.CardData != hitCharacter.CardData))
            {
                zoomSelectedCard.gameObject.SetActive(false);
                zoomSelectedCharacter.gameObject.SetActive(true);

                selectCharacterZoom = true;
                selectedCharacterZoom = hitCharacter;
                zoomSelectedCharacter.SetCard(hitCharacter.GetCharacter());

                if (hitCharacter.IsSelected())
                {
                    zoomSelectedCharacter.SelectCard(true, hitCharacter.GetGlowColor());
                }
                else
                {
                    zoomSelectedCharacter.SelectCard(true, selectColor);
                }
                RefreshZoomCard();
            }
        }
        else if (zoomSelectedCard != null)
        {
            selectCharacterZoom = false;
            zoomSelectedCharacter.gameObject.SetActive(false);
        }


        // Changes state only on the transition, when the button goes down or comes up, so
        // RefreshZoomCard runs once per change and not every frame.
        if (Input.GetMouseButton(1) && !fullZoom)
        {
            fullZoom = true;
            RefreshZoomCard();
        }
        else if (!Input.GetMouseButton(1) && fullZoom)
        {
            fullZoom = false;
            RefreshZoomCard();
        }

        // The click acts on the release of the left button. What it sends depends on the current
        // selecting mode.
        if (Input.GetMouseButtonUp(0))
        {
            switch (GameSelectingType)
            {
                case GameSelectingType.NONE:
                case GameSelectingType.CARD:
                case GameSelectingType.OWN_CARD:
                case GameSelectingType.PHASE3:
                    // In these modes a click does nothing unless the running timer belongs to the
                    // local player.
                    if (selectedPlayer != ownPlayerTable)
                    {
                        break;
                    }
                    hit = RayCastTest(LayerMask.GetMask("Card"));
                    if (hit.collider != null)
                    {
                        Card hitCard = hit.collider.gameObject.GetComponent<Card>();

                        if (hitCard.CardSelect != null)
                        {
                            Debug.Log($"Clicked on card {hitCard.Id}");
                            // A drop-pile card of another player is sent as a BASE selection with
                            // that player's id and order 1. Any other card sends the CardSelect it
                            // already carries.
                            if (hitCard.CardSelect.targetType == CardTarget.CardTargetType.DROP
                            && hitCard.CardSelect.playerId != ownPlayerTable.PlayerId)
                            {
                                clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, new CardSelect { targetType = CardTarget.CardTargetType.BASE, playerId = hitCard.CardSelect.playerId, order = 1, });
                            }
                            else
                            {
                                clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, hitCard.CardSelect);
                            }
                        }
                    }
                    else
                    {
                        // A click that hits no card but hits a character sends a bare CHARACTER
                        // selection.
                        hit = RayCastTest(LayerMask.GetMask("Character"));
                        if (hit.collider != null)
                        {
                            clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, new CardSelect { targetType = CardTarget.CardTargetType.CHARACTER });
                        }
                    }
                    break;
                // The click confirms the player highlighted by the hover logic below. With no
                // highlighted player, nothing is sent.
                case GameSelectingType.PLAYER:
                case GameSelectingType.PLAYER_OWN:
                    if (selectedPlayerEvent != null)
                    {
                        clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.PLAYER_SELECT, new PlayerSelect { playerId = selectedPlayerEvent.PlayerId });
                        selectedPlayerEvent = null;
                    }
                    break;
                // Sends the clicked character's id in the order field, for the character-choice
                // event.
                case GameSelectingType.EVENT_CHARACTER:
                    hit = RayCastTest(LayerMask.GetMask("Character"));
                    if (hit.collider != null)
                    {
                        Character hitCharacter = hit.collider.gameObject.GetComponent<Character>();
                        if (hitCharacter != null)
                        {
                            clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, new CardSelect { order = hitCharacter.GetCharacter().id });
                        }
                    }
                    break;
            }
        }

        // Moves the red highlight to the player table under the mouse, and drops it when the mouse
        // is over no table.
        if (GameSelectingType == GameSelectingType.PLAYER || GameSelectingType == GameSelectingType.PLAYER_OWN)
        {
            hit = RayCastTest(LayerMask.GetMask("Player"));
            if (hit.collider != null)
            {
                PlayerTable playerTable = hit.collider.gameObject.GetComponent<PlayerTable>();
                // In PLAYER_OWN mode the local table can't be highlighted. Reaching the same table
                // again does nothing.
                if ((selectedPlayerEvent == null || selectedPlayerEvent != playerTable)
                && (playerTable != ownPlayerTable || GameSelectingType != GameSelectingType.PLAYER_OWN))
                {
                    Debug.Log("Selecting player " + playerTable.character.name);
                    if (selectedPlayerEvent != null)
                    {
                        selectedPlayerEvent.GetCharacter().SelectCard(false);
                    }
                    selectedPlayerEvent = playerTable;
                    selectedPlayerEvent.GetCharacter().SelectCard(true, Color.red);
                }
            }
            else if (selectedPlayerEvent != null)
            {
                selectedPlayerEvent.GetCharacter().SelectCard(false);
                selectedPlayerEvent = null;
            }
        }

        // Alpha above 255 still writes 255, so the text stays fully visible until the value falls
        // below 255 and then fades to 0.
        if (resultInfoTextAlpha > 0)
        {
            resultInfoTextAlpha -= Time.deltaTime * resulInfoTextFadeOutSpeed;
            resultInfoTextColor.a = (byte)Mathf.Clamp(resultInfoTextAlpha, 0, 255);
            resultInfoText.color = resultInfoTextColor;
        }
    }

    /// <summary>
    /// Sizes the visible zoom copy and places it over its original, clamped so it stays inside the
    /// camera view.
    /// </summary>
    void RefreshZoomCard()
    {
        Card zoomCard;
        Card selectCard;
        if (selectCardZoom)
        {
            zoomCard = zoomSelectedCard;
            selectCard = selectedCardZoom;
        }
        else
        {
            zoomCard = zoomSelectedCharacter;
            selectCard = selectedCharacterZoom;
        }

        if (selectCard == null)
        {
            return;
        }

        // Full zoom uses zoomScale only when it is larger than the normal size. Otherwise the copy
        // is 5% larger than the original, so a card of scale 1 gets 1.05, and with full zoom at 2
        // it gets 2.
        if (fullZoom && selectCard.gameObject.transform.localScale.x * 1.05f < zoomScale)
        {
            zoomCard.transform.localScale = new Vector2(zoomScale, zoomScale);
        }
        else
        {
            zoomCard.transform.localScale = selectCard.transform.localScale * 1.05f;
        }


        // These are the half extents of the view in world units, less part of the copy's size.
        // With orthographic size 5, a 16:9 screen and scale 2, y is 3.5 and x is about 7.9, so the
        // centre is clamped to ±3.5 and ±7.9.
        float y = Camera.main.orthographicSize - 0.75f * zoomCard.transform.localScale.y;
        float x = ((float)Screen.width / Screen.height) * Camera.main.orthographicSize - 0.5f * zoomCard.transform.localScale.x;

        float newPosY = Mathf.Clamp(selectCard.transform.position.y, -y, y);
        float newPosX = Mathf.Clamp(selectCard.transform.position.x, -x, x);


        zoomCard.transform.position = new Vector2(newPosX, newPosY);
    }

    /// <summary>
    /// Disables the button before sending, so the reset request can't be sent twice from it.
    /// </summary>
    public void PlayAgain()
    {
        playAgainButtonGameObject.GetComponent<Button>().enabled = false;
        clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.RESET_GAME);
    }

    /// <summary>
    /// Sends a SKIP selection, but only while the local player's timer is running.
    /// </summary>
    public void Skip()
    {
        if (selectedPlayer == ownPlayerTable)
        {
            clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.CARD_SELECT, new CardSelect { targetType = CardTarget.CardTargetType.SKIP });
        }
    }
    /// <summary>
    /// Leaving is allowed only after the game has ended or when the local player is dead. The scene
    /// change then happens when the LEAVE_GAME lobby reply arrives.
    /// </summary>
    public void Leave()
    {
        if (gameSelectingType == GameSelectingType.END || ownPlayerTable.GetDeath())
        {
            clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.LEAVE_GAME, new GameLeave(clientController.currentGameId));
        }
    }
    /// <summary>
    /// A zero-direction ray from the mouse's world position works as a point test, returning the
    /// first collider on the given layer under the cursor.
    /// </summary>
    RaycastHit2D RayCastTest(LayerMask mask)
    {

        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        return Physics2D.Raycast(new Vector2(mousePos.x, mousePos.y), Vector2.zero, Mathf.Infinity, mask);
    }


    /// <summary>
    /// Creates the local table plus one table for each opponent, then places them all through
    /// Refresh. It is called once, with the total player count including the local player.
    /// </summary>
    void SetPlayerTables(int playerCount)
    {
        // Stores the index into enemyPositions, not the count: with 4 players there are 3 enemy
        // tables and the layout list used is enemyPositions[2]. The value stays -1 until tables
        // exist, which is what FULL_GAME_EVENT checks.
        this.playerCount = playerCount - 2;
        GameObject tableObject = Instantiate(playerTablePrefab);
        ownPlayerTable = tableObject.GetComponent<PlayerTable>();
        ownPlayerTable.HideInfo = true;
        // Opponent tables are added in the order of FullGameInfo.players, so index i of
        // playerTables matches both players[i] and layout slot i.
        for (int i = 0; i < playerCount - 1; i++)
        {
            tableObject = Instantiate(playerTablePrefab);
            PlayerTable enemyTable = tableObject.GetComponent<PlayerTable>();
            enemyTable.Swap = true;
            playerTables.Add(enemyTable);
        }
        Refresh();
    }

    /// <summary>
    /// Negative ids and the own id map to the own table; unknown ids give null, which callers other
    /// than CONNECTION_CHANGE do not check.
    /// </summary>
    public PlayerTable GetPlayerTable(long playerId)
    {
        if (ownPlayerTable == null)
        {
            return null;
        }
        if (playerId == ownPlayerTable.PlayerId || playerId < 0)
        {
            return ownPlayerTable;
        }

        foreach (PlayerTable playerTable in playerTables)
        {
            if (playerTable.PlayerId == playerId)
            {
                return playerTable;
            }
        }

        return null;

    }

    /// <summary>
    /// Called every second by InvokeRepeating. It refreshes the layout only when the width, height
    /// or fullscreen flag has changed since the last call.
    /// </summary>
    public void CheckWindowSize()
    {
        if (lastWidth != Screen.width || lastHeight != Screen.height || lastFullScreen != Screen.fullScreen)
        {
            Refresh();
        }
        lastHeight = Screen.height;
        lastWidth = Screen.width;
        lastFullScreen = Screen.fullScreen;
    }

    /// <summary>
    /// Sizes the canvas panels and then places the player tables in world units. The table part is
    /// skipped until SetPlayerTables has run.
    /// </summary>
    void Refresh()
    {
        Debug.Log($"Refreshing {Screen.width}x{Screen.height}");
        // The camera shows 2 × orthographic size world units vertically. For example, 1080 pixels
        // at size 5 gives 108 pixels per unit, so the view is 10 units high and about 17.8 wide on
        // a 1920 screen.
        float pixelScale = Screen.height / (Camera.main.orthographicSize * 2.0f);

        float width = Screen.width / pixelScale;
        float height = Screen.height / pixelScale;

        // The chat and log panels each take a quarter of the canvas width and a third of its
        // height, and the main info panel takes half the width.
        Vector2 panelSize = new Vector2(mainCanvasRect.sizeDelta.x / 4, mainCanvasRect.sizeDelta.y / 3);
        chatRect.sizeDelta = panelSize;
        logRect.sizeDelta = panelSize;

        logRect.gameObject.GetComponent<LogPanelController>().Refresh();
        chatRect.gameObject.GetComponent<ChatPanelController>().Refresh();

        mainInfoRect.sizeDelta = new Vector2(mainCanvasRect.sizeDelta.x / 2, mainInfoRect.sizeDelta.y);


        if (ownPlayerTable == null)
        {
            return;
        }
        // The local table spans half the screen width, starting a quarter in from the left edge,
        // along the bottom third.
        ownPlayerTable.transform.position = new Vector2(width / 4 - width / 2, -height / 2);
        ownPlayerTable.height = height / 3;
        ownPlayerTable.width = width / 4 * 2;
        ownPlayerTable.Refresh();

        for (int i = 0; i < playerTables.Count; i++)
        {
            // For example, with 3 opponents slot 1 has positionX 2, positionY 1 and widthScale 3.
            // That gives x = width/3 − width/2, y = 2·height/3 − height/2, and a size of a third
            // of the width by a third of the height.
            playerTables[i].transform.position = new Vector2(width / enemyPositions[playerCount][i].widthScale * enemyPositions[playerCount][i].positionY - width / 2,
            height / 3 * enemyPositions[playerCount][i].positionX - height / 2);
            playerTables[i].width = width / enemyPositions[playerCount][i].width;
            playerTables[i].height = height / enemyPositions[playerCount][i].height;
            playerTables[i].Refresh();
        }

    }

    /// <summary>
    /// Accepts only the id that directly follows the last one accepted. If the last id was 7 and 9
    /// arrives, the client asks the server for a SYNC and drops the event, leaving lastSyncId at 7.
    /// </summary>
    bool Sync(int syncId)
    {

        if (lastSyncId + 1 != syncId)
        {
            Debug.LogWarning($"Wrong ID move!! Got {syncId} but expected {lastSyncId + 1}");
            clientController.Send(GameEvent.Type.GAME_EVENT, GameEvent.GameEventType.SYNC);
            return false;
        }
        lastSyncId = syncId;
        return true;

    }

    /// <summary>
    /// Applies a full game state. It closes the character choice, fills the local and opponent
    /// tables, sets the top drop card and the current timer, and switches the presence activity to
    /// the local character.
    /// </summary>
    public void SetFullGameEvent(FullGameInfo fullGameInfo)
    {
        OnCharacterSelectList(false, null);
        ownPlayerTable.SetPlayerInfo(fullGameInfo.player);
        // Depends on players having the same count and order as playerTables, which holds while
        // each full event lists the same players as the first.
        for (int i = 0; i < fullGameInfo.players.Count; i++)
        {
            playerTables[i].SetPlayerInfo(fullGameInfo.players[i]);
        }

        dropCard.SetCard(fullGameInfo.lastDropCard);

        if (fullGameInfo.playerTimer != null)
        {
            OnPlayerTimer(fullGameInfo.playerTimer);
        }
        Discord.Activity activity = new Discord.Activity
        {
            State = "In Game",
            Instance = true,
            Assets =
                {
                    LargeImage = fullGameInfo.player.character.name.ToLower(),
                    LargeText = LocalizationManager.instance.GetValue("CARD_NAME", fullGameInfo.player.character.name).ToUpper()
                },
            Timestamps = {
                        Start = System.DateTimeOffset.Now.ToUnixTimeSeconds(),
                    },
        };
        discordManager.UpdateActivity(activity);

    }

    /// <summary>
    /// For the local player, the localized tag text is formatted with the localized source card
    /// name as {0} and the needed card name as {1}. Other players only get the PHASE_ENEMY text
    /// with their name.
    /// </summary>
    public void SetActionText(string tag, string source, string need, PlayerTable playerTable)
    {
        if (playerTable == ownPlayerTable)
        {
            infoText.text = string.Format(LocalizationManager.instance.GetValue("GAME", tag), LocalizationManager.instance.GetValue("CARD_NAME", source), LocalizationManager.instance.GetValue("CARD_NAME", need));
            infoText.color = ownTurn;
            timerText.color = ownTurn;
            return;
        }
        infoText.text = string.Format(LocalizationManager.instance.GetValue("GAME", "PHASE_ENEMY"), playerTable.PlayerName);
        infoText.color = enemyTurn;
        timerText.color = enemyTurn;
    }

    public void SetEmptyActionText(string tag, PlayerTable playerTable)
    {
        if (playerTable == ownPlayerTable)
        {
            infoText.text = LocalizationManager.instance.GetValue("GAME", tag);
            Debug.Log($"{tag} => {LocalizationManager.instance.GetValue("GAME", tag)}");
            infoText.color = ownTurn;
            timerText.color = ownTurn;
            return;
        }
        infoText.text = string.Format(LocalizationManager.instance.GetValue("GAME", "PHASE_ENEMY"), playerTable.PlayerName);
        infoText.color = enemyTurn;
        timerText.color = enemyTurn;
    }

    /// <summary>
    /// With cards to drop, the tag + "_NUMBER" text is used with &lt;COUNT&gt; replaced. For
    /// example, a count of 2 turns PHASE_3_NUMBER into its text with 2 filled in.
    /// </summary>
    public void SetPhase3Text(string tag, PlayerTable playerTable, int count)
    {
        if (playerTable == ownPlayerTable)
        {
            if (count > 0)
            {
                infoText.text = LocalizationManager.instance.GetValue("GAME", tag + "_NUMBER");
                infoText.text = infoText.text.Replace("<COUNT>", count.ToString());
            }
            else
            {
                infoText.text = LocalizationManager.instance.GetValue("GAME", tag);
            }
            infoText.color = ownTurn;
            timerText.color = ownTurn;
            return;
        }
        infoText.text = string.Format(LocalizationManager.instance.GetValue("GAME", "PHASE_ENEMY"), playerTable.PlayerName);
        infoText.color = enemyTurn;
        timerText.color = enemyTurn;
    }
    /// <summary>
    /// For the local player only the info text takes the given colour, while the timer text keeps
    /// ownTurn.
    /// </summary>
    public void SetInfoText(string tag, PlayerTable playerTable, Color color)
    {
        if (playerTable == ownPlayerTable)
        {
            infoText.text = LocalizationManager.instance.GetValue("GAME", tag);
            infoText.color = color;
            timerText.color = ownTurn;
            return;
        }
        infoText.text = string.Format(LocalizationManager.instance.GetValue("GAME", "PHASE_ENEMY"), playerTable.PlayerName);
        infoText.color = enemyTurn;
        timerText.color = enemyTurn;
    }

    public void SetInfoText(string tag, PlayerTable playerTable)
    {
        SetInfoText(tag, playerTable, ownTurn);
    }

    /// <summary>
    /// Handles a phase change. It moves the turn marker to the player named in the timer, resets
    /// the mode to NONE, sets the countdown and then applies the colours, buttons and prompts for
    /// the timer type.
    /// </summary>
    public void OnPlayerTimer(PlayerTimer playerTimer)
    {
        if (selectedPlayer != null)
        {
            selectedPlayer.setGizmosColor(Color.white);
        }
        selectedPlayer = GetPlayerTable(playerTimer.playerId);

        // Setting NONE here also relabels the skip button to SKIP before any case below chooses
        // another mode.
        GameSelectingType = GameSelectingType.NONE;
        if (ownPlayerTable != null && ownPlayerTable.PlayerId == playerTimer.playerId)
        {
            timerText.color = Color.green;
            infoText.color = Color.green;
        }
        else
        {
            timerText.color = Color.red;
            infoText.color = Color.red;
        }

        // A time of 0 or less becomes -1, which makes Update blank the timer text instead of
        // counting.
        timer = playerTimer.time > 0 ? playerTimer.time : -1;

        switch (playerTimer.timerType)
        {
            // In the inactive phase the special blue table cards glow green only on the local
            // player's turn, and they are cleared otherwise.
            case PlayerTimer.TimerType.INACTIVE:
                GameSelectingType = GameSelectingType.NONE;
                selectedPlayer.setGizmosColor(Color.black);
                SetInfoText("PHASE_0", selectedPlayer);
                SelectSpecialBlueCards(selectedPlayer == ownPlayerTable);
                skipCancelButtonGameObject.SetActive(false);
                break;
            case PlayerTimer.TimerType.ACTIVE:
                GameSelectingType = GameSelectingType.NONE;
                SetInfoText("PHASE_1", selectedPlayer);
                selectedPlayer.setGizmosColor(Color.yellow);
                if (selectedPlayer == ownPlayerTable)
                {
                    SelectSpecialBlueCards(false);
                    baseCard.SelectCard(true, Color.green);
                }
                skipCancelButtonGameObject.SetActive(false);
                break;
            // Only the local player gets the skip button in the action phase, and the base card
            // highlight from the active phase is removed.
            case PlayerTimer.TimerType.ACTION:
                SetInfoText("PHASE_2", selectedPlayer, ownTurnPhase2);
                selectedPlayer.setGizmosColor(Color.green);
                if (selectedPlayer == ownPlayerTable)
                {
                    GameSelectingType = GameSelectingType.NONE;
                    skipCancelButtonGameObject.SetActive(true);
                    baseCard.SelectCard(false);
                }
                else
                {
                    skipCancelButtonGameObject.SetActive(false);
                }
                break;
            case PlayerTimer.TimerType.PHASE3:
                // SEAN may keep 10 cards. Any other character keeps the smaller of current life
                // and character life. With life 3, character life 4 and 5 cards in hand, the limit
                // is 3 and 2 cards must go.
                int handLimit = ownPlayerTable.character.charaterName.Equals("SEAN") ? 10 : ownPlayerTable.Life > ownPlayerTable.character.characterLife ? ownPlayerTable.character.characterLife : ownPlayerTable.Life;
                int count = ownPlayerTable.handCardHolder.GetAllCards().Count - handLimit;
                SetPhase3Text("PHASE_3", selectedPlayer, count);
                if (selectedPlayer == ownPlayerTable && count > 0)
                {
                    skipCancelButtonGameObject.SetActive(false);
                    needDropCount = 0;
                    needDrop = count;
                }
                selectedPlayer.setGizmosColor(Color.blue);
                break;
            // An empty source selects the prompt without card names. The skip button shows only
            // when the event targets the local player.
            case PlayerTimer.TimerType.ACTION_EVENT:
                if (playerTimer.source.Length == 0)
                {
                    SetEmptyActionText(playerTimer.action, GetPlayerTable(playerTimer.playerId));
                }
                else
                {
                    SetActionText(playerTimer.action, playerTimer.source, playerTimer.need, GetPlayerTable(playerTimer.playerId));
                }
                selectedPlayer.setGizmosColor(Color.cyan);
                skipCancelButtonGameObject.SetActive(playerTimer.playerId == ownPlayerTable.PlayerId);

                break;

            case PlayerTimer.TimerType.ACTION_EVENT_CONFIRM:
                skipCancelButtonGameObject.SetActive(false);
                GameSelectingType = GameSelectingType.NONE;
                break;
            case PlayerTimer.TimerType.CONFIRM_INTERACTION:
                skipCancelButtonGameObject.SetActive(true);
                GameSelectingType = GameSelectingType.END;
                break;
            // Opens the character choice with the characters and role from this timer, and
            // switches clicks to sending a character id.
            case PlayerTimer.TimerType.ACTION_EVENT_CHARACTER:
                skipCancelButtonGameObject.SetActive(false);
                this.GameSelectingType = GameSelectingType.EVENT_CHARACTER;
                OnCharacterSelectList(true, playerTimer);
                break;
            case PlayerTimer.TimerType.WAIT:
                skipCancelButtonGameObject.SetActive(false);
                GameSelectingType = GameSelectingType.NONE;
                SetEmptyActionText(playerTimer.action, GetPlayerTable(playerTimer.playerId));
                break;
            default:
                GameSelectingType = GameSelectingType.NONE;
                skipCancelButtonGameObject.SetActive(false);
                break;

        }
        // Any phase change except ACTION_EVENT closes an open card list.
        if (selectListActive && playerTimer.timerType != PlayerTimer.TimerType.ACTION_EVENT)
        {
            OnSelectList(false, null);
        }
    }

    /// <summary>
    /// Swaps the center panel for the card list holder, or back. When it is enabled, cardListEvent
    /// must not be null because its cards are read.
    /// </summary>
    public void OnSelectList(bool enabled, CardListEvent cardListEvent)
    {
        if (!enabled)
        {
            selectListActive = false;
            selectListcardHolder.gameObject.SetActive(false);
            centerPanel.SetActive(true);
        }
        else
        {
            selectListActive = true;
            selectListcardHolder.gameObject.SetActive(true);
            centerPanel.SetActive(false);
            selectListcardHolder.SetCards(cardListEvent.cards);
        }
    }

    void PlaySound(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            audioSource.PlayOneShot(audioClip);
        }
    }

    /// <summary>
    /// Shows or hides the character choice. When it is enabled, playerTimer supplies the characters
    /// and the localized role shown in roleText, and the base card is hidden meanwhile.
    /// </summary>
    public void OnCharacterSelectList(bool enabled, PlayerTimer playerTimer)
    {
        if (enabled)
        {
            baseCard.gameObject.SetActive(false);
            characterHolder.SetCharacters(playerTimer.characters);
            roleText.text = string.Format(LocalizationManager.instance.GetValue("GAME", "ROLE_INFO"), LocalizationManager.instance.GetValue("GAME", playerTimer.role.ToString()));
            characterHolder.gameObject.SetActive(true);
            characterSelectText.SetActive(true);
            roleText.gameObject.SetActive(true);
        }
        else
        {
            characterHolder.gameObject.SetActive(false);
            characterSelectText.SetActive(false);
            roleText.gameObject.SetActive(false);
            baseCard.gameObject.SetActive(true);
        }
    }

    public void OnAnyReceive(NetPeer peer, NetPacketReader reader)
    {

    }

    /// <summary>
    /// The first byte names the event type, and each case then reads its own payload from the rest
    /// of the packet. Only card moves, life changes and deaths pass through Sync, while the other
    /// events are applied as they arrive.
    /// </summary>
    public void OnGameReceive(NetPeer peer, NetPacketReader reader)
    {
        GameEvent.GameEventType gameEventType = (GameEvent.GameEventType)reader.GetByte();

        switch (gameEventType)
        {
            // A card move out of sequence is dropped, because Sync has already asked the server
            // for a resync.
            case GameEvent.GameEventType.CARD_MOVE:
                CardMove cardMove = new CardMove();
                cardMove.Deserialize(reader);
                if (!Sync(cardMove.syncId))
                {
                    break;
                }
                Debug.Log($"Moving {cardMove.cardCount} cards from {cardMove.cardSource.targetType} to {cardMove.cardTarget.targetType}");

                movingCardController.MoveCard(cardMove);
                break;


            case GameEvent.GameEventType.PLAYER_TIMER:
                PlayerTimer playerTimer = new PlayerTimer();
                playerTimer.Deserialize(reader);

                Debug.Log($"Phase changed to {playerTimer.timerType} with time {playerTimer.time}s and player is {playerTimer.playerId}");

                OnPlayerTimer(playerTimer);
                break;

            // The value is a change added to the current life, not a new total.
            case GameEvent.GameEventType.LIFE_CHANGE:
                Debug.Log("Life change");
                LifeChange lifeChange = new LifeChange();
                lifeChange.Deserialize(reader);
                if (!Sync(lifeChange.syncId))
                {
                    break;
                }
                PlayerTable playertable = GetPlayerTable(lifeChange.playerId);
                playertable.Life += lifeChange.lifeChange;
                break;

            // Ends the current selection. It shows the result as a fading notification and clears
            // the card, drop and player highlights.
            case GameEvent.GameEventType.RESULT_INFO:
                GameSelectingType = GameSelectingType.NONE;
                ResultInfo resultInfo = new ResultInfo("");
                resultInfo.Deserialize(reader);
                Debug.Log($"Result info: {resultInfo.resultTag}");
                PushNotification(resultInfo.resultTag);
                SelectCard(null);
                SelectDropCard(null);
                if (selectedPlayerEvent != null)
                {
                    selectedPlayerEvent.GetCharacter().SelectCard(false);
                    selectedPlayerEvent = null;
                }

                break;

            // These four events differ only in the mode they set. Each one highlights in yellow
            // the local card whose id the server sent.
            case GameEvent.GameEventType.CARD_SELECT:
                Debug.Log("Card select event");
                GameSelectingType = GameSelectingType.CARD;
                CardSelect cardSelect = new CardSelect();
                cardSelect.Deserialize(reader);
                SelectCard(ownPlayerTable.GetCardById(cardSelect.cardId));
                break;
            case GameEvent.GameEventType.OWN_CARD_SELECT:
                Debug.Log("Own card select event");
                GameSelectingType = GameSelectingType.OWN_CARD;
                cardSelect = new CardSelect();
                cardSelect.Deserialize(reader);
                SelectCard(ownPlayerTable.GetCardById(cardSelect.cardId));
                break;
            case GameEvent.GameEventType.PLAYER_SELECT_OWN:
                Debug.Log("Player select event");
                GameSelectingType = GameSelectingType.PLAYER_OWN;
                cardSelect = new CardSelect();
                cardSelect.Deserialize(reader);
                SelectCard(ownPlayerTable.GetCardById(cardSelect.cardId));
                break;
            case GameEvent.GameEventType.PLAYER_SELECT:
                Debug.Log("Player select event");
                GameSelectingType = GameSelectingType.PLAYER;
                cardSelect = new CardSelect();
                cardSelect.Deserialize(reader);
                SelectCard(ownPlayerTable.GetCardById(cardSelect.cardId));
                break;

            // The tables are built on the first full event only, from the opponent count plus the
            // local player. Later full events reuse them.
            case GameEvent.GameEventType.FULL_GAME_EVENT:
                Debug.Log("Got full game info");
                FullGameInfo fullGameInfo = new FullGameInfo();
                fullGameInfo.Deserialize(reader);
                if (playerCount < 0)
                {
                    SetPlayerTables(fullGameInfo.players.Count + 1);
                }
                SetFullGameEvent(fullGameInfo);
                break;

            case GameEvent.GameEventType.CARD_LIST_SELECT:
                CardListEvent cardListEvent = new CardListEvent();
                cardListEvent.Deserialize(reader);
                OnSelectList(true, cardListEvent);
                break;
            // A death whose role is NONE still moves the player's table and hand cards, but it
            // does not mark the table dead.
            case GameEvent.GameEventType.PLAYER_DEATH:
                Debug.Log("Got player death");
                PlayerDeath playerDeath = new PlayerDeath();
                playerDeath.Deserialize(reader);
                if (!Sync(playerDeath.syncId))
                {
                    break;
                }
                PlayerTable playerTabledeath = GetPlayerTable(playerDeath.targedId);
                // The revealed role is shown on the table and the death sound plays.
                if (playerDeath.gameRole != PlayerInfo.GameRoles.NONE)
                {
                    playerTabledeath.SetDeath(true);
                    playerTabledeath.SetRole(playerDeath.gameRole);
                    PlaySound(deathSound);
                }
                movingCardController.MoveCard(playerDeath.tableCards);
                movingCardController.MoveCard(playerDeath.handCards);
                if (playerTabledeath == ownPlayerTable)
                {
                    skipCancelButtonGameObject.SetActive(false);
                }
                break;
            // This is the one lookup here that checks for null, so a connection change for an
            // unknown id is ignored.
            case GameEvent.GameEventType.CONNECTION_CHANGE:
                Debug.Log("Got player connection");
                ConnectionChange connectionChange = new ConnectionChange();
                connectionChange.Deserialize(reader);
                PlayerTable playerTableConnection = GetPlayerTable(connectionChange.id);

                if (playerTableConnection != null)
                {
                    playerTableConnection.SetConnection(connectionChange.connection);
                }
                break;

            // Highlights a card, character or drop pile chosen on the server. During character
            // choice, the card id is taken as a character id in the choice holder.
            case GameEvent.GameEventType.CARD_HIGHLIGHT:
                CardHighlight cardHighlight = new CardHighlight();
                cardHighlight.Deserialize(reader);
                Debug.Log($"Got card highlight for player {cardHighlight.playerId} and card {cardHighlight.cardId} higlighting={cardHighlight.highlight}");
                PlayerTable playerTableHighlight = GetPlayerTable(cardHighlight.playerId);
                if (gameSelectingType == GameSelectingType.EVENT_CHARACTER)
                {
                    characterHolder.SelectCard(cardHighlight.cardId, Color.green);
                    break;
                }
                // A negative card id means no single card. A negative player id then means the
                // drop pile, the local id means the local character, and any other player means
                // their first hand card, so that hand must not be empty.
                if (cardHighlight.cardId < 0)
                {
                    if (cardHighlight.playerId < 0)
                    {
                        dropCard.SelectCard(cardHighlight.highlight, Color.green);
                    }
                    else if (playerTableHighlight == ownPlayerTable)
                    {
                        ownPlayerTable.character.SelectCard(cardHighlight.highlight, Color.green);
                    }
                    else
                    {
                        playerTableHighlight.handCardHolder.GetAllCards()[0].SelectCard(cardHighlight.highlight, Color.red);
                    }
                    break;
                }
                // For each highlighted card found, the drop counter goes up by one, and for each
                // cleared card it goes down by one. With needDrop 2, the second highlight shows
                // the skip button and clearing one hides it again.
                Card cardHighlightCard = playerTableHighlight.GetCardById(cardHighlight.cardId);
                if (cardHighlightCard != null)
                {
                    needDropCount += cardHighlight.highlight ? 1 : -1;
                    if (needDropCount >= needDrop)
                    {
                        skipCancelButtonGameObject.SetActive(true);
                    }
                    else
                    {
                        skipCancelButtonGameObject.SetActive(false);
                    }
                    cardHighlightCard.SelectCard(cardHighlight.highlight, Color.red);
                    if (zoomSelectedCard.CardData == cardHighlightCard.CardData)
                    {
                        if (cardHighlight.highlight)
                        {
                            zoomSelectedCard.SelectCard(true, Color.red);
                        }
                        else
                        {
                            zoomSelectedCard.SelectCard(true, selectColor);
                        }
                    }
                }
                break;

            case GameEvent.GameEventType.DROP_CARD_CHANGE:
                DropCardChange dropCardChange = new DropCardChange();
                dropCardChange.Deserialize(reader);
                dropCard.SetCard(dropCardChange.card);
                break;

            case GameEvent.GameEventType.BLACK_CARD_CHANGE:
                BlackCardChange blackCardChange = new BlackCardChange();
                blackCardChange.Deserialize(reader);
                blackCard.SetCard(blackCardChange.card);
                break;

            // Ends the game. It writes the mode field directly, so the skip button label is not
            // changed, and it enables the leave button, which Leave accepts only in END mode.
            case GameEvent.GameEventType.END_GAME:
                EndGame endGame = new EndGame();
                endGame.Deserialize(reader);
                skipCancelButtonGameObject.SetActive(false);
                leaveButtonGameObject.SetActive(true);
                gameSelectingType = GameSelectingType.END;
                timerText.color = infoText.color = Color.yellow;

                // Role NONE means the game failed. The message goes in roleText if the character
                // choice is still showing, or in infoText otherwise.
                if (endGame.role == PlayerInfo.GameRoles.NONE)
                {
                    if (roleText.gameObject.activeSelf)
                    {
                        roleText.text = LocalizationManager.instance.GetValue("GAME", "GAME_FAILED");
                    }
                    else
                    {
                        infoText.text = LocalizationManager.instance.GetValue("GAME", "GAME_FAILED");
                    }
                }
                else
                {
                    infoText.text = LocalizationManager.instance.GetValue("GAME", endGame.role.ToString() + "_WON");
                    foreach (EndGamePlayerInfo endGamePlayerInfo in endGame.players)
                    {
                        GetPlayerTable(endGamePlayerInfo.playerId).SetRole(endGamePlayerInfo.role);
                    }
                    PlaySound(deathSound);
                }

                // Only the game owner gets the play-again button.
                if (clientController.currentGameOwner)
                {
                    playAgainButtonGameObject.SetActive(true);
                }
                break;
        }
    }


    /// <summary>
    /// Keeps at most one card highlighted in yellow. Passing null only clears it, and the zoom copy
    /// is recoloured when it shows the same card.
    /// </summary>
    void SelectCard(Card card)
    {
        if (selectedCard != null)
        {
            selectedCard.SelectCard(false);
        }
        selectedCard = card;
        if (selectedCard != null)
        {
            selectedCard.SelectCard(true, Color.yellow);
            if (zoomSelectedCard.CardData == selectedCard.CardData)
            {
                zoomSelectedCard.SelectCard(true, Color.yellow);
            }
        }
    }

    /// <summary>
    /// Works like SelectCard but in red, and it tracks a separate field, so one card can be
    /// selected in each colour at the same time.
    /// </summary>
    void SelectDropCard(Card card)
    {
        if (selectDropCard != null)
        {
            selectDropCard.SelectCard(false);
        }
        selectDropCard = card;
        if (selectDropCard != null)
        {
            selectDropCard.SelectCard(true, Color.red);
            if (zoomSelectedCard.CardData == selectDropCard.CardData)
            {
                zoomSelectedCard.SelectCard(true, Color.red);
            }
        }
    }

    /// <summary>
    /// Sets or clears the green glow on every SpecialBlue card on the local table, leaving other
    /// cards unchanged.
    /// </summary>
    void SelectSpecialBlueCards(bool select)
    {
        foreach (Card card in ownPlayerTable.tableCardHolder.GetAllCards())
        {
            if (card.SpecialBlue)
            {
                card.SelectCard(select, Color.green);
            }
        }
    }

    /// <summary>
    /// Shows a localized notification at full opacity and restarts the fade that Update runs.
    /// </summary>
    void PushNotification(string notification)
    {
        resultInfoText.SetText(LocalizationManager.instance.GetValue("GAME", notification));
        // 511 keeps the text solid while the first 256 units count down, then fades it over the
        // last 255 units.
        resultInfoTextAlpha = 255 + 256;
        resultInfoTextColor.a = 255;
        resultInfoText.color = resultInfoTextColor;
    }

    public void OnConnect(NetPeer peer)
    {
    }

    public void OnDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
    {

    }

    /// <summary>
    /// Reads the lobby event byte, then either stores the joined game's id and owner flag and opens
    /// the lobby scene, or returns to the menu scene after leaving.
    /// </summary>
    public void OnLobbyReceive(NetPeer peer, NetPacketReader reader)
    {

        GameEvent.LobbyEventType type = (GameEvent.LobbyEventType)reader.GetByte();

        switch (type)
        {
            case GameEvent.LobbyEventType.JOIN_GAME:
                GameJoin gameJoin = new GameJoin();
                gameJoin.Deserialize(reader);
                System.Console.WriteLine(gameJoin.gameId);
                clientController.currentGameId = gameJoin.gameId;
                clientController.currentGameOwner = gameJoin.owner;
                // Loading a new scene unloads this one, so the stored game id and owner flag must
                // be set on the controller before this call.
                SceneManager.LoadScene("LobbyScene");
                break;

            case GameEvent.LobbyEventType.LEAVE_GAME:
                SceneManager.LoadScene("MenuScene");
                break;
        }
    }
}
