using UnityEngine;

/// <summary>
/// Don't use to lock data changes on runtime!
///  Only cares about edit mode!
/// </summary>
[ExecuteInEditMode]
public class ReadOnlyCheck : MonoBehaviour
{
}
