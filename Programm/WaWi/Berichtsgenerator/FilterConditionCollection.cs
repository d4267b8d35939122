using System.Collections.Generic;

namespace WaWi.Berichtsgenerator;

/// <summary>
/// Klasse, welche eine Liste an FilterConditions enthält
/// </summary>
public class FilterConditionCollection : List<FilterCondition>
{
	/// <summary>
	/// Copies the given conditions into a new list.
	/// </summary>
	public FilterConditionCollection(IList<FilterCondition> List) : base(List)
	{
	}
}
