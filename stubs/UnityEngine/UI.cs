// Stand-in for the Unity engine: UI components and event data; they hold their state, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, delta;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        internal Color rendererColor = Color.white;
        CanvasRenderer view;
        public CanvasRenderer canvasRenderer => view ??= new CanvasRenderer(this);
        public RectTransform rectTransform => transform as RectTransform;
        // Nothing is animated: the target alpha is taken at once.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text = "";
        public int caretWidth = 1;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        int current;
        public List<OptionData> options = new List<OptionData>();
        /// <summary>
        /// Setting value only stores it, clamped to the options when there are any; Unity's
        /// Dropdown also invokes onValueChanged, which this stub lacks.
        /// </summary>
        public int value
        {
            get => current;
            set => current = options.Count == 0 ? value : Mathf.Clamp(value, 0, options.Count - 1);
        }
        public void ClearOptions() { options.Clear(); current = 0; }
        public void AddOptions(List<string> list) { foreach (string s in list) options.Add(new OptionData(s)); }
    }

    public class Slider : Selectable
    {
        float current;
        public float minValue = 0f, maxValue = 1f;
        /// <summary>
        /// Likewise no onValueChanged fires and there is no wholeNumbers rounding.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class Shadow : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}
