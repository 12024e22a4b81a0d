/*
 * Shares one time-seeded Random to give integers below a bound and booleans that are true one time
 * in n.
 */
using System;

public static class Randoms
{
	private static Random random = new Random(DateTime.Now.Millisecond);

	public static bool NextBoolean
	{
		get { return NextOneFrom(2); }
	}

	public static int NextExclude(int maxExc)
	{
		return random.Next(maxExc);
	}

	public static bool NextOneFrom(int inFrom)
	{
		return NextExclude(inFrom) == 0;
	}
}
