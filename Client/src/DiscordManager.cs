/*
 * Wraps the Discord Game SDK for rich presence. The first instance registers as the shared one,
 * Start creates the SDK object, and Update runs its callbacks each frame so activity results
 * arrive. Callers reach it through getDiscordManager.
 */
using Discord;
using UnityEngine;

public class DiscordManager : MonoBehaviour
{
    const long applicationId = 0;

    static DiscordManager discordManager;

    Discord.Discord discord;

    void Awake()
    {
        if (DiscordManager.discordManager != null)
        {
            return;
        }

        DiscordManager.discordManager = this;
    }

    void Start()
    {
        // NoRequireDiscord lets the game start without a running Discord client.
        discord = new Discord.Discord(applicationId, (ulong)CreateFlags.NoRequireDiscord);
    }

    void Update()
    {
        if (discord != null)
        {
            discord.RunCallbacks();
        }
    }

    void OnApplicationQuit()
    {
        if (discord != null)
        {
            discord.Dispose();
        }
        Debug.Log("Removing discord");
    }

    /// <summary>
    /// Does nothing until the SDK object exists; in the editor the details text is replaced with a
    /// testing marker. The result callback only logs success or failure.
    /// </summary>
    public void UpdateActivity(Activity activity)
    {
        if (discord == null)
        {
            return;
        }

        if (Application.isEditor)
        {
            activity.Details = "Testing...";
        }
        var activityManager = discord.GetActivityManager();
        activityManager.UpdateActivity(activity, (res) =>
        {
            if (res == Result.Ok)
            {
                Debug.Log("Activity set");
            }
            else
            {
                Debug.Log("Failed set activity");
            }
        });
    }

    public void ClearActivity()
    {
        if (discord == null)
        {
            return;
        }

        discord.GetActivityManager().ClearActivity((result) =>
        {
            if (result == Result.Ok)
            {
                Debug.Log("Activity cleared");
            }
            else
            {
                Debug.Log("Failed clear activity");
            }
        });
    }

    public static DiscordManager getDiscordManager() => discordManager;
}
