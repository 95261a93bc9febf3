/// <summary>
/// Marks a timed event.
/// </summary>
public interface ITimer
{
}
