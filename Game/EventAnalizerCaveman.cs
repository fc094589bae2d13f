/*
 * Forms the base for event listeners. Registration with the event source is tied to subscribers:
 * the first handler added calls Register and turns Activated on, and removing the last one calls
 * Unregister and turns it off.
 */
using UnityEngine;

public abstract class EventAnalizerCaveman: IEventAnalyzerCaveman
{
    protected abstract void Register();
    protected abstract void Unregister();

    public EventAnalizerCaveman()
    {

    }
    
    protected event EventAnalyzerHandlerCaveman _handler;
    public event EventAnalyzerHandlerCaveman Handler
    {
        add
        {
            // Register runs before the first handler is stored, so the analyzer is hooked up by
            // the time it can receive data.
            if (_handler == null)
            {
                Register();
                Activated = true;
            }

            _handler += value;

        }

        remove
        {
            _handler -= value;

            // When no handler is left after a removal, the analyzer unregisters and stops
            // forwarding events.
            if (_handler == null)
            {
                Unregister();
                Activated = false;
            }
        }
    }

    public virtual void ReceiveEventData(EventData data)
    {
	    // Data arriving while the analyzer is inactive is dropped without calling any handler.
	    if(Activated){
			CallHandler(data);
		}
    }

    protected void CallHandler(EventData data)
    {
        if(_handler != null){
			_handler(this, data);
		}
    }
	
	public virtual void Init()
	{
		
	}

	public bool Activated { get; set; }
}
