// Stand-in for Unity's UnityEngine.Events and UnityEngine.UI, TextMeshPro (TMPro) and URP's 2D light: the controls keep their values;
// the typed commands press, type and select (Engine.Run).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction call in calls.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Text : Behaviour { public string text = ""; }
    public class InputField : Behaviour { public string text = ""; }
    public class RawImage : Behaviour { public Texture texture; }
}

namespace TMPro
{
    public class TMP_Text : Behaviour { public string text = ""; }
    public class TextMeshProUGUI : TMP_Text { }
    public class TMP_InputField : Behaviour { public string text = ""; }

    public class TMP_Dropdown : Behaviour
    {
        public class OptionData { public string text; }
        /// <summary>
        /// A plain field: setting it neither clamps to the options nor raises onValueChanged, as
        /// TMP_Dropdown's setter does.
        /// </summary>
        public int value;
        public List<OptionData> options = new List<OptionData>();
        public void AddOptions(List<string> texts) => options.AddRange(texts.Select(t => new OptionData { text = t }));
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour { }
}
