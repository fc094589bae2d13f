/*
 * Adds a filter in front of the handler, so data reaches subscribers only when Check accepts it.
 */
using UnityEngine;

public abstract class EventCheckerCaveman: EventAnalizerCaveman {

    protected abstract bool Check(EventData evtData);
    protected EventCheckerCaveman()
	{

	}

    public override void ReceiveEventData(EventData data)
    {
        if(Activated && Check(data))
			CallHandler(data);
    }
}
