// Stand-in for the Unity engine's UI components and events: they hold what the scripts set; the host reads them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);

        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }

        internal UnityEvent Copy() => new UnityEvent { calls = new List<UnityAction>(calls) };
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class RawImage : Component
    {
        public Texture texture;
    }

    public class Slider : Component
    {
        /// <summary>
        /// Unity's Slider.value is clamped to minValue and maxValue when set. This field takes any
        /// value.
        /// </summary>
        public float value;
        public float minValue;
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();

        internal override Component CopyFor(GameObject owner)
        {
            var copy = (Button)base.CopyFor(owner);
            copy.onClick = onClick.Copy();
            return copy;
        }
    }
}
