/// <summary>
/// What an eatable is: food to catch, an obstacle, the wall that closes a level, or a coin.
/// </summary>
public enum EatableType
{
    GOOD,
    BAD,
    FINAL_WALL,
    CURRENCY
}
