using UnityEngine;

public static class CommonMath
{
	// probability(%) 확률로 true
	public static bool RandomIsUnderProbability(float probability)
	{
		return Random.Range(0f, 100f) < probability;
	}

	// probability(%) 확률에 들지 못하면 true
	public static bool RandomIsOverProbability(float probability)
	{
		return !RandomIsUnderProbability(probability);
	}

	// "E5233E" 또는 "#E5233E" → Color
	public static Color HexToColor(string hex)
	{
		int rgb = System.Convert.ToInt32(hex.TrimStart('#'), 16);
		return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f);
	}
}
