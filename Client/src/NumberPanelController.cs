/*
 * Drives one lobby setting shown either as a number field with add and subtract buttons or as a
 * toggle. AddNumber and SubNumber step the value by changeValue, clamp it to the range and send an
 * ADD or SUB setting event when the step stayed in range; SetValue, ResetValue and Load only
 * update the display. Save and Load keep the value in PlayerPrefs under a key built from the
 * setting type.
 */
using SymeRix.Event.Game;
using UnityEngine;
using UnityEngine.UI;

public class NumberPanelController : MonoBehaviour
{
    //Settings
    public bool toggleType;
    /// <summary>
    /// When false, steps change only the local value and send nothing.
    /// </summary>
    public bool sendSettings = true;

    public int defaultValue;
    public int value;
    public int minimum;
    public int maximum;
    public int changeValue = 1;

    //Prefab variables
    public TMPro.TMP_InputField inputField;
    public Toggle toggle;
    public GameObject addButton;
    public GameObject subButtom;

    public SymeRix.Event.Game.Settings settingType;

    public void SetValue(int value)
    {
        this.value = value;
        if(toggleType)
        {
            toggle.isOn = value > 0;
        }
        else
        {
            inputField.text = "" + value;
        }
    }

    public void ResetValue()
    {
        value = defaultValue;
        if (toggleType)
        {
            toggle.isOn = value > 0;
        }
        else
        {
            inputField.text = "" + value;
        }
    }

    //With start, we could do it multiple times
    public void Start()
    {
        value = defaultValue;
        if (toggleType)
        {
            toggle.isOn = value > 0;
        }
        else
        {
            inputField.text = "" + value;
        }
    }
    public void AddNumber()
    {
        value += changeValue;

        // Example: with value 4, maximum 5 and step 1 the value becomes 5 and the event is sent;
        // one more press reaches 6, is clamped back to 5 and sends nothing.
        if (value > maximum)
        {
            value = maximum;
        }
        else if(sendSettings)
        {
            ClientController.getClientController().Send(SymeRix.Event.GameEvent.Type.LOBBY_EVENT, SymeRix.Event.GameEvent.LobbyEventType.GAME_SETTING_ONE, new OneGameSetting() { settings = settingType, settingsOption = SettingsOption.ADD});
        }

        if (toggleType)
        {
            toggle.isOn = value > 0;
        }
        else
        {
            inputField.text = "" + value;
        }
    }

    public void SubNumber()
    {
        value -= changeValue;
        if (value < minimum)
        {
            value = minimum;
        }
        else if (sendSettings)
        {
            ClientController.getClientController().Send(SymeRix.Event.GameEvent.Type.LOBBY_EVENT, SymeRix.Event.GameEvent.LobbyEventType.GAME_SETTING_ONE, new OneGameSetting() { settings = settingType, settingsOption = SettingsOption.SUB });
        }

        if (toggleType)
        {
            toggle.isOn = value > 0;
        }
        else
        {
            inputField.text = "" + value;
        }
    }

    public void BoolChange()
    {
        // In toggle mode the toggle's new state decides the direction, so turning it on adds
        // changeValue and turning it off subtracts it.
        if (toggle.isOn)
        {
            AddNumber();
        }
        else
        {
            SubNumber();
        }
    }

    public void Enable(bool enable)
    {
        if(toggleType)
        {
            toggle.interactable = enable;
        }
        else
        {
            addButton.SetActive(enable);
            subButtom.SetActive(enable);
        }
    }

    public void Save()
    {
        // Example: a setting type of 3 is stored under the key SETTINGS3.
        PlayerPrefs.SetInt("SETTINGS" + (byte)settingType, value);
    }

    public void Load()
    {
        // The current value is the fallback when nothing was saved under this key.
        SetValue(PlayerPrefs.GetInt("SETTINGS" + (byte)settingType, value));
    }
}
