// Stand-in for Unity's UI packages (not Unity's code): UnityEvent, uGUI's Button, Slider and Text, and
// TextMeshPro's texts, input field and dropdown, as plain values and events. Nothing is drawn; the start prints them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void Invoke() => calls.ToList().ForEach(c => c());
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void Invoke(T0 arg0) => calls.ToList().ForEach(c => c(arg0));
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
    }

    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        public UnityEvent<float> onValueChanged = new();
        float m_Value;

        /// <summary>Clamped to the range; a change calls onValueChanged.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                var v = Math.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>Only so that the namespace exists for the scripts' using directives.</summary>
    public class VisualElement { }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
        public Material fontMaterial = new();
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }

    public static class ShaderUtilities
    {
        public static readonly int ID_OutlineWidth = Animator.StringToHash("_OutlineWidth");
        public static readonly int ID_OutlineColor = Animator.StringToHash("_OutlineColor");
    }
}
