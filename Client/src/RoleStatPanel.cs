/*
 * Shows total games and a truncated win percentage: 3 wins of 7 shows 42%, no games shows "-%".
 */
using TMPro;
using UnityEngine;

public class RoleStatPanel : MonoBehaviour
{
	public TMP_Text allGamesText;
	public TMP_Text winRateText;
	public TMP_Text deathRateText;

	public void SetData(int allGames, int wonGames)
	{
		allGamesText.text = "" + allGames;
		winRateText.text = allGames > 0 ? ("" + (int)(1.0f * wonGames / allGames * 100)) : "-";
		winRateText.text += "%";
	}
}
