/*
 * Switches between tab panels: Select shows panels[id], hides the previous panel, disables the
 * chosen button and re-enables the one before, so the buttons and panels lists must line up index
 * by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelSelector : MonoBehaviour
{
    public List<Button> buttons;
    public List<GameObject> panels;

    public Button selectedButon;
    public GameObject selectedPanel;

    void Start()
    {
        if(buttons.Count != panels.Count)
        {
            Debug.LogError("Panels and buttons are not same size!");
        }
    }

    public void Select(int id)
    {
        if(selectedButon != null)
            selectedButon.interactable = true;

        if(selectedPanel != null)
            selectedPanel.SetActive(false);

        selectedButon = buttons[id];
        selectedPanel = panels[id];

        selectedButon.interactable = false;
        selectedPanel.SetActive(true);
    }
}
