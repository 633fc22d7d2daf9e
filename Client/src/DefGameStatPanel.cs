/*
 * Shows one game mode's stats. The overall numbers go to dataPanel and the favourite-character
 * numbers to characterDataPanel, while the title and character name are looked up through
 * LocalizationManager.
 */
using TMPro;
using UnityEngine;

public class DefGameStatPanel : MonoBehaviour
{
    public string title;
    public TMP_Text titleText;
    public TMP_Text characterText;
    public DataPanel dataPanel;
    public DataPanel characterDataPanel;

    public void SetStats(GameStats.DefStats stats)
    {
        dataPanel.SetData(stats.all_games, stats.won_games, stats.death);
        characterDataPanel.SetData(stats.favorite_pick_count, stats.favorite_won);
        titleText.text = LocalizationManager.instance.GetValue("UI", title);

        // Fewer than five picks counts as no favourite. For example, four picks shows
        // NO_FAVORITE_CHAR and hides the character panel.
        if (stats.favorite_pick_count < 5)
        {
            characterText.text = LocalizationManager.instance.GetValue("UI", "NO_FAVORITE_CHAR");
            characterDataPanel.gameObject.SetActive(false);
        }
        else
        {
            characterText.text = LocalizationManager.instance.GetValue("CARD_NAME", stats.favorite_pick);
            characterDataPanel.gameObject.SetActive(true);
        }
    }
}
