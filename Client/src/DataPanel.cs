/*
 * Fills a stats row with the games count and a win rate, both as whole percentages. The
 * three-argument form also shows the death rate column; the two-argument form hides it.
 */
using TMPro;
using UnityEngine;

public class DataPanel : MonoBehaviour
{
    public TMP_Text allGamesText;
    public TMP_Text winRateText;
    public TMP_Text deathRateText;
    public GameObject deathString;

    public void SetData(int allGames, int wonGames, int deathGames)
    {
        allGamesText.text = allGames.ToString();
        // The rate is truncated, not rounded: 2 wins in 3 games gives 66.66, shown as "66%". Zero
        // games shows "-%" instead of dividing by zero.
        winRateText.text = (allGames > 0 ? ((int)((float)wonGames / allGames * 100)).ToString() : "-") + "%";
        deathRateText.text = (allGames > 0 ? ((int)((float)deathGames / allGames * 100)).ToString() : "-") + "%";
        deathRateText.gameObject.SetActive(true);
        deathString.SetActive(true);
    }

    public void SetData(int allGames, int wonGames)
    {
        allGamesText.text = allGames.ToString();
        winRateText.text = (allGames > 0 ? ((int)((float)wonGames / allGames * 100)).ToString() : "-") + "%";
        deathRateText.gameObject.SetActive(false);
        deathString.SetActive(false);
    }
}
