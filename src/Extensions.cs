using UnityEngine;

public static class Extensions
{
	/// <summary>
	/// Half-open range: min is included and max is excluded. So 0..Count tests a valid list index,
	/// e.g. 3 passes for Count 4 and 4 fails.
	/// </summary>
	public static bool IsBetween(this int value, int min, int max)
	{
		return (value >= min && value < max);
	}
}
