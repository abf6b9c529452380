// The start: plays the Unity player's part for the game's scripts.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("host: nothing to start yet");
		return 0;
	}
}
