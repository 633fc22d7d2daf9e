/*
 * Pages through the player's game history from the stats web service. Start loads page 0 when the
 * client has a web player id and otherwise shows invalidUserInfo. Each navigation method disables
 * all four buttons and starts GetHistory. GetHistory fetches one page as JSON, stores the page and
 * last-page numbers from the reply, fills the history panels and re-enables the buttons. Pages are
 * zero-based internally and shown one-based.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GameHistory : MonoBehaviour
{
    /// <summary>
    /// Fields are filled by JsonUtility by name, so page, maxpage and result must match the keys in
    /// the reply.
    /// </summary>
    private class AllData
    {
        public int page;
        public int maxpage;
        public GameHistoryPanel.GameHistoryInfo[] result;
    }

    public Button firstPageButton;
    public Button prevPageButton;
    public Button nextPageButton;
    public Button lastPageButton;
    public GameObject invalidUserInfo;
    public TMPro.TMP_Text pageText;
    public GameHistoryPanel[] gameHistoryPanels;
    private int page;
    /// <summary>
    /// maxPage is the zero-based index of the last page, as reported by the last successful reply.
    /// </summary>
    private int maxPage;
    /// <summary>
    /// Base address of the stats web service.
    /// </summary>
    public string statsUrl = "https://bnj-stats.example";
    private ClientController clientController;

    private void Start()
    {
        clientController = ClientController.getClientController();
        if (clientController.webPlayerId >= 0)
            StartCoroutine(GetHistory(0));
        else
            invalidUserInfo.SetActive(true);
    }

    public void NextPage()
    {
        DisableButtons();
        // page is taken from the reply, so a failed request leaves it as it was.
        StartCoroutine(GetHistory(page + 1));
    }

    public void PrevPage()
    {
        DisableButtons();
        StartCoroutine(GetHistory(page - 1));
    }

    public void FirstPage()
    {
        DisableButtons();
        StartCoroutine(GetHistory(0));
    }

    public void LastPage()
    {
        DisableButtons();
        // Requests the last page as last known; the reply's page value decides what is actually
        // shown.
        StartCoroutine(GetHistory(maxPage));
    }

    private void DisableButtons()
    {
        firstPageButton.interactable = false;
        prevPageButton.interactable = false;
        nextPageButton.interactable = false;
        lastPageButton.interactable = false;
    }

    private IEnumerator GetHistory(int page)
    {
        using (var www = UnityWebRequest.Get(statsUrl + "/api/gamehistory.php?id=" +
                                             clientController.webPlayerId + "&page=" + page))
        {
            yield return www.SendWebRequest();
            if (string.IsNullOrEmpty(www.error))
            {
                var allData = JsonUtility.FromJson<AllData>(www.downloadHandler.text);
                this.page = allData.page;
                maxPage = allData.maxpage;
                // Converts zero-based to one-based: page 0 with maxpage 4 reads "1/5".
                pageText.text = (allData.page + 1) + "/" + (allData.maxpage + 1);
                for (var i = 0; i < allData.result.Length; i++)
                {
                    gameHistoryPanels[i].SetGameHistory(allData.result[i]);
                    gameHistoryPanels[i].gameObject.SetActive(true);
                }

                // Panels past the returned count are hidden. A page with 3 games shows panels 0 to
                // 2 and hides panels 3 to 9.
                for (var i = allData.result.Length; i < 10; i++) gameHistoryPanels[i].gameObject.SetActive(false);
            }
            else
            {
                Debug.Log(www.error);
            }

            // Buttons are re-enabled for the page shown, also after an error.
            firstPageButton.interactable = this.page != 0;
            prevPageButton.interactable = this.page != 0;
            nextPageButton.interactable = this.page != maxPage;
            lastPageButton.interactable = this.page != maxPage;
        }
    }
}
