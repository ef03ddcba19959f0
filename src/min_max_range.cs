using PropertyAttribute = UnityEngine.PropertyAttribute;

/// <summary>
/// Carries the inspector's limits for a range value, from minLimit to maxLimit.
/// </summary>
public class MinMaxRangeAttribute : PropertyAttribute
{
	public float minLimit = 0;
	public float maxLimit = 0;

	public MinMaxRangeAttribute (float minLimit, float maxLimit)
	{
		this.minLimit = minLimit;
		this.maxLimit = maxLimit;
	}
}

[System.Serializable]
public class MinMaxRange
{
	/// <summary>
	/// The chosen range, from rangeStart to rangeEnd.
	/// </summary>
	public float rangeStart;
	public float rangeEnd;
}
