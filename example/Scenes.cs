using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using SymeRix.Event.Game;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Target = SymeRix.Event.Game.CardTarget.CardTargetType;

/// <summary>
/// What each scene and prefab holds, with the inspector values its scripts need and each control
/// wired to the method the scene's inspector would name.
/// </summary>
public static class Scenes
{
    public static int port;
    public static string statsUrl;
    public static string cardDataFile;
    static GameObject cardPrefab, characterPrefab, playerTablePrefab, gameRowPrefab, userRowPrefab, cardButtonPrefab;

    public static void Register()
    {
        Engine.Build(MakePrefabs);
        Engine.RegisterScene("ConnectScene", ConnectScene);
        Engine.RegisterScene("MenuScene", MenuScene);
        Engine.RegisterScene("LobbyScene", LobbyScene);
        Engine.RegisterScene("GameScene", GameScene);
    }

    // ---------------- helpers ----------------

    static GameObject Obj(string name, Transform parent = null, bool active = true, bool ui = true)
    {
        var go = new GameObject(name, ui);
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    /// <summary>Fills a component's unset object fields with children named after the fields.</summary>
    static T Fill<T>(T c) where T : Component
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var type = f.FieldType;
            if (f.GetValue(c) != null || !typeof(UnityEngine.Object).IsAssignableFrom(type) || f.DeclaringType.Assembly == typeof(GameObject).Assembly) continue;
            var child = c.transform.Find(f.Name)?.gameObject ?? Obj(f.Name, c.transform);
            if (type == typeof(GameObject)) f.SetValue(c, child);
            else if (typeof(Transform).IsAssignableFrom(type)) f.SetValue(c, child.transform);
            else if (typeof(Component).IsAssignableFrom(type)) f.SetValue(c, Fill(child.AddComponent(type)));
        }
        return c;
    }

    static void On(Button button, object target, string method) =>
        button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, method));

    static Button Button(string name, Transform parent, object target, string method, bool active = true)
    {
        var b = Add<Button>(name, parent, active);
        On(b, target, method);
        return b;
    }

    static TMP_Text Label(string name, Transform parent, string category, string key)
    {
        var text = Add<TextMeshProUGUI>(name, parent);
        text.text = key;
        text.gameObject.AddComponent<LocalizedText>().category = category;
        return text;
    }

    static Sprite Blank(string name) => Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 1);

    static Card MakeCard(string name, Transform parent, System.Type type, string layer, bool active = true)
    {
        var go = Obj(name, parent, active, false);
        var card = (Card)go.AddComponent(type);
        if (layer != null)
        {
            go.layer = LayerMask.NameToLayer(layer);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1.5f);
        }
        if (card is Character character)
            character.lifes = Enumerable.Range(0, 5).Select(i => Add<SpriteRenderer>("life" + i, go.transform)).ToArray();
        Fill(card).glowSpriteRenderer.gameObject.SetActive(false);
        return card;
    }

    static T Holder<T>(string name, Transform parent, GameObject cardObject, Target target, bool active = true) where T : CardHolder
    {
        var holder = Obj(name, parent, active, false).AddComponent<T>();
        holder.cardObject = cardObject;
        holder.cardTargetType = target;
        holder.gap = 0.1f;
        return Fill(holder);
    }

    static void MakePrefabs()
    {
        cardPrefab = Engine.Prefab(MakeCard("Card", null, typeof(Card), "Card").gameObject);
        characterPrefab = Engine.Prefab(MakeCard("Character", null, typeof(Character), "Character").gameObject);

        var table = Obj("PlayerTable", null, true, false).AddComponent<PlayerTable>();
        table.gameObject.layer = LayerMask.NameToLayer("Player");
        table.boxCollider2D = table.gameObject.AddComponent<BoxCollider2D>();
        table.lifeOffset = Enumerable.Range(0, 12).Select(i => i * 0.05f).ToList();
        table.gap = 0.1f;
        table.character = (Character)MakeCard("character", table.transform, typeof(Character), "Character");
        table.handCardHolder = Holder<CardHolder>("handCardHolder", table.transform, cardPrefab, Target.HAND);
        table.tableCardHolder = Holder<CardHolder>("tableCardHolder", table.transform, cardPrefab, Target.TABLE);
        table.nicknameCanvasTransform = (RectTransform)Obj("nicknameCanvas", table.transform).transform;
        table.nicknameText = Add<TextMeshProUGUI>("nicknameText", table.nicknameCanvasTransform);
        playerTablePrefab = Engine.Prefab(Fill(table).gameObject);

        var row = Fill(Add<GameInfoPanel>("GameRow"));
        row.lockGameObject.AddComponent<TextMeshProUGUI>().text = "locked";
        gameRowPrefab = Engine.Prefab(row.gameObject);
        userRowPrefab = Engine.Prefab(Fill(Add<UserInfoPanelController>("UserRow")).gameObject);
        var cardButton = Add<CardButton>("CardButton");
        On(cardButton.gameObject.AddComponent<Button>(), cardButton, "Clicked");
        Add<Text>("label", cardButton.transform);
        cardButtonPrefab = Engine.Prefab(cardButton.gameObject);
    }

    static ChatPanelController ChatPanel(Transform parent, bool disableLocal)
    {
        var chat = Add<ChatPanelController>("chatPanel", parent);
        chat.disableLocal = disableLocal;
        chat.chatText = Add<TextMeshProUGUI>("chatText", chat.transform);
        chat.chatText.gameObject.AddComponent<ContentSizeFitter>();
        chat.chatInputText = Add<TMP_InputField>("chatInput", chat.transform);
        Fill(chat);
        chat.globalToggle.isOn = true;
        chat.globalToggle.onValueChanged.AddListener(on => { if (on) { chat.localToggle.isOn = false; chat.SelectGlobalChat(); } });
        chat.localToggle.onValueChanged.AddListener(on => { if (on) { chat.globalToggle.isOn = false; chat.SelectLocalChat(); } });
        chat.localToggle.gameObject.SetActive(!disableLocal);
        Button("sendButton", chat.transform, chat, "SendText");
        return chat;
    }

    static NumberPanelController NumberPanel(string name, Transform parent, Settings setting, int value, int min, int max, int step, bool toggleType, bool send)
    {
        var n = Add<NumberPanelController>(name, parent);
        n.settingType = setting;
        n.defaultValue = n.value = value;
        n.minimum = min;
        n.maximum = max;
        n.changeValue = step;
        n.toggleType = toggleType;
        n.sendSettings = send;
        n.inputField = Add<TMP_InputField>(name + "Value", n.transform, !toggleType);
        n.toggle = Add<Toggle>(name + "Toggle", n.transform, toggleType);
        n.toggle.isOn = value > 0;
        n.toggle.onValueChanged.AddListener(_ => n.BoolChange());
        n.addButton = Button(name + "Add", n.transform, n, "AddNumber", !toggleType).gameObject;
        n.subButtom = Button(name + "Sub", n.transform, n, "SubNumber", !toggleType).gameObject;
        return n;
    }

    // ---------------- scenes ----------------

    static void ConnectScene()
    {
        var client = Obj("Client");
        var controller = client.AddComponent<ClientController>();
        controller.ip = "localhost";
        controller.port = port;
        client.AddComponent<ChatController>();
        client.AddComponent<DiscordManager>();
        client.AddComponent<LocalizationManager>().autoLoad = true;
        var assets = client.AddComponent<StreamingAssetsManager>();
        assets.pixelsPerUnit = 100;
        assets.unitScale = 1;
        assets.cardUnitWidth = 1;
        assets.cardUnitHeight = 1.5f;
        assets.cartTypeSize = assets.lifeSize = assets.actionSize = 0.2f;
        assets.cardImageSize = 0.8f;
        assets.roleSize = 0.3f;
        assets.andSize = 0.1f;
        assets.cardImageErrorImageForSet = Blank("error");
        var images = new StreamingAssetsManager.ImageData { characterImagesRaw = new Sprite[0], cardImagesRaw = new Sprite[0], actionImagesRaw = new Sprite[0] };
        foreach (var f in typeof(StreamingAssetsManager.ImageData).GetFields().Where(f => f.FieldType == typeof(Sprite)))
            f.SetValue(images, Blank("default_" + f.Name));
        assets.defaultImageData = images;

        var scene = Fill(Add<ConnectScene>("ConnectScene"));
        On(scene.connectButton, scene, "ConnectButton");
    }

    static void MenuScene()
    {
        var canvas = Obj("Canvas").transform;
        var menu = Add<MenuScene>("MenuScene", canvas);
        var info = Fill(Add<InfoTextPanel>("infoTextPanel", canvas, false));
        info.okButton.onClick.AddListener(() => info.gameObject.SetActive(false));
        menu.infoTextPanel = info;

        var join = Add<JoinGameController>("joinGameController", canvas, false);
        join.menuScene = menu;
        join.infoTextPanel = info;
        Fill(join);
        On(join.joinGameButton, join, "Join");
        join.cancelJoinGameButton.onClick.AddListener(() => join.gameObject.SetActive(false));
        menu.joinGameController = join;

        menu.gameInfoPanel = Obj("gameInfoPanel", canvas, false);
        menu.gameName = Add<TextMeshProUGUI>("gameName", menu.gameInfoPanel.transform);
        menu.joinButton = Button("joinButton", menu.gameInfoPanel.transform, menu, "ConnectToGame");
        menu.playerListController = Add<PlayerListPanelController>("playerList", menu.gameInfoPanel.transform);
        menu.playerListController.userInfoPanelPrefab = userRowPrefab;
        menu.gamesList = Add<GamesList>("gamesList", canvas);
        menu.gamesList.gameInfoPanelPrefab = gameRowPrefab;
        Label("gamesLabel", canvas, "UI", "GAMES");
        Fill(menu);

        var create = Add<CreateGameController>("createGameController", canvas, false);
        create.infoTextPanel = info;
        create.numberPanel = NumberPanel("maxPlayers", create.transform, Settings.NONE, 7, 2, 7, 1, false, false);
        Fill(create);
        On(create.createGameButton, create, "CreateGame");
        create.cancelCreateGameButton.onClick.AddListener(() => create.gameObject.SetActive(false));
        menu.createButton.onClick.AddListener(() => create.gameObject.SetActive(true));
        Button("quitButton", canvas, menu, "QuitGame");
        ChatPanel(canvas, true);

        var cards = Add<CardListPanel>("cardsPanel", canvas, false);
        cards.cardButtonPrefab = cardButtonPrefab;
        cards.cardData = LoadCardData();
        cards.card = MakeCard("card", cards.transform, typeof(Card), null);
        Fill(cards);
        cards.expansionDropdown.onValueChanged.AddListener(cards.OnDeckDropdownChange);
        cards.cardTypeDropdown.onValueChanged.AddListener(cards.OnTypeDropdownChange);

        var stats = Add<GameStats>("statsPanel", canvas, false);
        if (statsUrl != null) stats.statsUrl = statsUrl;
        stats.invalidUserInfo = Label("invalidUserInfo", stats.transform, "UI", "INVALID_USER").gameObject;
        Fill(stats);
        stats.invalidUserInfo.SetActive(false);
        var titles = new Dictionary<DefGameStatPanel, string> { [stats.defGameStatPanelAll] = "STATS_ALL", [stats.defGameStatPanelNormal] = "STATS_NORMAL", [stats.defGameStatPanelVvv] = "STATS_VVV", [stats.defGameStatPanelDuel] = "STATS_DUEL" };
        foreach (var t in titles) t.Key.title = t.Value;

        var history = Add<GameHistory>("historyPanel", canvas, false);
        if (statsUrl != null) history.statsUrl = statsUrl;
        history.invalidUserInfo = Label("invalidUserInfoHistory", history.transform, "UI", "INVALID_USER").gameObject;
        history.gameHistoryPanels = Enumerable.Range(0, 10).Select(i => Fill(Add<GameHistoryPanel>("history" + i, history.transform, false))).ToArray();
        foreach (var row in history.gameHistoryPanels)
        {
            row.greenColor = Color.green;
            row.redColor = Color.red;
        }
        Fill(history);
        history.invalidUserInfo.SetActive(false);
        On(history.firstPageButton, history, "FirstPage");
        On(history.prevPageButton, history, "PrevPage");
        On(history.nextPageButton, history, "NextPage");
        On(history.lastPageButton, history, "LastPage");

        var settings = Fill(Add<SettingsController>("settingsPanel", canvas, false));
        Button("applyButton", settings.transform, settings, "Apply");

        var selector = Add<PanelSelector>("panelSelector", canvas);
        selector.panels = new List<GameObject> { cards.gameObject, stats.gameObject, history.gameObject, settings.gameObject };
        selector.buttons = new[] { "cardsButton", "statsButton", "historyButton", "settingsButton" }.Select(n => Add<Button>(n, selector.transform)).ToList();
        for (int i = 0; i < selector.buttons.Count; i++)
        {
            int id = i;
            selector.buttons[i].onClick.AddListener(() => selector.Select(id));
        }
        On(selector.buttons[3], settings, "Show");
    }

    static void LobbyScene()
    {
        var canvas = Obj("Canvas").transform;
        var lobby = Add<LobbyScene>("LobbyScene", canvas);
        lobby.playerListPanelController = Add<PlayerListPanelController>("playerList", canvas);
        lobby.playerListPanelController.userInfoPanelPrefab = userRowPrefab;
        lobby.startGameButton = Button("startGameButton", canvas, lobby, "StartGame", false).gameObject;
        var panels = Obj("settings", canvas).transform;
        var d = new GameSettings();
        lobby.numberPanelControllers = new List<NumberPanelController>
        {
            NumberPanel("SelectCharacter", panels, Settings.SelectCharacter, d.selectingCharacters, 1, 3, 1, false, true),
            NumberPanel("Calm", panels, Settings.Calm, d.calmRounds, 0, 5, 1, false, true),
            NumberPanel("SelfHarm", panels, Settings.SelfHarm, d.selfHarm, 0, 1, 1, true, true),
        };
        lobby.numberPanelControllersTimers = new List<NumberPanelController>
        {
            NumberPanel("CharTimer", panels, Settings.CharTimer, d.characterTimer, 0, 300, 5, false, true),
            NumberPanel("P0Timer", panels, Settings.P0Timer, d.phase0Timer, 0, 300, 5, false, true),
            NumberPanel("P1Timer", panels, Settings.P1Timer, d.phase1Timer, 0, 300, 5, false, true),
            NumberPanel("P2Timer", panels, Settings.P2Timer, d.phase2Timer, 0, 300, 5, false, true),
            NumberPanel("P3Timer", panels, Settings.P3Timer, d.phase3Timer, 0, 300, 5, false, true),
            NumberPanel("ActionTimer", panels, Settings.ActionTimer, d.actionTimer, 0, 300, 5, false, true),
        };
        lobby.numberPanelControllers.AddRange(lobby.numberPanelControllersTimers);
        foreach (var n in lobby.numberPanelControllers) n.Enable(false);
        lobby.resetButton = Button("resetButton", canvas, lobby, "ResetValues", false).gameObject;
        lobby.removeTimerButton = Button("removeTimerButton", canvas, lobby, "RemoveTimerValues", false).gameObject;
        lobby.saveButton = Button("saveButton", canvas, lobby, "SaveValues", false).gameObject;
        lobby.loadButton = Button("loadButton", canvas, lobby, "LoadValues", false).gameObject;
        Button("leaveButton", canvas, lobby, "LeaveGame");
        ChatPanel(canvas, false);
    }

    static void GameScene()
    {
        var camera = Obj("Main Camera", null, true, false);
        camera.AddComponent<Camera>();
        camera.AddComponent<Physics2DRaycaster>();
        camera.transform.localPosition = new Vector3(0, 0, -10);
        var canvas = (RectTransform)Obj("Canvas").transform;
        canvas.sizeDelta = new Vector2(1920, 1080);

        var game = Obj("GameScene", null, true, false).AddComponent<GameScene>();
        game.gameObject.AddComponent<AudioSource>();
        var mover = game.gameObject.AddComponent<MovingCardController>();
        mover.movingSpeed = 4;
        mover.movingCard = MakeCard("movingCard", null, typeof(Card), null, false);
        game.playerTablePrefab = playerTablePrefab;
        game.resulInfoTextFadeOutSpeed = 256;
        game.ownTurn = Color.green;
        game.ownTurnPhase2 = Color.yellow;
        game.enemyTurn = Color.red;
        game.selectColor = Color.cyan;
        game.mainCanvasRect = canvas;
        game.chatRect = (RectTransform)ChatPanel(canvas, false).transform;
        var log = Fill(Add<LogPanelController>("logPanel", canvas));
        log.logText.gameObject.AddComponent<ContentSizeFitter>();
        game.logRect = (RectTransform)log.transform;
        game.mainInfoRect = (RectTransform)Obj("mainInfo", canvas).transform;
        game.mainInfoRect.sizeDelta = new Vector2(960, 100);
        foreach (var name in new[] { "timerText", "infoText", "miniInfoText" })
            typeof(GameScene).GetField(name).SetValue(game, Add<TextMeshProUGUI>(name, game.mainInfoRect));

        game.centerPanel = Obj("centerPanel", null, true, false);
        game.baseCard = MakeCard("baseCard", game.centerPanel.transform, typeof(Card), "Card");
        game.baseCard.cardTargetType = Target.BASE;
        game.baseCard.hidden = true;
        game.dropCard = MakeCard("dropCard", game.centerPanel.transform, typeof(Card), "Card");
        game.dropCard.cardTargetType = Target.DROP;
        game.blackCard = MakeCard("blackCard", game.centerPanel.transform, typeof(Card), "Card");
        game.blackCard.disableOnNull = true;
        game.blackCard.gameObject.SetActive(false);
        game.baseCard.transform.localPosition = new Vector3(-1.2f, 0.3f);
        game.dropCard.transform.localPosition = new Vector3(0, 0.3f);
        game.blackCard.transform.localPosition = new Vector3(1.2f, 0.3f);

        game.selectListcardHolder = Holder<CardHolder>("selectList", null, cardPrefab, Target.SELECT_LIST, false);
        game.characterHolder = Holder<CharacterHolder>("characterHolder", null, characterPrefab, Target.CHARACTER);
        foreach (var holder in new CardHolder[] { game.selectListcardHolder, game.characterHolder })
        {
            holder.transform.localPosition = new Vector3(-3, -0.8f);
            holder.width = 6;
            holder.height = 1.6f;
        }
        game.characterSelectText = Label("characterSelectText", canvas, "GAME", "SELECT_CHARACTER").gameObject;
        game.characterSelectText.SetActive(false);
        game.roleText = Add<TextMeshProUGUI>("roleText", canvas);
        game.skipCancelButtonGameObject = Button("skipButton", canvas, game, "Skip", false).gameObject;
        game.skipCancelButton = Add<Text>("skipText", game.skipCancelButtonGameObject.transform);
        game.leaveButtonGameObject = Button("leaveButton", canvas, game, "Leave", false).gameObject;
        game.playAgainButtonGameObject = Button("playAgainButton", canvas, game, "PlayAgain", false).gameObject;
        game.zoomSelectedCard = MakeCard("zoomSelectedCard", null, typeof(Card), null, false);
        game.zoomSelectedCharacter = (Character)MakeCard("zoomSelectedCharacter", null, typeof(Character), null, false);
        Fill(game);
    }

    /// <summary>The card catalogue, from the data file that stands for the CardData asset.</summary>
    static CardData LoadCardData()
    {
        var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        var data = ScriptableObject.CreateInstance<CardData>();
        data.deckList = new List<DeckList>();
        foreach (var deck in JsonDocument.Parse(File.ReadAllText(cardDataFile)).RootElement.GetProperty("deckList").EnumerateArray())
        {
            var list = ScriptableObject.CreateInstance<DeckList>();
            list.name = deck.GetProperty("name").GetString();
            CharacterList Names(string key, SymeRix.Card.CardType type)
            {
                var names = ScriptableObject.CreateInstance<CharacterList>();
                names.cardType = type;
                names.name = deck.TryGetProperty(key, out var n) ? n.Deserialize<List<string>>() : new List<string>();
                return names;
            }
            CardList Cards(string key, SymeRix.Card.CardType type)
            {
                var cards = ScriptableObject.CreateInstance<CardList>();
                cards.cardType = type;
                cards.cards = deck.TryGetProperty(key, out var c) ? c.Deserialize<List<CardList.Card>>(options) : new List<CardList.Card>();
                foreach (var card in cards.cards)
                {
                    card.hearts ??= new List<int>();
                    card.tiles ??= new List<int>();
                    card.clovers ??= new List<int>();
                    card.pikes ??= new List<int>();
                }
                return cards;
            }
            list.characters = Names("characters", SymeRix.Card.CardType.CHARACTER_CARD);
            list.blackCards = Names("blackCards", SymeRix.Card.CardType.BLACK_CARD);
            list.baseCards = Cards("baseCards", SymeRix.Card.CardType.BASIC_CARD);
            list.blueCards = Cards("blueCards", SymeRix.Card.CardType.BLUE_CARD);
            list.greenCards = Cards("greenCards", SymeRix.Card.CardType.GREEN_CARD);
            data.deckList.Add(list);
        }
        return data;
    }
}
