/// <summary>
/// Plain float triple used to store Vector3 values in serializable save data.
/// </summary>
[System.Serializable]
public class Vector3Serializable
{
	public float x;
	public float y;
	public float z;
}
