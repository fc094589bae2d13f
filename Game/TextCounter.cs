/*
 * Animates a UILabel from a start integer to a target over a given time. StartCounting sets the
 * range, the speed and an optional formatter, and Update then advances the value every frame. The
 * label turns green once the running value passes a threshold. EndTextCounting fires once, when
 * the value reaches the target. If the target is below the start, the first Update ends the count
 * at once, because the start already meets the end test.
 */
using UnityEngine;

public class TextCounter : MonoBehaviour
{

    public class TimeFormatter : IIntegerFormatter
    {
        public string Format(int iValue)
        {
            // The seconds are padded to two digits and the minutes are not: 125 gives "2:05", and
            // 59 gives "0:59".
            string sSeconds = (iValue % 60 < 10) ? "0" + (iValue % 60).ToString() : (iValue % 60).ToString();
            return (iValue / 60).ToString() + ":" + sSeconds;
        }
    }

    public class PercentageFormatter : IIntegerFormatter
    {
        public string Format(int iValue)
        {
            // Values are clamped before formatting, so 130 shows "100 %" and -5 shows "0 %".
            return Mathf.Clamp(iValue, 0, 100) + " %";
        }
    }

    public class PrefixSuffixFormatter : IIntegerFormatter
    {
        #region Member Attributes
        string _prefix = string.Empty;
        string _suffix = string.Empty;
        #endregion

        public PrefixSuffixFormatter(string prefix, string suffix)
        {
            _prefix = prefix;
            _suffix = suffix;
        }

        #region Properties
        public string Prefix
        {
            get { return _prefix; }
            set { _prefix = value; }
        }

        public string Suffix
        {
            get { return _suffix; }
            set { _suffix = value; }
        }
        #endregion

        #region IIntegerFormatter functions
        public string Format(int iValue)
        {
            return _prefix + iValue.ToString() + _suffix;
        }
        #endregion
    }

    public interface IIntegerFormatter
    {
        string Format(int iValue);
    }

    #region Member Attributes
    [SerializeField]
    private UILabel _counterLabel;
    private bool _roll = false;
    private float _current;
    private int _to;
    private int _from;
    private float _speed;
    private int _threshold;
    private IIntegerFormatter _formatter;
    #endregion

    #region Properties
    public UILabel CounterLabel
    {
        get { return _counterLabel; }
        set { _counterLabel = value; }
    }
    #endregion
    /// <summary>
    /// Recomputes the speed from the full from-to span, not from the distance left, so the
    /// remaining time is not exactly the given time. A time of zero is ignored, and the previous
    /// speed stays.
    /// </summary>
    public void ChangeTime(float time)
    {
        if (time != 0)
        {
            _speed = (_to - _from) / time;
        }
    }
    public void StartCounting(int iFrom, int iTo, float time)
    {
        // A threshold of int.MaxValue means the green colour is never applied in practice.
        StartCounting(iFrom, iTo, time, int.MaxValue, null);
    }

    public void StartCounting(int iFrom, int iTo, float time, IIntegerFormatter formatter)
    {
        StartCounting(iFrom, iTo, time, int.MaxValue, formatter);

    }

    public void StartCounting(int iFrom, int iTo, float time, int threshold)
    {
        StartCounting(iFrom, iTo, time, threshold, null);
    }

    public void StartCounting(int iFrom, int iTo, float time, int threshold, IIntegerFormatter formatter)
    {
        _formatter = formatter;
        _to = iTo;
        _from = iFrom;
        _current = iFrom;
        _roll = true;
        _counterLabel.text = (_formatter == null) ? iFrom.ToString() : _formatter.Format(iFrom);
        _threshold = threshold;

        // The speed is in units per second: counting 0 to 500 over 2 seconds gives 250 per second.
        // With a time of 0 and a positive span, the speed is infinite, so the first Update reaches
        // the target.
        _speed = (iTo - iFrom) / time;
    }

    void Update()
    {
        if (_roll)
        {
            _current += Time.deltaTime * _speed;

            // The float is rounded for display only. _current keeps its fraction, so small
            // per-frame steps still add up.
            _counterLabel.text = (_formatter == null) ? Mathf.RoundToInt(_current).ToString() : _formatter.Format(Mathf.RoundToInt(_current));

            // The comparison is strict, and nothing here resets the colour, so the label stays
            // green for later counts.
            if (_current > _threshold)
            {
                _counterLabel.color = Color.green;
            }

            if (_current >= _to)
            {
                // _current usually overshoots in its last frame, so the exact target is written
                // instead of the rounded overshoot.
                _counterLabel.text = (_formatter == null) ? _to.ToString() : _formatter.Format(_to);
                _roll = false;
                if (EndTextCounting != null)
                {
                    EndTextCounting();
                }
            }
        }
    }

    public delegate void EndTextCountingEvent();

    public event EndTextCountingEvent EndTextCounting;
}
