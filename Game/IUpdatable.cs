/// <summary>
/// Contract for objects offering a parameterless Update method to call.
/// </summary>
public interface IUpdatable
{
    void Update();
}
