/*
 * Fills one row of the match-history list from a GameHistoryInfo record. It formats the match
 * length and date, looks up localized texts for the roles, the picked card and the player's fate,
 * and colors the status and winning role green or red. GameHistory creates these records from the
 * web reply and passes each one to SetGameHistory.
 */
using SymeRix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameHistoryPanel : MonoBehaviour
{
    /// <summary>
    /// JsonUtility fills this class from the web reply by matching field names to JSON keys, so
    /// renaming a field leaves it at its default.
    /// </summary>
    [System.Serializable]
    public class GameHistoryInfo
    {
        public int game;
        public string pick;
        public int role;
        public int death;
        public string playercount;
        public int wonrole;
        public int gamelenght;
        public int roundscount;
        public int time;
        public int death_id;
        public string death_username;
    }

    public TMPro.TMP_Text date;
    public TMPro.TMP_Text players;
    public TMPro.TMP_Text yourRole;
    public TMPro.TMP_Text roleWon;
    public TMPro.TMP_Text rounds;
    public TMPro.TMP_Text gameLenght;
    public TMPro.TMP_Text character;
    public TMPro.TMP_Text status;
    public Color greenColor;
    public Color redColor;

    public void SetGameHistory(GameHistoryInfo info)
    {
        // gamelenght is in milliseconds: 125000 shows "2:05".
        var timeSpan = System.TimeSpan.FromMilliseconds(info.gamelenght);
        // TotalMinutes is cast instead of using Minutes so lengths over an hour keep counting
        // minutes: 3725000 ms shows "62:05".
        gameLenght.text = string.Format("{0}:{1:D2}", (int) timeSpan.TotalMinutes, timeSpan.Seconds);
        // Unix seconds give a UTC offset, so the shown date is the UTC day.
        var dateTime = System.DateTimeOffset.FromUnixTimeSeconds(info.time);
        date.text = dateTime.ToString("dd.MM.yy");
        players.text = info.playercount;
        // The role number is cast to GameRoles and its enum name is the localization key.
        yourRole.text = LocalizationManager.instance.GetValue("GAME", ((PlayerInfo.GameRoles) info.role).ToString());
        roleWon.text =
            LocalizationManager.instance.GetValue("GAME", ((PlayerInfo.GameRoles) info.wonrole).ToString());
        rounds.text = info.roundscount.ToString();
        character.text = LocalizationManager.instance.GetValue("CARD_NAME", info.pick);
        // death -2 means alive, 0 or more is the killer's id with a name, other negatives mean
        // dead without a killer.
        status.text = info.death == -2
            ? LocalizationManager.instance.GetValue("UI", "ALIVE")
            : info.death >= 0
                ? string.Format(LocalizationManager.instance.GetValue("UI", "KILLED_BY"), info.death_username)
                : LocalizationManager.instance.GetValue("UI", "DEAD");
        // Alive (-2) shows green; -1 and any killer id show red.
        status.color = info.death < -1 ? greenColor : redColor;
        // A deputy also counts as a winner when the sheriff's side won.
        roleWon.color = info.role == info.wonrole ||
                        info.role == (int) PlayerInfo.GameRoles.DEPUTY && info.wonrole == (int) PlayerInfo.GameRoles.SHERIFF
            ? greenColor
            : redColor;
    }
}
