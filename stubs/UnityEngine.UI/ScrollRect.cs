// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its content; a drag on it moves the content by the drag's delta
// (along the axes it scrolls).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour, IDragHandler
	{
		public RectTransform content;
		public bool horizontal = true, vertical = true;

		public void OnDrag(PointerEventData eventData)
		{
			if (content != null) content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
		}
	}
}
