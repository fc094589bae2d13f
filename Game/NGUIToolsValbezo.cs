using UnityEngine;

/// <summary>
/// NGUI helpers of the game.
/// </summary>
public static class NGUIToolsValbezo
{
    /// <summary>
    /// The path of the component's object in the hierarchy, from its root: "root/child/.../name",
    /// which GameObject.Find accepts.
    /// </summary>
    public static string GetFullName(Component component)
    {
        Transform current = component.transform;
        string fullName = current.name;
        while (current.parent != null)
        {
            current = current.parent;
            fullName = current.name + "/" + fullName;
        }
        return fullName;
    }
}
