// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Button, Toggle). A click is
// OnPointerClick, which the host or a test calls; it acts only on an interactable, active, enabled control.
// As Unity's, a Selectable takes the pointer down and up itself: they go no further up.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		// Unity's show the control pressed and released, which nothing draws here.
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		// The target graphic as an Image; without one, the Image on the control's own object (as the editor sets it up).
		public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }
		// A CanvasGroup above that lets no touch through shuts the control too.
		public bool IsInteractable()
		{
			foreach (var g in GetComponentsInParent<CanvasGroup>()) if (!g.blocksRaycasts) return false;
			return interactable && isActiveAndEnabled;
		}
	}

	public partial class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public partial class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
	}

	public partial class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public partial class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn != value) { m_IsOn = value; onValueChanged.Invoke(value); } }
		}

		public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
	}
}
