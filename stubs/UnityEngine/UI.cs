// Stand-in for Unity's engine: the UI components as plain holders of their state and events (see Object.cs).
// Nothing is laid out or drawn; Text measures itself roughly from its characters and font size.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public class CanvasRenderer : Component
    {
        Texture m_Texture;

        public void SetTexture(Texture texture) { m_Texture = texture; }
    }

    public struct UIVertex
    {
        public Vector3 position;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>Active in the scene and enabled.</summary>
        public virtual bool IsActive() { return live; }
    }

    /// <summary>The input hub: the one enabled in the scene is current. There is no pointer, so nothing is ever under it.</summary>
    public class EventSystem : UIBehaviour
    {
        GameObject m_CurrentSelected;

        public static EventSystem current { get; private set; }

        public bool IsPointerOverGameObject() { return false; }

        public bool IsPointerOverGameObject(int pointerId) { return false; }

        public void SetSelectedGameObject(GameObject selected) { m_CurrentSelected = selected; }

        /// <summary>
        /// When two EventSystems are enabled, the last one enabled becomes current here, and
        /// disabling it leaves null. Unity keeps a list of enabled EventSystems and falls back to
        /// another one.
        /// </summary>
        void OnEnable() { current = this; }

        void OnDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public CanvasRenderer canvasRenderer
        {
            get { CanvasRenderer r = GetComponent<CanvasRenderer>(); return r != null ? r : gameObject.AddComponent<CanvasRenderer>(); }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = string.Empty;
        int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        /// <summary>
        /// This is fixed at 1 here, whereas Unity derives it from the canvas scale factor and the
        /// font.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        /// <summary>Width of the longest line: a wide (CJK) character counts a font size, any other half of one.</summary>
        public float preferredWidth
        {
            get
            {
                float max = 0;
                foreach (string line in m_Text.Split('\n')) max = Math.Max(max, LineWidth(line));
                return max;
            }
        }

        /// <summary>Height of the lines, long ones wrapped at the width of the text's rectangle.</summary>
        public float preferredHeight
        {
            get
            {
                RectTransform rt = rectTransform;
                float room = rt != null ? rt.rect.width : 0;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                    lines += room > 0 ? Math.Max(1, (int)Math.Ceiling(LineWidth(line) / room)) : 1;
                // Unity measures height with the font's line metrics; here every line, wrapped or
                // not, is 1.15 font sizes high. With font 14, the text "ab\n兔子" in a 20-wide
                // rectangle gives 1 + 2 lines, so about 48.3.
                return lines * m_FontSize * 1.15f;
            }
        }

        float LineWidth(string line)
        {
            float w = 0;
            foreach (char c in line) w += c >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
            return w;
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        float m_FillAmount = 1;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Max(0, Math.Min(1, value)); } }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        /// <summary>Setting a new value fires onValueChanged.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }

        public class OnChangeEvent : UnityEvent<string> { }

        string m_Text = string.Empty;
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public Graphic placeholder { get; set; }

        /// <summary>Setting a new text fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Moves the caret to the end; there is no caret here.</summary>
        public void MoveTextEnd(bool shift) { }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// The position is stored on its own and never follows content or viewport. Unity instead
        /// computes it from where content sits and moves content when it is set.
        /// </summary>
        Vector2 m_Position = new Vector2(0, 1);
        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Scroll position, 0..1 on each axis; a new value fires onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return m_Position; }
            set
            {
                if (m_Position == value) return;
                m_Position = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set { normalizedPosition = new Vector2(value, m_Position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set { normalizedPosition = new Vector2(m_Position.x, value); }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode { get; set; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    /// <summary>The vertices of a UI mesh being built.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public int currentVertCount { get { return m_Vertices.Count; } }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Vertices);
        }

        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
    }
}
