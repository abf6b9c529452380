// Stand-in for Unity's UnityEngine.UI.ScrollRect: holds its content.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}
