// Stand-in for TextMesh Pro (TMPro): text components that hold their values, and font assets.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public partial class TMP_FontAsset : ScriptableObject
	{
		[SerializeField] Material m_Material;
		// A font asset always has its material (blank placeholder fonts get one named after the font).
		public Material material
		{
			get { return m_Material != null ? m_Material : (m_Material = new Material(Shader.Find("TextMeshPro/Distance Field")) { name = name + " Material" }); }
			set { m_Material = value; }
		}
	}

	public partial class TMP_Text : MaskableGraphic
	{
		public string text = "";
		public TMP_FontAsset font;
		public float fontSize = 36f;
		[SerializeField] Material m_sharedMaterial;

		// The font's material unless one is set.
		public Material fontSharedMaterial
		{
			get { return m_sharedMaterial != null ? m_sharedMaterial : font != null ? font.material : null; }
			set { m_sharedMaterial = value; }
		}

		// Plain layout: one line per line break, each fontSize high.
		public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize; } }
	}

	public partial class TextMeshProUGUI : TMP_Text { }
}
