/*
 * Keeps one user info panel per user under this object and tracks their controllers in a list.
 * SetUserInfo destroys every panel and rebuilds the list, AddUserInfo appends one panel, and
 * RemoveUserInfo drops the panel whose user id matches.
 */
using SymeRix;
using System.Collections.Generic;
using UnityEngine;

public class PlayerListPanelController : MonoBehaviour
{
    public GameObject userInfoPanelPrefab;

    List<UserInfoPanelController> users = new List<UserInfoPanelController>();

    public void SetUserInfo(List<UserInfo> userInfo)
    {
        foreach(UserInfoPanelController ctrl in users)
        {
            Destroy(ctrl.gameObject);
        }
        users.Clear();

        foreach (UserInfo user in userInfo)
        {
            AddUserInfo(user);
        }
    }

    public void AddUserInfo(UserInfo userInfo)
    {
        GameObject userInfoPanel = Instantiate(userInfoPanelPrefab, transform);
        UserInfoPanelController ctrl = userInfoPanel.GetComponent<UserInfoPanelController>();
        users.Add(ctrl);

        ctrl.SetUserInfo(userInfo);
    }

    public void RemoveUserInfo(UserInfo userInfo)
    {
        UserInfoPanelController toRemove = null;
        foreach (UserInfoPanelController ctrl in users)
        {
            // Only the first panel with a matching id is removed; an unknown id does nothing.
            if(ctrl.GetUserInfo().id == userInfo.id)
            {
                toRemove = ctrl;
                break;
            }
        }
        if(toRemove != null)
        {
            users.Remove(toRemove);
            Destroy(toRemove.gameObject);
        }
    }
}
