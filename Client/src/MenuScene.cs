/*
 * Runs the main menu: on start it registers with the shared ClientController as the scene's event
 * listener, sets a menu presence activity and asks the server for the game list every five
 * seconds. Lobby replies come in through OnLobbyReceive, which reads a leading type byte and
 * dispatches on it. A game list refreshes the list and re-selects the earlier selection by id. A
 * join confirmation stores the game id and owner on the client controller and loads the lobby
 * scene. Custom info messages go to the info panel. Public games are joined directly, while
 * private ones open the join dialog.
 */
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using LiteNetLib;
using LiteNetLib.Utils;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuScene : MonoBehaviour, IGameEventListener
{
	public InfoTextPanel infoTextPanel;

	public JoinGameController joinGameController;
	public PlayerListPanelController playerListController;

	public Text serverCountText;
	public GamesList gamesList;
	public GameObject gameInfoPanel;

	public TMP_Text gameName;
	public Button joinButton;
	public Button createButton;

	private ClientController clientController;

	private List<GameInfo> allGamesInfo;
	private GameInfo selectedGameInfo;

	void Start()
	{
		// Gives the list a reference back to this scene before any list data arrives.
		gamesList.SetMenuScene(this);
		clientController = ClientController.getClientController();
		// Network events received by the client controller now reach this object's
		// IGameEventListener methods.
		clientController.SetSceneEventListener(this);
		Discord.Activity activity = new Discord.Activity()
		{
			State = "In Menu",
			Instance = false,
		};
		DiscordManager.getDiscordManager().UpdateActivity(activity);
		// The method is found by its string name, so renaming ReloadAllGamesInfo breaks polling;
		// zero delay sends the first request at once, then every 5 seconds.
		InvokeRepeating("ReloadAllGamesInfo", 0.0f, 5.0f);
	}

	public void ReloadAllGamesInfo()
	{
		Debug.Log("Reloading all games info");
		// The answer arrives later as ALL_GAMES_INFO in OnLobbyReceive.
		clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.ALL_GAMES_INFO);
	}

	public void SetAllGamesInfo(List<GameInfo> allGamesInfo)
	{
		this.allGamesInfo = allGamesInfo;
		serverCountText.text = allGamesInfo.Count + "";
		gamesList.SetGameList(allGamesInfo);
		// Each refresh brings newly deserialized GameInfo objects, so the old selection is matched
		// by id and re-selected to show the new player list and state; if its game is gone, the
		// panel hides and joining is disabled.
		if (selectedGameInfo != null)
		{
			bool exists = false;
			foreach (GameInfo gameInfo in allGamesInfo)
			{
				if (selectedGameInfo.id == gameInfo.id)
				{
					exists = true;
					SelectGame(gameInfo);
					break;
				}
			}
			if (!exists)
			{
				gameInfoPanel.SetActive(false);
				joinButton.interactable = false;
			}
		}
	}


	public void SelectGame(GameInfo gameInfo)
	{
		selectedGameInfo = gameInfo;
		gameInfoPanel.SetActive(true);
		gameName.text = gameInfo.name;
		playerListController.SetUserInfo(gameInfo.players);

		// Only games still in LOBBY state can be joined; other games show their info with the
		// button disabled.
		if (selectedGameInfo.gameState == GameInfo.GameState.LOBBY)
		{
			joinButton.interactable = true;
		}
		else
		{
			joinButton.interactable = false;
		}
	}

	public void ConnectToGame()
	{
		if (selectedGameInfo == null)
		{
			return;
		}
		// For private games nothing is sent from this path; the join dialog is shown instead.
		if (selectedGameInfo.privateGame)
		{
			joinGameController.Show();
			return;
		}
		GameJoin gameJoin = new GameJoin()
		{
			gameId = selectedGameInfo.id
		};
		clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.JOIN_GAME, gameJoin);
	}

	/// <summary>
	/// Sends the password in GameJoin.pass and does not check privateGame.
	/// </summary>
	public void ConnectToGame(string password)
	{
		if (selectedGameInfo == null)
		{
			return;
		}
		GameJoin gameJoin = new GameJoin()
		{
			gameId = selectedGameInfo.id,
			pass = password
		};
		clientController.Send(GameEvent.Type.LOBBY_EVENT, GameEvent.LobbyEventType.JOIN_GAME, gameJoin);
	}

	public void QuitGame()
	{
		Application.Quit();
	}

	public void OnConnect(NetPeer peer)
	{

	}

	public void OnDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
	{

	}

	public void OnLobbyReceive(NetPeer peer, NetPacketReader reader)
	{
		// The first byte selects the event type and the matching event class parses the rest, so
		// the read order must match what the server writes; unlisted types are ignored.
		GameEvent.LobbyEventType eventType = (GameEvent.LobbyEventType)reader.GetByte();
		switch (eventType)
		{
			case GameEvent.LobbyEventType.ALL_GAMES_INFO:
				SymeRix.Event.Game.AllGamesInfo allGamesInfoEvent = new SymeRix.Event.Game.AllGamesInfo();
				allGamesInfoEvent.Deserialize(reader);
				SetAllGamesInfo(allGamesInfoEvent.allGamesInfo);
				break;
			case GameEvent.LobbyEventType.JOIN_GAME:
				SymeRix.Event.Game.GameJoin gameJoin = new SymeRix.Event.Game.GameJoin();
				gameJoin.Deserialize(reader);
				System.Console.WriteLine(gameJoin.gameId);
				// Kept on the shared client controller so the values outlive this scene once
				// LoadScene replaces it.
				clientController.currentGameId = gameJoin.gameId;
				clientController.currentGameOwner = gameJoin.owner;
				SceneManager.LoadScene("LobbyScene");
				break;
			case GameEvent.LobbyEventType.CUSTOM_INFO:
				SymeRix.Event.Game.CustomInfo customInfo = new SymeRix.Event.Game.CustomInfo();
				customInfo.Deserialize(reader);
				// The WRONG_PASSWORD tag gets negative styling; any other tag uses the panel's
				// default type.
				if (customInfo.tag.Equals("WRONG_PASSWORD"))
				{
					infoTextPanel.ShowInfo(customInfo.tag, InfoTextPanel.Type.NEGATIVE);
				}
				else
				{
					infoTextPanel.ShowInfo(customInfo.tag);
				}
				break;
		}
	}

	public void OnGameReceive(NetPeer peer, NetPacketReader reader)
	{

	}

	public void OnAnyReceive(NetPeer peer, NetPacketReader reader)
	{

	}
}
