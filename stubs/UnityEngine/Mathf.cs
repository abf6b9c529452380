// Stand-in for Unity's UnityEngine.Mathf: float arithmetic the scripts call.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
	}
}
