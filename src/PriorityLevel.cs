/// <summary>
/// Ordered from lowest to highest, so hasPriorityOver can compare the values.
/// </summary>
public enum PriorityLevel
{
    Low,
    Normal,
    High
}
