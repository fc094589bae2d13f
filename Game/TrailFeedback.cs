/*
 * The trail drawn on the ground between the start of a slide and the finger. Move lays it from
 * 'from' toward 'to', cut to maxLength: the object goes to the middle, turns its forward axis along
 * the trail and stretches its local z scale to the trail's length (the art spans one unit along z).
 * It answers the end point (x, y, z) and the trail's length (w). SetColor tints its renderers.
 */
using UnityEngine;

public class TrailFeedback : MonoBehaviour
{
    public Vector4 Move(Vector3 from, Vector3 to, float maxLength)
    {
        Vector3 direction = to - from;
        float length = direction.magnitude;
        if (length > maxLength)
        {
            direction = direction * (Mathf.Max(maxLength, 0.0f) / length);
            length = Mathf.Max(maxLength, 0.0f);
        }
        Vector3 end = from + direction;

        transform.position = (from + end) * 0.5f;
        if (length > 0.0f)
        {
            transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(scale.x, scale.y, length);

        return new Vector4(end.x, end.y, end.z, length);
    }

    public void SetColor(Color color)
    {
        foreach (Renderer trailRenderer in GetComponentsInChildren<Renderer>())
        {
            trailRenderer.material.color = color;
        }
    }
}
