/*
 * A projectile's curve: a 2D function of the abscissa t drawn in the vertical plane through the
 * start and end points. t = 0 is the start, t = 1 the end, and the height over the straight line
 * is the parabola 4 h t (1 - t), h being the first control parameter (0 when none is given): it is
 * h at t = 0.5 and goes below the line after t = 1. InitForProjectile answers the start, hit and
 * end abscissas (0, 1, 2): the projectile goes on past the target until t = 2.
 */
using UnityEngine;

public class Abstract2DFunction : MonoBehaviour
{
    private Vector3 _start = Vector3.zero;
    private Vector3 _end = Vector3.zero;
    private float _height = 0.0f;

    public Vector3 InitForProjectile(Vector3 start, Vector3 end, float[] controlParameters)
    {
        _start = start;
        _end = end;
        _height = (controlParameters != null && controlParameters.Length > 0) ? controlParameters[0] : 0.0f;

        return new Vector3(0.0f, 1.0f, 2.0f);
    }

    public Vector3 GetPosition(float t)
    {
        return _start + (_end - _start) * t + Vector3.up * (4.0f * _height * t * (1.0f - t));
    }
}
