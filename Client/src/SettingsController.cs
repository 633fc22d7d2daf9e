/*
 * Fills the settings dialog from graphics packs, localizations, available screen sizes and saved
 * PlayerPrefs in Show, and Apply writes the choices back. Apply loads a changed graphics pack,
 * applies resolution and fullscreen, switches language and refreshes LocalizedText objects.
 * Graphics dropdown index 0 is "Default" and index i maps to graphicsList[i-1]. The resolution
 * index points into the list built once in Awake.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
	/// <summary>
	/// Holds only width and height, shadowing UnityEngine.Resolution, so refresh rates are dropped.
	/// </summary>
	private class Resolution
	{
		public int width;
		public int height;
	}

	public TMP_Dropdown graphicsDropdown;
	public TMP_Dropdown languageDropdown;
	public TMP_Dropdown resolutionDropdown;
	public Toggle fullscreenToggle;

	private List<Resolution> resolutions;
	private void Awake()
	{
		resolutions = new List<Resolution>();
		int width = 0;
		int height = 0;
		foreach (var resolution in UnityEngine.Screen.resolutions)
		{
			Resolution entry = new Resolution()
			{
				width = resolution.width,
				height = resolution.height
			};
			// Screen.resolutions lists one size once per refresh rate, and comparing only with the
			// previous entry drops adjacent repeats, so 1920×1080 at 60 and 144 Hz becomes one
			// entry.
			if (entry.width != width || entry.height != height)
			{
				width = entry.width;
				height = entry.height;
				resolutions.Add(entry);
			}
		}
	}

	public void Show()
	{
		//graphics
		graphicsDropdown.ClearOptions();
		graphicsDropdown.options.Add(new TMP_Dropdown.OptionData()
		{
			text = "Default"
		});
		foreach (string item in StreamingAssetsManager.graphicsList)
		{
			this.graphicsDropdown.options.Add(new TMP_Dropdown.OptionData()
			{
				text = item
			});
		}

		string graphics = PlayerPrefs.GetString("graphics", null);
		if (graphics != null && graphics.Length > 0)
		{
			// Adding 1 skips "Default"; an unknown saved name gives IndexOf -1, which becomes 0
			// and so shows Default.
			graphicsDropdown.value = StreamingAssetsManager.graphicsList.IndexOf(graphics) + 1;
		}
		else
		{
			graphicsDropdown.value = 0;
		}
		graphicsDropdown.RefreshShownValue();

		//language
		languageDropdown.ClearOptions();
		foreach (string item in LocalizationManager.instance.GetLocalizaionsNames())
		{
			this.languageDropdown.options.Add(new TMP_Dropdown.OptionData()
			{
				text = item
			});
		}

		string language = PlayerPrefs.GetString("language", null);
		if (language != null && language.Length > 0)
		{
			// The manager's id is used directly as the dropdown index, matching the order of
			// GetLocalizaionsNames.
			languageDropdown.value = LocalizationManager.instance.GetLocalizaionId(language);
		}
		else
		{
			languageDropdown.value = 0;
		}
		languageDropdown.RefreshShownValue();

		//resolution
		resolutionDropdown.ClearOptions();
		foreach (var resolution in resolutions)
		{
			resolutionDropdown.options.Add(new TMP_Dropdown.OptionData()
			{
				text = String.Format("{0} x {1}", resolution.width, resolution.height)
			});
		}
		// The saved index is used as-is against this device's resolution list.
		resolutionDropdown.value = PlayerPrefs.GetInt("resolution", 0);
		resolutionDropdown.RefreshShownValue();
		fullscreenToggle.isOn = PlayerPrefs.GetInt("fullscreen", 0) > 0;
	}

	public void Apply()
	{
		//graphics
		if (this.graphicsDropdown.value > 0)
		{
			// Subtracting 1 undoes the "Default" offset used in Show.
			string graphicsValue = StreamingAssetsManager.graphicsList[graphicsDropdown.value - 1];
			if (!graphicsValue.Equals(PlayerPrefs.GetString("graphics", null)))
			{
				PlayerPrefs.SetString("graphics", graphicsValue);
				StreamingAssetsManager.Load(graphicsValue);
			}
		}
		else
		{
			if (PlayerPrefs.GetString("graphics", null) != null)
			{
				// Picking Default stores and loads "default".
				PlayerPrefs.SetString("graphics", "default");
				StreamingAssetsManager.Load("default");
			}
		}

		//resolution
		if (Screen.fullScreen || fullscreenToggle.isOn)
		{
			Screen.SetResolution(resolutions[resolutionDropdown.value].width, resolutions[resolutionDropdown.value].height, fullscreenToggle.isOn);
		}

		PlayerPrefs.SetInt("resolution", resolutionDropdown.value);
		PlayerPrefs.SetInt("fullscreen", fullscreenToggle.isOn ? 1 : 0);

		//language
		if (!LocalizationManager.instance.IsCurrentLoc(languageDropdown.value))
		{
			LocalizationManager.instance.SetLocatization(languageDropdown.value);
			{
				// FindObjectsOfType returns only active objects, so inactive texts are not
				// refreshed here.
				var localizedTexts = GameObject.FindObjectsOfType<LocalizedText>();
				foreach (var item in localizedTexts)
				{
					item.SetLocText();
				}
			}
		}
	}
}
