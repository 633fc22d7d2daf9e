/*
 * Represents one clickable row in the games list. SetGameInfo fills in the name, the localized
 * state, the player count and a lock icon for private games. It also remembers the scene and the
 * game, so a click can hand that game to MenuScene.SelectGame.
 */
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using LiteNetLib.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameInfoPanel : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text gameNameText;
    public TMP_Text gameStateText;
    public TMP_Text playerCountText;
    public GameObject lockGameObject;
    private MenuScene menuScene;
    private GameInfo gameInfo;

    public void SetGameInfo(MenuScene menuScene, GameInfo gameInfo)
    {
        this.menuScene = menuScene;
        this.gameInfo = gameInfo;
        gameNameText.text = gameInfo.name;
        gameStateText.text = LocalizationManager.instance.GetValue("UI",
            "STATE_" + gameInfo.gameState);
        playerCountText.text = string.Format("{0}/{1}", gameInfo.playersCount, gameInfo.maxPlayers);
        lockGameObject.SetActive(gameInfo.privateGame);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        menuScene.SelectGame(gameInfo);
    }
}
