/*
 * Runs a list of tutorial steps one after another. Callers create the steps with
 * InstantiateTutoriel, index and initialise them with Initialize, then call StartSequence. Each
 * step receives TutoHasEnded as its end callback, which starts the next step; after the last one,
 * EndSequence resets the index and fires the caller's callback. _currentTutoIndex is the shared
 * state: -1 when idle, otherwise the position of the active step in _tutoList.
 */
using System.Collections.Generic;
using UnityEngine;

public class SequentialTutoManager : MonoBehaviour
{
    [SerializeField]
    private List<AbstractTuto> _tutoListPrefab;

    private System.Action _sequenceEndedCallback;

    private List<AbstractTuto> _tutoList = new List<AbstractTuto>();
    private Dictionary<string, AbstractTuto> _tutoByName = new Dictionary<string, AbstractTuto>();
    /// <summary>
    /// -1 means no sequence is running; SequenceRunning and CurrentTuto both read this.
    /// </summary>
    private int _currentTutoIndex = -1;

    public bool SequenceRunning
    {
        get { return _currentTutoIndex != -1;  }
    }

    public AbstractTuto CurrentTuto
    {
        get
        {
            if(SequenceRunning)
            {
                AbstractTuto currentTuto = _tutoList[_currentTutoIndex];
                return currentTuto;
            }
            return null;
        }
    }

    public AbstractTuto GetTutoByName(string name)
    {
        if (!_tutoByName.ContainsKey(name))
        {
            return null;
        }
        return _tutoByName[name];
    }

    /// <summary>
    /// Returns the first step of type T in list order, or null when none matches.
    /// </summary>
    public T GetTuto<T>() where T : AbstractTuto
    {
        foreach(AbstractTuto tuto in _tutoList)
        {
            if(tuto is T)
            {
                return tuto as T;
            }
        }
        return null;
    }

    public void InstantiateTutoriel()
    {
        foreach (AbstractTuto tuto in _tutoListPrefab)
        {
            if (tuto != null)
            {
                // Null prefab entries are skipped, so _tutoList can be shorter than
                // _tutoListPrefab.
                AbstractTuto instance = Instantiate(tuto) as AbstractTuto;
                _tutoList.Add(instance);
                instance.transform.parent = transform;
            }
        }
    }

    public void StartSequence(System.Action callback)
    {
        if(SequenceRunning)
        {
            Debug.LogWarning("The tutorial sequence is already running");
            return;
        }
        _sequenceEndedCallback = callback;
        // With an empty _tutoList the index goes from -1 to 0, 0 < 0 fails, and EndSequence runs
        // at once, invoking the callback before StartSequence returns.
        bool nextTutoFound = StartNextTuto();
        if(!nextTutoFound)
        {
            EndSequence();
        }
    }

    private bool StartNextTuto()
    {
        // With three steps the index moves to 0, 1 and 2 on successive calls; the fourth call
        // makes it 3, nothing is started and false is returned.
        _currentTutoIndex++;
        bool nextTutoFound = _currentTutoIndex < _tutoList.Count;
        if (nextTutoFound)
        {
            AbstractTuto nextTuto = _tutoList[_currentTutoIndex];
            Debug.Log("Next Tutorial (" + _currentTutoIndex + "): " + nextTuto.name);
            nextTuto.StartTuto(new AbstractTuto.TutoEnded(TutoHasEnded));
        }
        return nextTutoFound;
    }

    /// <summary>
    /// The step passed in is not checked; every call advances the sequence.
    /// </summary>
    void TutoHasEnded(AbstractTuto currentTuto)
    {
        bool nextTutoFound = StartNextTuto();
        if (!nextTutoFound)
        {
            EndSequence();
        }
    }

    private void EndSequence()
    {
        Debug.Log("End Tutorial");
        // Reset before the callback, so the callback can start a new sequence without hitting the
        // already-running warning.
        _currentTutoIndex = -1;
        if (_sequenceEndedCallback != null)
            _sequenceEndedCallback();
    }

    public void Initialize()
    {
        foreach(AbstractTuto tuto in _tutoList)
        {
            // Keys are the instances' GameObject names, so two steps with the same name make Add
            // throw. This reads _tutoList, so it has to run after InstantiateTutoriel.
            _tutoByName.Add(tuto.gameObject.name, tuto);
        }

        foreach(AbstractTuto tuto in _tutoList)
        {
            tuto.Init();
        }
    }
}
