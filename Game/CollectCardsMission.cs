/*
 * A mission that succeeds once enough card-collection events have arrived. After Register hooks it
 * into EventManagerCaveman, each event passed to Check adds one to the count, gives
 * EventOnNewCollectCard listeners the new total, and reports success when the total reaches
 * NbCard. Init restarts the count at zero.
 */
using System;

public class CollectCardsMission : Mission
{
    private int _collectCount;

    public Action<CollectCardsMission, int> EventOnNewCollectCard;

    public CollectCardsMission() : base()
    {
        _collectCount = 0;
    }

    public CollectCardsMissionProperties CollectCardsProperties { get { return Properties as CollectCardsMissionProperties; } set { Properties = value; } }

    public int CollectCount { get { return _collectCount; } }

    protected override void Register()
    {
        EventManagerCaveman.Instance.RegisterCollectCardAnalizer(this);
    }

    protected override void Unregister()
    {
        EventManagerCaveman.Instance.UnregisterCollectCardAnalizer(this);
    }

    protected override bool Check(EventData ed)
    {
        var data = ed as CollectCardEventData;
        _collectCount++;

        if (EventOnNewCollectCard != null)
        {
            EventOnNewCollectCard(this, _collectCount);
        }

        // Every event counts as one card, whatever it contains. With NbCard 3, the third event
        // returns true.
        return _collectCount >= CollectCardsProperties.NbCard;
    }

    public override void Init()
    {
        base.Init();
        _collectCount = 0;
    }

    public class CollectCardsMissionProperties : MissionProperties
    {
        public int NbCard;
    }
}
