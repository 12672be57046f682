// Stand-in for the engine's UI and event-system types (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.SocialPlatforms): state only.
namespace UnityEngine.UI {
	public sealed class Text : Behaviour {
		public string text = "";
	}
	public sealed class Image : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
	}
	public sealed class InputField : Behaviour {
		public string text = "";
		public bool isFocused;
		public int characterLimit;
	}
	public sealed class Slider : Behaviour {
		/// <summary>
		/// value is not clamped to minValue and maxValue here, unlike Unity's Slider, which clamps
		/// it.
		/// </summary>
		public float value, minValue, maxValue = 1f;
	}
}

namespace UnityEngine.EventSystems {
	public sealed class EventSystem : Behaviour { }
	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}
	public class PointerEventData : BaseEventData {
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}
}

namespace UnityEngine.SocialPlatforms {
	internal static class Unused { }
}
