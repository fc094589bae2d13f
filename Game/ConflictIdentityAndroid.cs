/// <summary>
/// Carries the plugin's conflict version token that is needed to resolve a save conflict.
/// </summary>
public class ConflictIdentityAndroid : Valbezo.AConflictIdentity
{
    public string conflictToken;

    public ConflictIdentityAndroid (string token)
    {
        this.conflictToken = token;
    }
}
