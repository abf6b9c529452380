// Stand-in for Unity's UnityEngine.EventSystems: EventSystem, pointer event data and the handler interfaces.
// Nothing is raycast headless: the host or a test calls the handlers (e.g. Button.OnPointerClick) itself.
namespace UnityEngine.EventSystems
{
	public partial class UIBehaviour : MonoBehaviour { }

	public partial class EventSystem : UIBehaviour
	{
		static EventSystem current_;
		// The scene's EventSystem; made on first use when the scene has none.
		public static EventSystem current
		{
			get { if (current_ == null) current_ = new GameObject("EventSystem").AddComponent<EventSystem>(); return current_; }
			set { current_ = value; }
		}
		public int pixelDragThreshold = 10;

		void OnEnable() { if (current_ == null) current_ = this; }
	}

	public partial class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public partial class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 delta;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
