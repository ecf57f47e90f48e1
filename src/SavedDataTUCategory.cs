/// <summary>
/// Categories of the counters kept in SavedData.inventory.
/// </summary>
public enum SavedDataTUCategory
{
    CURRENCY,
    BEST_SCORE_DEFAULT,
    NO_AD,
    PLAYER_LEVEL
}
