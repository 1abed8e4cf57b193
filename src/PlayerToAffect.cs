/// <summary>
/// Which player a line or an effect belongs to; any other value than Player01 or Player02 is
/// read as both.
/// </summary>
public enum PlayerToAffect
{
    Player01,
    Player02,
    Both
}
