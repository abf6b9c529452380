/*
 * Holds a single instance field capping hearts at ten.
 */
using UnityEngine;

namespace Server
{
	public sealed class Constant
	{
		public int HEART_MAX = 10;



		//Constructor
		public Constant()
		{
		}


	}
}
