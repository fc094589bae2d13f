using UnityEngine;

/// <summary>
/// Sits on a clipped UIPanel that lives inside a sliding (draggable) panel: keeps its own clip
/// range within the part of the sliding panel's clip range that it overlaps, so its content is not
/// drawn outside the sliding panel. Done each frame, and on demand with DoUpdate (e.g. during a
/// screen transition).
/// </summary>
public class UIPanelWithinSlidingPanelClippingController : MonoBehaviour
{
    private UIPanel _slidingPanel;

    // The panel's own clip range, as it was before it was first restricted.
    private Vector4 _ownClipRange;
    private bool _ownClipRangeKnown = false;

    public UIPanel SlidingPanel
    {
        get { return _slidingPanel; }
        set
        {
            _slidingPanel = value;
            DoUpdate();
        }
    }

    private UIPanel Panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    private void LateUpdate()
    {
        DoUpdate();
    }

    /// <summary>
    /// Sets the panel's clip range to its own clip range cut by the sliding panel's one (both in
    /// this panel's space). A size of 0 on an axis means no clipping on that axis.
    /// </summary>
    public void DoUpdate()
    {
        UIPanel panel = Panel;
        if (_slidingPanel == null || panel == null)
        {
            return;
        }

        if (!_ownClipRangeKnown)
        {
            _ownClipRange = panel.clipRange;
            _ownClipRangeKnown = true;
        }

        // Corners of the sliding panel's clip rectangle, brought into this panel's space.
        Vector4 sliding = _slidingPanel.clipRange;
        Matrix4x4 slidingToPanel = transform.worldToLocalMatrix * _slidingPanel.transform.localToWorldMatrix;
        Vector3 cornerA = slidingToPanel.MultiplyPoint(new Vector3(sliding.x - sliding.z * 0.5f, sliding.y - sliding.w * 0.5f, 0.0f));
        Vector3 cornerB = slidingToPanel.MultiplyPoint(new Vector3(sliding.x + sliding.z * 0.5f, sliding.y + sliding.w * 0.5f, 0.0f));

        float centerX, sizeX, centerY, sizeY;
        Cut(_ownClipRange.x, _ownClipRange.z, cornerA.x, cornerB.x, sliding.z, out centerX, out sizeX);
        Cut(_ownClipRange.y, _ownClipRange.w, cornerA.y, cornerB.y, sliding.w, out centerY, out sizeY);

        panel.clipRange = new Vector4(centerX, centerY, sizeX, sizeY);
    }

    // One axis: the own range (center, size) cut by the sliding range [a, b].
    private static void Cut(float ownCenter, float ownSize, float a, float b, float slidingSize, out float center, out float size)
    {
        if (slidingSize <= 0.0f)
        {
            center = ownCenter;
            size = ownSize;
            return;
        }

        float min = Mathf.Min(a, b);
        float max = Mathf.Max(a, b);
        if (ownSize > 0.0f)
        {
            min = Mathf.Max(min, ownCenter - ownSize * 0.5f);
            max = Mathf.Min(max, ownCenter + ownSize * 0.5f);
        }

        // When nothing is left, an empty range at the nearest edge (a size of 0 would mean no clip).
        if (max <= min)
        {
            center = min;
            size = 0.001f;
            return;
        }
        center = (min + max) * 0.5f;
        size = max - min;
    }
}
