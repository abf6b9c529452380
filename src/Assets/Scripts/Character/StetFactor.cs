/*
 * Per-level growth of the four base stats; each derived stat is a linear function of them at the
 * given level.
 */
using System;

// 레벨당 기본 능력치(Vit, Str, Dex, Int) 증가량. 나머지 능력치는 기본 능력치에서 계산한다.
[Serializable]
public class StetFactor {
	public float incVit;
	public float incStr;
	public float incDex;
	public float incInt;

	public StetFactor(StetFactor origin) {
		incVit		= origin.incVit;
		incStr		= origin.incStr;
		incDex		= origin.incDex;
		incInt		= origin.incInt;
	}

	public float getVit(int level)			{ return incVit * level; }
	public float getStr(int level)			{ return incStr * level; }
	public float getDex(int level)			{ return incDex * level; }
	public float getInt(int level)			{ return incInt * level; }

	/// <summary>
	/// Example: incVit 2 at level 10 gives Vit 20 and MaxHP 200, and PhysDef 20 by the same Vit.
	/// </summary>
	public float getMaxHP(int level)		{ return getVit(level) * 10.0f; }
	// 초당 최대 HP 대비 회복 비율
	public float getHPRegen(int level)		{ return incVit * 0.001f; }
	/// <summary>
	/// Example: incStr 3 at level 10 gives Str 30 and PhysAtk 60; MagAtk doubles Int the same way.
	/// </summary>
	public float getPhysAtk(int level)		{ return getStr(level) * 2.0f; }
	public float getPhysDef(int level)		{ return getVit(level); }
	public float getMagAtk(int level)		{ return getInt(level) * 2.0f; }
	public float getMagDef(int level)		{ return getInt(level); }
	// 회피, 치명, 명중은 레벨로 나누어 확률(%)이 된다.
	public float getPhysMiss(int level)		{ return getDex(level); }
	public float getPhysCrt(int level)		{ return getDex(level); }
	public float getPhysHitRate(int level)	{ return getDex(level); }
	public float getMagMiss(int level)		{ return getInt(level); }
	public float getMagCrt(int level)		{ return getInt(level); }
	public float getMagHitRate(int level)	{ return getInt(level); }
}
