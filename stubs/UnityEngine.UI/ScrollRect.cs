// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its content; a drag on it moves the content by the drag's delta.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IDragHandler
	{
		public RectTransform content;

		public void OnDrag(PointerEventData eventData)
		{
			if (content != null) content.anchoredPosition += eventData.delta;
		}
	}
}
