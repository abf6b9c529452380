// Stand-in for Unity's Canvas and CanvasGroup (namespace UnityEngine, UI module): hold their values.
namespace UnityEngine
{
	public partial class Canvas : Behaviour { }

	public partial class CanvasGroup : Behaviour
	{
		public bool blocksRaycasts = true;
	}
}
