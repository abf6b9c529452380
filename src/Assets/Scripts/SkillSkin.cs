using UnityEngine;
using System.Collections.Generic;

public class SkillSkin : MonoBehaviour
{
	// 아이템 이펙트를 활용하여 이펙트 리스트를 만들어야 하므로
	// 직접 SkillInfo를 초기화하지 않도록 한다.
	public SkillInfo skillInfo;

	/// <summary>
	/// Replaces the list with every SkillEffectSkin on this GameObject, in component order; it
	/// holds those instances themselves, not copies.
	/// </summary>
	public void InitializeEffectList()
	{
		SkillEffectSkin[] skillEffectSkins = this.GetComponents<SkillEffectSkin>();
		
		skillInfo.cSkillEffectList = new List<SkillEffect>();
		
		foreach( SkillEffectSkin skillEffectSkin in skillEffectSkins)
		{
			skillInfo.cSkillEffectList.Add(skillEffectSkin.skillEffect);
		}
	}
}
