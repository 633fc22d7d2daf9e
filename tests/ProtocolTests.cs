/*
 * Checks the binary messages sent through LiteNetLib: each one is written with NetDataWriter, read
 * back into a fresh instance and compared field for field as JSON. Further tests feed short, empty
 * or forged data and expect defaults instead of errors. There, enum bytes past the last value read
 * as NONE, list counts larger than the data stop at its end, and presence flags and conditional
 * fields decide which parts are written at all. The New helpers fill every field away from its
 * default, so a field that is not carried shows up as a mismatch.
 */
using System.Collections.Generic;
using System.Text.Json;
using LiteNetLib.Utils;
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using SymeRix.Event.Game.Event;
using SymeRix.Event.Game.Select;
using Xunit;

/// <summary>Every message reads back what it wrote; short or forged streams give defaults.</summary>
public class ProtocolTests
{
    /// <summary>
    /// IncludeFields makes the JSON comparison cover public fields, which the messages below set,
    /// and not only properties.
    /// </summary>
    static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

    /// <summary>
    /// Serializes a message and returns a reader over a copy of the bytes, positioned at their
    /// start.
    /// </summary>
    static NetDataReader Written(INetSerializable message)
    {
        var writer = new NetDataWriter();
        message.Serialize(writer);
        return new NetDataReader(writer.CopyData());
    }

    /// <summary>
    /// Reads the written bytes into empty, requires every byte to be consumed, then compares both
    /// objects' JSON; a field written but not read, or read in another order, fails one of the two
    /// asserts.
    /// </summary>
    static T RoundTrip<T>(T message, T empty) where T : INetSerializable
    {
        var reader = Written(message);
        empty.Deserialize(reader);
        Assert.True(reader.EndOfData, typeof(T).Name + " left bytes unread");
        Assert.Equal(JsonSerializer.Serialize(message, Fields), JsonSerializer.Serialize(empty, Fields));
        return empty;
    }

    /// <summary>
    /// Every field, lists included, is set away from its default, so a field lost on the way
    /// changes the JSON.
    /// </summary>
    static Card NewCard(int id) => new Card
    {
        id = id, type = Card.CardType.BLUE_CARD, symbol = Card.CardSymbol.PIKES, number = Card.CardNumber.NUNMBER_A,
        name = "BARREL", alias = "b", text = "T", specialBlue = true,
        actions = new List<string> { "need", "shot" }, secondActions = new List<string> { "heal" }
    };

    static Character NewCharacter() => new Character { id = 3, name = "SEAN", text = "X", life = 4 };

    /// <summary>
    /// Nests a character and both card lists, and uses a role and a status that are not the first
    /// of their kinds.
    /// </summary>
    static PlayerInfo NewPlayer(int id) => new PlayerInfo
    {
        id = id, userInfo = new UserInfo { name = "Ann", title = 1 }, gameRole = PlayerInfo.GameRoles.DEPUTY,
        playerStatus = PlayerInfo.PlayerStatus.DEAD_AND_DISONNECTED, character = NewCharacter(), life = 2,
        handCardsCount = 5, handCardsInfo = new List<Card> { NewCard(1) }, tableCardsInfo = new List<Card> { NewCard(2) }
    };

    static PlayerTimer NewTimer() => new PlayerTimer
    {
        playerId = 7, timerType = PlayerTimer.TimerType.WAIT, time = 30, action = "A", source = "S", need = "N",
        role = PlayerInfo.GameRoles.RENEGADE, characters = new List<Character> { NewCharacter() }
    };

    /// <summary>
    /// Both targets carry player ids and the select list holds a CardSelect, so these nested types
    /// travel inside a move.
    /// </summary>
    static CardMove NewMove() => new CardMove
    {
        syncId = 4, cardSource = new CardTarget(CardTarget.CardTargetType.HAND, 2), cardTarget = new CardTarget(CardTarget.CardTargetType.SELECT_LIST, 3),
        cardCount = 2, cardSelectList = new List<CardSelect> { new CardSelect(CardTarget.CardTargetType.TABLE) { playerId = 1, cardId = 9, order = 2 } },
        cards = new List<Card> { NewCard(5) }
    };

    static GameInfo NewGame() => new GameInfo
    {
        id = 12, name = "G", privateGame = true, gameState = GameInfo.GameState.END, playersCount = 1, maxPlayers = 7,
        players = new List<UserInfo> { new UserInfo { name = "Bob", title = 2 } }, gameSettings = new GameSettings { phase2Timer = 5 }
    };

    [Fact]
    public void EveryMessageReadsBackFieldForField()
    {
        RoundTrip(NewCard(1), new Card());
        RoundTrip(new CardHolder { cards = new List<Card> { NewCard(1), NewCard(2) } }, new CardHolder());
        RoundTrip(NewCharacter(), new Character());
        RoundTrip(NewPlayer(1), new PlayerInfo());
        RoundTrip(new UserInfo { name = "U", title = 2 }, new UserInfo());
        RoundTrip(NewGame(), new GameInfo());
        RoundTrip(new GameStateChange(GameInfo.GameState.GAME), new GameStateChange());
        RoundTrip(new ChatEvent { userInfo = new UserInfo { name = "A", title = 1 }, message = "hi" }, new ChatEvent());
        RoundTrip(new LogEvent { message = "M", names = new List<string> { "A" }, cards = new List<Card> { NewCard(1) }, cardList = new List<Card> { NewCard(2) }, customStringList = new List<string> { "C" }, count = 3 }, new LogEvent());
        // quest is false on purpose: an empty stream leaves it true, as ShortStreamGivesDefaults
        // checks.
        RoundTrip(new LoginEvent { quest = false, gameCode = "c", userId = "5", protocol = 15 }, new LoginEvent());
        RoundTrip(new LoginRespondEvent { userInfo = new UserInfo { name = "N", title = 0 } }, new LoginRespondEvent());
        RoundTrip(new AllGamesInfo(new List<GameInfo> { NewGame() }), new AllGamesInfo());
        RoundTrip(new CardTarget(CardTarget.CardTargetType.DROP, 4), new CardTarget());
        RoundTrip(new CustomInfo { tag = "GAME_FULL" }, new CustomInfo());
        RoundTrip(new GameCreate { title = "T", pass = "pass", maxPlayers = 5 }, new GameCreate());
        RoundTrip(new GameJoin(3) { pass = "p", owner = true }, new GameJoin());
        RoundTrip(new GameLeave(3), new GameLeave());
        RoundTrip(new GameSettings { selectingCharacters = 3, actionTimer = 0 }, new GameSettings());
        RoundTrip(new GameSetting { settings = new List<GameSetting.OneGameSettingSet> { new GameSetting.OneGameSettingSet { settings = Settings.ActionTimer, value = 9 } } }, new GameSetting());
        RoundTrip(new OneGameSetting { settings = Settings.P3Timer, settingsOption = SettingsOption.SET, value = 8 }, new OneGameSetting());
        RoundTrip(new PlayerList(new List<UserInfo> { new UserInfo { name = "A" } }), new PlayerList());
        RoundTrip(new CardSelect(CardTarget.CardTargetType.SKIP) { playerId = 2, cardId = 3, order = 1 }, new CardSelect());
        RoundTrip(new PlayerSelect { playerId = 6 }, new PlayerSelect());
        RoundTrip(new BlackCardChange { card = NewCard(8) }, new BlackCardChange());
        RoundTrip(new CardHighlight { playerId = 2, cardId = 3, highlight = true }, new CardHighlight());
        RoundTrip(new CardListEvent { cards = new List<Card> { NewCard(1) } }, new CardListEvent());
        RoundTrip(NewMove(), new CardMove());
        RoundTrip(new ConnectionChange { id = 2, connection = true }, new ConnectionChange());
        RoundTrip(new DropCardChange { card = NewCard(1) }, new DropCardChange());
        RoundTrip(new EndGame { role = PlayerInfo.GameRoles.OUTLAW, players = new List<EndGamePlayerInfo> { new EndGamePlayerInfo { playerId = 1, role = PlayerInfo.GameRoles.SHERIFF, dead = true } } }, new EndGame());
        RoundTrip(new LifeChange { syncId = 1, playerId = 2, lifeChange = -1 }, new LifeChange());
        // PlayerDeath carries two whole moves, so their nested lists are checked in place too.
        RoundTrip(new PlayerDeath { syncId = 1, targedId = 2, sourceId = 3, gameRole = PlayerInfo.GameRoles.OUTLAW, tableCards = NewMove(), handCards = NewMove() }, new PlayerDeath());
        RoundTrip(NewTimer(), new PlayerTimer());
        // The empty ResultInfo is made with an empty tag, which the read must overwrite with
        // MISSED.
        RoundTrip(new ResultInfo("MISSED"), new ResultInfo(""));
        RoundTrip(new FullGameInfo { player = NewPlayer(1), lastDropCard = NewCard(4), players = new List<PlayerInfo> { NewPlayer(2) }, playerTimer = NewTimer() }, new FullGameInfo());
    }

    [Fact]
    public void ShortStreamGivesDefaults()
    {
        // Every read below starts on this same empty reader, which has nothing to consume.
        var empty = new NetDataReader(new byte[0]);
        var card = new Card();
        card.Deserialize(empty);
        // An empty stream gives id -1, an empty name, type NONE and an empty, not null, actions
        // list.
        Assert.Equal((-1, "", Card.CardType.NONE, 0), (card.id, card.name, card.type, card.actions.Count));
        var game = new GameInfo();
        game.Deserialize(empty);
        // The game id is a long, and the nested players list and settings come back empty rather
        // than null.
        Assert.Equal((-1L, 0, 0), (game.id, game.players.Count, game.gameSettings.phase2Timer));
        var login = new LoginEvent();
        login.Deserialize(empty);
        Assert.True(login.quest);
        var timer = new PlayerTimer();
        timer.Deserialize(empty);
        Assert.Equal((-1L, PlayerTimer.TimerType.NONE, 0), (timer.playerId, timer.timerType, timer.characters.Count));
        var log = new LogEvent { message = "kept" };
        log.Deserialize(empty);
        // A read that finds no data leaves LogEvent's message as it was.
        Assert.Equal("kept", log.message);
        Assert.Equal(GameEvent.Type.NONE, GameEvent.GetType(empty));
    }

    [Fact]
    public void EnumBytePastItsLimitReadsAsNone()
    {
        NetDataReader Bytes(params byte[] b) => new NetDataReader(b);
        // Type byte 4 is LOGIN_EVENT and 5 already NONE, so each enum reader maps any byte past
        // its last value to NONE.
        Assert.Equal(GameEvent.Type.LOGIN_EVENT, GameEvent.GetType(Bytes(4)));
        Assert.Equal(GameEvent.Type.NONE, GameEvent.GetType(Bytes(5)));
        // The same bound holds for game events: 18 is SYNC, 19 is NONE; lobby 13 and chat 4 are
        // past their ends.
        Assert.Equal(GameEvent.GameEventType.SYNC, GameEvent.GetGameEventType(Bytes(18)));
        Assert.Equal(GameEvent.GameEventType.NONE, GameEvent.GetGameEventType(Bytes(19)));
        Assert.Equal(GameEvent.LobbyEventType.NONE, GameEvent.GetLobbyEventType(Bytes(13)));
        Assert.Equal(GameEvent.ChatEventType.NONE, GameEvent.GetChatEventType(Bytes(4)));
        Assert.Equal(Settings.ActionTimer, GameSettings.GetSettings(Bytes(9)));
        Assert.Equal(Settings.NONE, GameSettings.GetSettings(Bytes(10)));
        Assert.Equal(SettingsOption.NONE, GameSettings.SettingsOption(Bytes(5)));
        // A timer starts with a long player id, then its type byte; 10 is past the last timer
        // type.
        var writer = new NetDataWriter();
        writer.Put(1L);
        writer.Put((byte)10);
        var timer = new PlayerTimer();
        timer.Deserialize(new NetDataReader(writer.CopyData()));
        Assert.Equal(PlayerTimer.TimerType.NONE, timer.timerType);
        var card = NewCard(1);
        var data = Written(card).RawData;
        // Card's id takes 4 bytes, so index 4 holds the type; 6 is past the last card type.
        data[4] = 6; // the type byte
        card.Deserialize(new NetDataReader(data));
        Assert.Equal(Card.CardType.NONE, card.type);
    }

    [Fact]
    public void ForgedCountStopsAtTheEndOfTheData()
    {
        var writer = new NetDataWriter();
        // The count claims int.MaxValue entries but only one UserInfo follows, so reading stops at
        // the end of the data with one.
        writer.Put(int.MaxValue);
        writer.Put(new UserInfo { name = "A" });
        Assert.Single(Utils.GetList<UserInfo>(new NetDataReader(writer.CopyData())));
        writer = new NetDataWriter();
        writer.Put(int.MaxValue);
        writer.Put("one");
        Assert.Equal(new List<string> { "one" }, Utils.GetStringList(new NetDataReader(writer.CopyData())));
        writer = new NetDataWriter();
        // A negative count gives an empty list.
        writer.Put(-3);
        Assert.Empty(Utils.GetList<UserInfo>(new NetDataReader(writer.CopyData())));
        writer = new NetDataWriter();
        // 1000 settings are claimed but only one entry, a setting byte and an int value, follows.
        writer.Put(1000);
        writer.Put((byte)Settings.Calm);
        writer.Put(1);
        var setting = new GameSetting();
        setting.Deserialize(new NetDataReader(writer.CopyData()));
        Assert.Single(setting.settings);
    }

    [Fact]
    public void PresenceFlagsLetOptionalPartsBeNull()
    {
        // Without userInfo the chat message still round-trips and comes back with userInfo null.
        var chat = RoundTrip(new ChatEvent { message = "hi" }, new ChatEvent());
        Assert.Null(chat.userInfo);
        Assert.Equal("hi", chat.message);
        var drop = new DropCardChange { card = NewCard(1) };
        // Reading a message written without a card sets card to null, even over a card already
        // there.
        drop.Deserialize(Written(new DropCardChange()));
        Assert.Null(drop.card);
        var full = RoundTrip(new FullGameInfo { player = NewPlayer(1), players = new List<PlayerInfo>() }, new FullGameInfo());
        Assert.Null(full.lastDropCard);
        Assert.Null(full.playerTimer);
        // A missing character must not shift the read: the int written after the player still
        // reads as 99.
        var noCharacter = NewPlayer(2);
        noCharacter.character = null;
        var writer = new NetDataWriter();
        writer.Put(noCharacter);
        writer.Put(99);
        var reader = new NetDataReader(writer.CopyData());
        new PlayerInfo().Deserialize(reader);
        Assert.Equal(99, Utils.GetInt(reader));
    }

    [Fact]
    public void OneGameSettingCarriesAValueOnlyForSet()
    {
        var add = Written(new OneGameSetting { settings = Settings.Calm, settingsOption = SettingsOption.ADD, value = 5 });
        // ADD writes only the setting and option bytes, so the read leaves value at 42.
        Assert.Equal(2, add.AvailableBytes);
        var read = new OneGameSetting { value = 42 };
        read.Deserialize(add);
        Assert.Equal((SettingsOption.ADD, 42), (read.settingsOption, read.value));
        // SET adds the 4-byte value: 2 + 4 = 6.
        Assert.Equal(6, Written(new OneGameSetting { settingsOption = SettingsOption.SET, value = 5 }).AvailableBytes);
    }

    [Fact]
    public void EndGameWithRoleNoneCarriesNoList()
    {
        var reader = Written(new EndGame { role = PlayerInfo.GameRoles.NONE, players = new List<EndGamePlayerInfo> { new EndGamePlayerInfo() } });
        // Role NONE writes only the role byte, and the read leaves players null.
        Assert.Equal(1, reader.AvailableBytes);
        var read = new EndGame();
        read.Deserialize(reader);
        Assert.Null(read.players);
    }
}
