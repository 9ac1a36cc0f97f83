using System;

/// <summary>
/// Simple statistics over arrays of values.
/// </summary>
static class ArrayStatistics
{
	#region Статистические расчёты

	public static double Rms(double[] values)
	{
		double sum = 0;
		for (int index = 0; index < values.Length; index++)
		{
			sum += values[index] * values[index];
		}
		// An empty array gives 0/0, which is NaN.
		return System.Math.Sqrt(sum / values.Length);
	}


	/// <summary>
	/// Finds the smalles element of array of values.
	/// </summary>
	public static double Minimum(double[] values)
	{
		// An empty array throws IndexOutOfRangeException, and so does Maximum.
		double result = values[0];
		for (int index = 1; index < values.Length; index++)
		{
			if (values[index] < result)
			{
				result = values[index];
			}
		}
		return result;
	}


	/// <summary>
	/// Finds the greatest element of array of values.
	/// </summary>
	public static double Maximum(double[] values)
	{
		double result = values[0];
		for (int index = 1; index < values.Length; index++)
		{
			if (values[index] > result)
			{
				result = values[index];
			}
		}
		return result;
	}


	public static double Clamp(double value, double min, double max)
	{
		// The min check comes first. If min > max, any value below min returns min.
		if (value < min)
		{
			return min;
		}
		if (value > max)
		{
			return max;
		}
		return value;
	}
	#endregion
}
