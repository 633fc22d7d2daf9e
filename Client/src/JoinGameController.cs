/*
 * Password prompt for joining a private game. Show clears and focuses the field. Join hides the
 * prompt and rejects passwords outside four to ten characters with a message; otherwise it shows
 * CONNECTING and calls MenuScene.ConnectToGame.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinGameController : MonoBehaviour
{
    public MenuScene menuScene;
    public InfoTextPanel infoTextPanel;
    public Button joinGameButton;
    public Button cancelJoinGameButton;
    public TMPro.TMP_InputField gamePass;

    public void Show()
    {
        gamePass.text = "";
        gameObject.SetActive(true);
        gamePass.Select();
        gamePass.ActivateInputField();
    }

    public void Join()
    {
        gameObject.SetActive(false);
        if (gamePass.text.Length > 10 || gamePass.text.Length < 4)
        {
            infoTextPanel.ShowInfo("WRONG_PASSWORD", 2);
            return;
        }

        infoTextPanel.ShowInfo("CONNECTING", 0);
        menuScene.ConnectToGame(gamePass.text);
    }
}
