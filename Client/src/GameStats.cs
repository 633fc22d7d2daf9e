/*
 * Loads the player's statistics from the stats web service and passes each game mode's section to
 * its panel. Start requests them only when the client has a web player id; otherwise it shows
 * invalidUserInfo and hides all four panels. The nested serializable classes mirror the JSON reply
 * field by field, so JsonUtility can fill them.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class GameStats : MonoBehaviour
{
    /// <summary>
    /// The top-level reply: all, vvv and duel carry the shared stats, while normal adds the
    /// per-role list.
    /// </summary>
    [Serializable]
    public class StatsResult
    {
        public DefStats all;
        public NormalStats normal;
        public DefStats vvv;
        public DefStats duel;
    }

    [Serializable]
    public class DefStats
    {
        public int all_games;
        public int won_games;
        public int death;
        public string favorite_pick;
        public int favorite_pick_count;
        public int favorite_won;
    }

    [Serializable]
    public class NormalStats : DefStats
    {
        public RolesStats[] roles;
    }

    [Serializable]
    public class RolesStats
    {
        /// <summary>
        /// role is used as an index into NormalGameStatPanel's panel table, where 1 to 4 map to
        /// sheriff, outlaw, renegade and deputy.
        /// </summary>
        public int role;
        public int role_count;
        public int role_won;
    }

    public GameObject invalidUserInfo;
    public NormalGameStatPanel defGameStatPanelNormal;
    public DefGameStatPanel defGameStatPanelAll;
    public DefGameStatPanel defGameStatPanelVvv;
    public DefGameStatPanel defGameStatPanelDuel;
    /// <summary>
    /// Base address of the stats web service.
    /// </summary>
    public string statsUrl = "https://bnj-stats.example";
    private ClientController clientController;

    private void Start()
    {
        clientController = ClientController.getClientController();
        if (clientController.webPlayerId >= 0)
            StartCoroutine(GetStats());
        else
        {
            invalidUserInfo.SetActive(true);
            defGameStatPanelNormal.gameObject.SetActive(false);
            defGameStatPanelAll.gameObject.SetActive(false);
            defGameStatPanelVvv.gameObject.SetActive(false);
            defGameStatPanelDuel.gameObject.SetActive(false);
        }
    }

    private IEnumerator GetStats()
    {
        using (var www = UnityWebRequest.Get(statsUrl + "/api/gamestats.php?id=" +
                                             clientController.webPlayerId))
        {
            yield return www.SendWebRequest();
            if (string.IsNullOrEmpty(www.error))
            {
                var stats = JsonUtility.FromJson<StatsResult>(www.downloadHandler.text);
                defGameStatPanelAll.SetStats(stats.all);
                defGameStatPanelVvv.SetStats(stats.vvv);
                defGameStatPanelDuel.SetStats(stats.duel);
                // defGameStatPanelNormal is a NormalGameStatPanel, so this call picks the
                // NormalStats overload, which also fills the role panels.
                defGameStatPanelNormal.SetStats(stats.normal);
            }
            else
            {
                Debug.Log(www.error);
            }
        }
    }
}
