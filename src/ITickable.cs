/// <summary>
/// Something its owner advances once per frame (or per step) by calling Tick.
/// </summary>
public interface ITickable
{
    void Tick();
}
