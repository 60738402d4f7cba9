// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, TextMesh Pro),
// its events with the calls a scene wires into them, and its VR settings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Calls wired in a scene (target object, method name, fixed arguments) and listeners
    /// added at run time. A wired call with no fixed argument receives the event's own value.</summary>
    public abstract class UnityEventBase
    {
        internal class Call { public Object target; public string method; public object[] args; }
        internal readonly List<Call> calls = new List<Call>();

        public void AddPersistentListener(Object target, string method, params object[] args)
        {
            calls.Add(new Call { target = target, method = method, args = args.Length == 0 ? null : args });
        }

        internal UnityEventBase CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Call c in calls)
                copy.calls.Add(new Call { target = (Object)remap(c.target), method = c.method, args = c.args == null ? null : c.args.Select(remap).ToArray() });
            return copy;
        }

        protected void InvokeCalls(object[] dynamicArgs)
        {
            foreach (Call c in calls.ToArray())
            {
                if (!c.target) continue;
                object[] args = c.args ?? dynamicArgs;
                MethodInfo m = Engine.Find(c.target.GetType(), c.method, args.Length) ?? Engine.Find(c.target.GetType(), c.method, 0);
                if (m.GetParameters().Length == 0) args = new object[0];
                // A wired call that throws is caught and logged here, and the later calls still
                // run. In Unity, the exception leaves Invoke and the remaining calls are skipped.
                try { m.Invoke(c.target, args); }
                catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke()
        {
            InvokeCalls(new object[0]);
            foreach (UnityAction a in listeners.ToArray()) Engine.Guard(() => a());
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokeCalls(new object[] { arg0 });
            foreach (UnityAction<T0> a in listeners.ToArray()) Engine.Guard(() => a(arg0));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Material m_Material;
        public Color color = Color.white;
        public bool raycastTarget = true;
        public virtual Material material
        {
            // In this stub, each graphic without a material creates its own new default material.
            // In Unity, all such graphics share one default UI material.
            get { return m_Material ?? (m_Material = new Material("Default UI Material")); }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        float m_Fill = 1f;
        public Sprite sprite;
        public float fillAmount { get { return m_Fill; } set { m_Fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Selectable : Behaviour { public bool interactable = true; }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Turning a grouped toggle on turns the others of its group off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                    foreach (Toggle t in group.Toggles()) if (t != this) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal IEnumerable<Toggle> Toggles()
        {
            return Engine.objects.SelectMany(g => g.GetComponents<Toggle>()).Where(t => t.group == this).ToList();
        }
        public void SetAllTogglesOff() { foreach (Toggle t in Toggles()) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float m_Value;
        public float minValue = 0f, maxValue = 1f;
        public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventSystem : Behaviour { }

    /// <summary>The pointer events a scene wires on an object: the gaze pointer's enter and exit, a
    /// slider's press and release.</summary>
    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        public void Fire(EventTriggerType type)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == type) e.callback.Invoke(new BaseEventData());
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic { public string text = ""; }
    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.VR
{
    public static class VRSettings
    {
        static string device = "";
        static bool on;

        public static string loadedDeviceName { get { return device; } }

        /// <summary>Takes effect on the next frame, as on a phone.</summary>
        public static void LoadDeviceByName(string deviceName)
        {
            Engine.Later(() =>
            {
                device = deviceName;
                Debug.Log("[VR] device loaded: " + (deviceName == "" ? "None" : deviceName));
            });
        }

        public static bool enabled
        {
            get { return on; }
            set
            {
                if (on != value) Debug.Log("[VR] " + (value ? "enabled" : "disabled"));
                on = value;
            }
        }

        internal static void Reset() { device = ""; on = false; }
    }

    public static class InputTracking
    {
        /// <summary>
        /// In this stub, recentring only writes a log line. Unity resets the tracked origin to the
        /// headset's current position and orientation.
        /// </summary>
        public static void Recenter() { Debug.Log("[VR] tracking recentred"); }
    }
}
