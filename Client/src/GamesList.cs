/*
 * Rebuilds the visible list of games. Every existing child panel is destroyed, then one
 * GameInfoPanel prefab per entry is created under this transform and given the scene stored by
 * SetMenuScene.
 */
using System.Collections.Generic;
using SymeRix;
using SymeRix.Event;
using SymeRix.Event.Game;
using LiteNetLib.Utils;
using UnityEngine;

public class GamesList : MonoBehaviour
{
    public GameObject gameInfoPanelPrefab;
    private MenuScene menuScene;

    public void SetMenuScene(MenuScene menuScene)
    {
        this.menuScene = menuScene;
    }

    public void SetGameList(List<GameInfo> allGamesInfo)
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        foreach (var gameInfo in allGamesInfo)
        {
            var obj = Instantiate(gameInfoPanelPrefab);
            obj.transform.SetParent(transform);
            // SetParent keeps world scale by default, so localScale is reset to one to keep each
            // row at its prefab size.
            obj.transform.localScale = Vector3.one;
            obj.GetComponent<GameInfoPanel>().SetGameInfo(menuScene, gameInfo);
        }
    }
}
