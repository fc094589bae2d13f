/// <summary>
/// Base for missions: it holds the name, difficulty, success flag and a MissionProperties object
/// that each subclass reads back as its own properties type. Init clears Succeeded after the base
/// reset.
/// </summary>
public abstract class Mission : EventCheckerCaveman, IEventAnalyzerCaveman, IMission
{
    protected Mission() : base() { }

    public MissionProperties Properties { get; set; }
    public string Name { get; set; }
    public bool Succeeded { get; set; }

    public override void Init()
    {
        base.Init();
        Succeeded = false;
    }

    public MissionManager.EMissionDifficulty Difficulty { get; set; }
}

public abstract class MissionProperties
{
    protected MissionProperties() { }

    public MissionManager.EMissionDifficulty Difficulty { get; set; }
}
