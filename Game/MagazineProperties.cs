/*
 * Keeps a magazine's shell count between 0 and a serialized maximum. One event is raised whenever
 * the count is assigned and another whenever the maximum is assigned; Reload fills the magazine to
 * the maximum.
 */
using System;
using UnityEngine;

[Serializable]
public class MagazineProperties
{
    public delegate void BulletCountChanged(int currentNbShell, int maxNbShell);
    public event BulletCountChanged bulletCountChanged;
    public event BulletCountChanged maxBulletCountChanged;

    [SerializeField]
    int _maxShells = 5;

    int _currentNbShells = 5;

    void BulletCountChangedEvent()
    {
        if (bulletCountChanged != null)
        {
            bulletCountChanged(currentNbShells, maxShells);
        }
    }

    void MaxBulletCountChangedEvent()
    {
        if (maxBulletCountChanged != null)
        {
            maxBulletCountChanged(currentNbShells, maxShells);
        }
    }

    public int maxShells
    {
        get { return _maxShells; }
        set
        {
            _maxShells = value;

            // Lowering the maximum trims the count directly, so only the max event fires, and it
            // carries the trimmed count.
            if (_currentNbShells > _maxShells)
            {
                _currentNbShells = _maxShells;
            }

            MaxBulletCountChangedEvent();
        }
    }

    public int currentNbShells
    {
        get
        {
            return _currentNbShells;
        }
        set
        {
            // assign value
            _currentNbShells = value < 0 ? 0 : value;
            // Values are clamped to the range 0 to max, so setting 7 with a max of 5 stores 5 and
            // setting -1 stores 0; the event then fires on every assignment, even when the count
            // has not changed.
            _currentNbShells = _currentNbShells > _maxShells ? _maxShells : _currentNbShells;

            // fire the event if needed
            BulletCountChangedEvent();
        }
    }

    public bool Empty
    {
        get
        {
            return currentNbShells == 0;
        }
    }

    public void Reload()
    {
        currentNbShells = _maxShells;
    }
}
