/// <summary>
/// Serves as the base type that every event payload derives from.
/// </summary>
public abstract class EventData
{
    protected EventData()
	{

	}
}
