/*
 * Shows a user's name and title on a panel and builds the same text as rich-text strings for other
 * labels. A title index above 0 and inside both arrays colours the name and title with the
 * matching hex colour; index 0 or an out-of-range index gives the plain name with no title.
 */
using SymeRix;
using UnityEngine;
using TMPro;

public class UserInfoPanelController : MonoBehaviour
{
    public TMP_Text username;
    public TMP_Text title;

    /// <summary>
    /// Index 0 is the untitled entry; titles and colors must stay in step index by index.
    /// </summary>
    readonly string[] titles = {"", "Developer", "Pre-alpha tester"};
    readonly string[] colors = { "", "ff8888" , "8888ff" };


    UserInfo userInfo;

    public void SetUserInfo(UserInfo userInfo)
    {
        this.userInfo = userInfo;
        if (userInfo.title > 0 && userInfo.title < colors.Length && userInfo.title < titles.Length)
        {
            username.text = "<color=#" + colors[userInfo.title] + ">" + userInfo.name + "</color>";
            title.text = "<color=#" + colors[userInfo.title] + ">" + titles[userInfo.title] + "</color>";
        }
        else
        {
            username.text = userInfo.name;
            title.text = "";
        }
    }

    public UserInfo GetUserInfo() { return userInfo; }

    public string GenerateUserInfo(UserInfo userInfo)
    {
        if (userInfo.title > 0 && userInfo.title < colors.Length && userInfo.title < titles.Length)
        {
            // The title follows the name inside a much smaller size tag, all in one string.
            return "<color=#" + colors[userInfo.title] + ">" + userInfo.name + "</color>" + " <size=.1><color=#" + colors[userInfo.title] + ">" + titles[userInfo.title] + "</color></size>";
        }
        else
        {
            return userInfo.name;
        }
    }

    public string GenerateUserName(UserInfo userInfo)
    {
        if (userInfo.title > 0 && userInfo.title < colors.Length && userInfo.title < titles.Length)
        {
            return "<color=#" + colors[userInfo.title] + ">" + userInfo.name + "</color>";
        }
        else
        {
            return userInfo.name;
        }
    }
}
