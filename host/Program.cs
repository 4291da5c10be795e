// The start: does the engine's part of running the game (see README).
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
