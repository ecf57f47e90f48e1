/// <summary>
/// Told by its Zone when the zone's place in the run changes.
/// </summary>
public interface IZoneListener
{
    void SetLater();
    void SetNext();
    void SetCleared();
    void SetCurrent();
    void SetPast();
}
