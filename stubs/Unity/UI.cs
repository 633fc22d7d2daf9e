// Stand-in for the Unity engine's UI: events, uGUI controls, TextMeshPro texts, input fields and
// dropdowns, pointer events. Controls keep their values and fire their events as Unity does;
// nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
    }

    [Serializable]
    public class UnityEvent<T>
    {
        List<UnityAction<T>> listeners = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) => listeners.Add(call);
        public void Invoke(T arg) { foreach (var l in listeners.ToArray()) l(arg); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public static Selectable current { get; private set; }
        public void Select() => current = this;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool on;
        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        /// <summary>Fires onValueChanged when the value changes, as Unity does.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get; set; } = 1;
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>
        /// Does nothing here, where Unity's fitter resizes the RectTransform to its content.
        /// </summary>
        public void SetLayoutVertical() { }
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public void SetText(string value) => text = value;
    }

    public class TextMeshProUGUI : TMP_Text
    {
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }
    }

    public class TMP_InputField : Selectable
    {
        public string text { get; set; } = "";
        public bool focused { get; private set; }
        public void ActivateInputField() => focused = true;
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        int selected;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; set; } = new UnityEvent<int>();
        public string captionText { get; private set; } = "";

        /// <summary>Held in the options' range; a change fires onValueChanged.</summary>
        public int value
        {
            get => selected;
            set
            {
                int v = Math.Max(0, Math.Min(value, options.Count - 1));
                if (v == selected) return;
                selected = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Leaves captionText as it was, unlike Unity, which refreshes the shown value after
        /// clearing.
        /// </summary>
        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }

        public void RefreshShownValue() => captionText = options.Count > selected ? options[selected].text : "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class Physics2DRaycaster : MonoBehaviour { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads at the end of the frame, with the builder the start registered.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.RequestLoad(sceneBuildIndex);
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
