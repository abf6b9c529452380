/*
 * Stat table with three arrays indexed by StetType: base values, flat adjustments and percent
 * adjustments, where the adjusters only accumulate.
 */
using System;

// 능력치 표. 기본값에 장비/효과의 수치 보정과 비율(%) 보정을 더한다.
public class Stet
{
	public enum StetType	:int	{ Vit, Str, Dex, Int, MaxHP, HPRegen, PhysAtk, PhysDef, MagAtk, MagDef,
									  PhysMiss, PhysCrt, PhysHitRate, MagMiss, MagCrt, MagHitRate, Endure, Block, PhysPen, MagPen }

	/// <summary>
	/// The arrays are sized by the enum's member count, so the casts in the methods need StetType
	/// values to run 0, 1, 2 without gaps.
	/// </summary>
	static readonly int count = Enum.GetValues(typeof(StetType)).Length;

	float[] values			= new float[count];
	float[] adjustValues	= new float[count];
	float[] adjustRates		= new float[count];

	public void SetValue(StetType type, float value) {
		values[(int)type] = value;
	}

	public float GetValue(StetType type) {
		return values[(int)type];
	}

	public float GetAdjustValue(StetType type) {
		int i = (int)type;
		// Example: base 50, flat +10 and rate +20 give (50 + 10) * 120 * 0.01 = 72.
		return (values[i] + adjustValues[i]) * (100.0f + adjustRates[i]) * 0.01f;
	}

	public void AdjustStetValue(StetType type, float value) {
		adjustValues[(int)type] += value;
	}

	public void AdjustStetRate(StetType type, float rate) {
		adjustRates[(int)type] += rate;
	}
}
