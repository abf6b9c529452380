// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RawImage, Text): components that hold their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Graphic : UIBehaviour
	{
		static Material defaultGraphicMaterial_;
		public static Material defaultGraphicMaterial { get { return defaultGraphicMaterial_ ?? (defaultGraphicMaterial_ = new Material(Shader.Find("UI/Default"))); } }

		public Color color = Color.white;
		[SerializeField] Material m_Material;
		// Without its own material a graphic shares the default one, as in Unity.
		public Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public partial class MaskableGraphic : Graphic { }

	public partial class Image : MaskableGraphic
	{
		public enum OriginHorizontal { Left, Right }

		public Sprite sprite;
		public int fillOrigin;
		[SerializeField] float m_FillAmount = 1f;
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public partial class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	public partial class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
	}
}
