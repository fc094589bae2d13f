/// <summary>
/// Mission contract: an event analyzer with properties, a name and a success flag.
/// </summary>
public interface IMission : IEventAnalyzerCaveman
{
    MissionProperties Properties { get; set; }

    string Name { get; set; }
    bool Succeeded { get; set; }

}
