/*
 * Tracks which war goodies the player owns and hands out a random unowned one when a crate reward
 * of the war-goody type arrives. Each WarGoody has a weight that drops to zero once it is owned; a
 * collection's weight is the sum of its goodies' weights, and the manager's total is the sum of
 * the collection weights. On Start, the static collections are copied and initialised from stored
 * values, so ownership persists through UserSettings and the static data is left untouched.
 * GiveAWarGoody picks a collection by weight, then a goody inside it, stores the result,
 * recomputes the totals and raises WarGoodyHasBeenEarned.
 */
using Valbezo.Game;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class WarGoodiesManager : MonoBehaviour
{
    /// <summary>
    /// Raised after each grant with the collection index and the goody's index within that
    /// collection.
    /// </summary>
    public static event Action<int, int> WarGoodyHasBeenEarned;

    public class WarGoody
    {
        private string _name = string.Empty;
        private float _probability = 1;
        public WarGoody(string name, float probability)
        {
            _name = name;
            _probability = probability;
        }

        public WarGoody(WarGoody copy)
        {
            _name = copy._name;
            _probability = copy._probability;
        }

        /// <summary>
        /// Owned means weight zero, so a goody created with probability 0 also counts as owned.
        /// </summary>
        public bool Possesed { get { return _probability == 0; } }
        public float Probability { get { return _probability; } }
        public string Name { get { return _name; } }

        /// <summary>
        /// Reads the stored flag under the goody's name, and a missing value counts as not owned.
        /// Returns the resulting weight so the collection can add it to its sum.
        /// </summary>
        public float Init()
        {
            bool isPossesed;

            if (!UserSettings.Instance.GetStoredValue(EEnvDict.WARGOODY, _name, out isPossesed))
            {
                isPossesed = false;
            }

            if (isPossesed)
            {
                _probability = 0;
            }

            return _probability;
        }

        /// <summary>
        /// Persists ownership and zeroes the weight, which keeps this goody out of later draws.
        /// </summary>
        public string Give()
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.WARGOODY, _name, true);
            _probability = 0;

            return _name;
        }
    }

    public class WarGoodyCollection
    {
        private string _name = string.Empty;
        private List<WarGoody> _warGoodies = new List<WarGoody>();
        private float _probability;

        public WarGoodyCollection(string name, params WarGoody[] warGoody)
        {
            _name = name;
            _warGoodies.AddRange(warGoody);
        }

        /// <summary>
        /// Deep copy: each goody is copied, so granting from the copy leaves the source
        /// collection's weights unchanged.
        /// </summary>
        public WarGoodyCollection(WarGoodyCollection copy)
        {
            foreach (WarGoody warGoody in copy._warGoodies)
            {
                _warGoodies.Add(new WarGoody(warGoody));
            }

            _probability = copy._probability;
            _name = copy._name;
        }

        public string Name { get { return _name; } }
        public float Probability { get { return _probability; } }

        public int NbPossesedWarGoodies { get { return _warGoodies.Count(wg => wg.Possesed); } }

        public bool Possesed { get { return _probability == 0; } }
        public int NbWarGoodies { get { return _warGoodies.Count; } }

        public int NbRemainingWarGoodies { get { return NbWarGoodies - NbPossesedWarGoodies; } }

        public WarGoody GetWarGoody(int index)
        {
            return _warGoodies[index];
        }

        /// <summary>
        /// Recomputes the weight from scratch as the sum of the goodies' weights after each has
        /// checked its stored ownership.
        /// </summary>
        public float Init()
        {
            _probability = 0;

            foreach (WarGoody warGoody in _warGoodies)
            {
                _probability += warGoody.Init();
            }

            return _probability;
        }

        /// <summary>
        /// Weighted pick: draw a value between 0 and the total weight, then walk the list adding
        /// weights until the running sum reaches the draw at an entry with nonzero weight.
        /// Zero-weight (owned) entries are never chosen, even when the draw lands on their
        /// boundary. Example: weights 0, 2, 3 and a draw of 1.5 give a sum of 0 at index 0, which
        /// is too low, and 2 at index 1, which is enough, so goody 1 is chosen. This needs a
        /// positive weight, and GiveAWarGoody only reaches collections whose weight is nonzero.
        /// </summary>
        public int GiveOneWarGoody()
        {
            float probability = UnityEngine.Random.Range(0, _probability);

            float currentProba = 0;
            int index = -1;
            while (currentProba < probability || index < 0 || _warGoodies[index].Probability == 0)
            {
                index++;
                currentProba += _warGoodies[index].Probability;
            }

            string name = _warGoodies[index].Give();

            // Re-summing after Give keeps the collection weight equal to its goodies' current
            // weights.
            _probability = 0;
            foreach (WarGoody warGoody in _warGoodies)
            {
                _probability += warGoody.Probability;
            }

            if (Possesed)
            {
                // Once every goody is owned, the collection is also stored as owned, under its own
                // name.
                UserSettings.Instance.SetStoredValue(EEnvDict.WARGOODY, _name, true);
            }

            return index;
        }

        public bool IsWarGoodyPossesed(int index)
        {
            return _warGoodies[index].Possesed;
        }
    }

    /// <summary>
    /// Sum of the collection weights; zero means nothing is left to give.
    /// </summary>
    private float _totalProbability;
    List<WarGoodyCollection> _warGoodyCollections = new List<WarGoodyCollection>();

    private static WarGoodiesManager _instance = null;

    public static WarGoodiesManager Instance
    {
        get
        {
            return _instance;
        }
    }
    
    public bool AllWarGoodiesHaveBeenCollected
    {
        get { return _totalProbability == 0; }
    }

    public int NbWarGoodiesCollected
    {
        get 
        {
            int nbWarGoodiesCollected = 0;
            foreach (WarGoodyCollection warGoodyCollection in _warGoodyCollections)
            { 
                nbWarGoodiesCollected += warGoodyCollection.NbPossesedWarGoodies;
            }

            return nbWarGoodiesCollected;
        }
    }

    private void Awake()
    {
        // A second instance only logs an error and then replaces the first as Instance.
        if (_instance != null)
        {
            Debug.LogError("[WarGoodiesManager] Should be unique!");
        }

        _instance = this;
    }

    private void Start()
    {
        InitWarGoodiesCollection();
        Crate.RewardHasBeenEarnedEvent += CrateRewardHasBeenEarned;
    }

    private void OnDestroy()
    {
        // The event is static, so without this removal it would keep calling a destroyed manager.
        Crate.RewardHasBeenEarnedEvent -= CrateRewardHasBeenEarned;
    }

    public WarGoodyCollection GetWarGoodyCollectionByName(string name)
    {
        // Returns null when no collection has that name.
        return _warGoodyCollections.Find(obj => obj.Name == name);
    }

    public bool IsCollectionPossesed(int collectionIndex)
    {
        return _warGoodyCollections[collectionIndex].Possesed;
    }

    public WarGoodyCollection GetWarGoodyCollection(int collectionIndex)
    {
        return _warGoodyCollections[collectionIndex];
    }

    public bool IsWarGoodyPossesed(int collectionIndex, int warGoodyIndex)
    {
        return _warGoodyCollections[collectionIndex].IsWarGoodyPossesed(warGoodyIndex);
    }

    public void GiveAWarGoody()
    {
        if (_totalProbability > 0)
        {
            // The same weighted walk as in GiveOneWarGoody, over collections. Example: with
            // weights 4, 0 and 1 and a draw of 4.5, the sum is 4 at collection 0 and still 4 at
            // collection 1, both too low, then 5 at collection 2, which is picked.
            float probability = UnityEngine.Random.Range(0, _totalProbability);

            float currentProba = 0;
            int collectionIndex = -1;
            while (currentProba < probability || collectionIndex < 0 || _warGoodyCollections[collectionIndex].Probability == 0)
            {
                collectionIndex++;
                currentProba += _warGoodyCollections[collectionIndex].Probability;
            }

            int warGoodyIndex = _warGoodyCollections[collectionIndex].GiveOneWarGoody();

            _totalProbability = 0;
            foreach (WarGoodyCollection collection in _warGoodyCollections)
            {
                _totalProbability += collection.Probability;
            }

            if (_warGoodyCollections[collectionIndex].Possesed)
            {
                // This stored key is built from the collection's position, while GiveOneWarGoody
                // stores the collection under its name.
                UserSettings.Instance.SetStoredValue(EEnvDict.WARGOODY, "WarGoodyCollection" + collectionIndex, true);
            }

            if (WarGoodyHasBeenEarned != null)
            {
                WarGoodyHasBeenEarned(collectionIndex, warGoodyIndex);
            }
        }
        else
        {
            Debug.LogError("[WarGoodies] All the war goodies are already possesed! You can chek it with \"AllWarGoodiesHaveBeenCollected\"");
        }
    }

    private void CrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        // The reward amount is not used, so each such reward grants exactly one goody.
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES)
        {
            GiveAWarGoody();
        }
    }

    private void InitWarGoodiesCollection()
    {
        // Each static collection is copied before Init, so stored ownership changes the copies'
        // weights and leaves the static definitions untouched.
        _warGoodyCollections.Clear();
        _totalProbability = 0;

        foreach (WarGoodyCollection warGoodyCollection in StaticGameData.warGoodyCollections)
        {
            WarGoodyCollection collection = new WarGoodyCollection(warGoodyCollection);
            _totalProbability += collection.Init();
            _warGoodyCollections.Add(collection);
        }
    }
}
