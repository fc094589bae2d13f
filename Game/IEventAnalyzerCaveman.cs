/// <summary>
/// Contract for an analyzer that is initialized, receives EventData, and raises Handler passing
/// itself.
/// </summary>
public delegate void EventAnalyzerHandlerCaveman(IEventAnalyzerCaveman analizer, EventData data);
public interface IEventAnalyzerCaveman
{
	event EventAnalyzerHandlerCaveman Handler;
	void Init();
	bool Activated { get; set; }
	void ReceiveEventData(EventData eventData);
}
