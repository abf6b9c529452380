/*
 * A component holding one default-built SkillEffect to edit on a GameObject.
 */
using UnityEngine;

public class SkillEffectSkin : MonoBehaviour
{
	public SkillEffect skillEffect = new SkillEffect();
}
