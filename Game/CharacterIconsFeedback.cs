/*
 * Shows a forest or desert icon over a character for the terrain of its current grid cell, and
 * raises a static event when that terrain changes. The walking controller calls
 * PrintTerrainFeedback each frame. It only acts when the cell's terrain differs from the last one
 * seen, or clears both icons when the character has no cell. The turn manager's lock event forces
 * the desert icon on and its unlock event restores the terrain icons. A really-died event clears
 * the icons and the remembered terrain.
 */
using UnityEngine;
using Assets.CavemanWars.Scripts.TowerDefence.Player.Grid;

public class CharacterIconsFeedback : MonoBehaviour
{
    public delegate void CharacterChangeTerrain(TerrainType terrainType, Character ch);

    [SerializeField] private GameObject _forestIcone;
    [SerializeField] private GameObject _desertIcone;

    private Character _character;
    /// <summary>
    /// Last terrain handled. Each call compares against it, so the icon switch and the event happen
    /// only on a change.
    /// </summary>
    private TerrainType _prevTerrainType;

    public Character Character
    {
        get { return _character; }
    }

    /// <summary>
    /// Static, so one subscriber hears terrain changes from every character.
    /// </summary>
    public static event CharacterChangeTerrain OnCharacterChangeTerrain; 

    private void Awake()
    {
        _character = GetComponent<Character>();

        Character.SomethingHappenToThisCharacter += ResetIcones;

        CavemenSingleton.TurnManager.OnTurnLocked += ActivateSlowFeedback;
        CavemenSingleton.TurnManager.OnTurnUnlocked += DeactivateSlowFeedback;
    }

    public void PrintTerrainFeedback()
    {
        // Terrain that is neither forest nor desert takes the default branch and hides both icons.
        if (Character.CurrentGridCell != null && Character.CurrentGridCell.CellTerrainType != _prevTerrainType)
        {
            switch (Character.CurrentGridCell.CellTerrainType)
            {
                case TerrainType.eForest:
                    _forestIcone.SetActive(true);
                    _desertIcone.SetActive(false);
                    break;
                case TerrainType.eDesert:
                    _forestIcone.SetActive(false);
                    _desertIcone.SetActive(true);
                    break;
                default:
                    _forestIcone.SetActive(false);
                    _desertIcone.SetActive(false);
                    break;
            }

            // Recorded before the event is raised, so a handler calling back in does not see a
            // change again.
            _prevTerrainType = Character.CurrentGridCell.CellTerrainType;
            if (OnCharacterChangeTerrain != null)
            {
                OnCharacterChangeTerrain(Character.CurrentGridCell.CellTerrainType, Character);
            }
        }
        else if (Character.CurrentGridCell == null)
        {
            _forestIcone.gameObject.SetActive(false);
            _desertIcone.gameObject.SetActive(false);
        }
    }

    public void ActivateSlowFeedback()
    {
        _forestIcone.SetActive(false);
        // While a turn is locked, the desert icon shows whatever the terrain is.
        _desertIcone.SetActive(true);
    }

    public void DeactivateSlowFeedback()
    {
        // The icons are set from the cell directly, because the PrintTerrainFeedback call below
        // only changes them when the terrain differs from _prevTerrainType.
        _forestIcone.SetActive(Character.CurrentGridCell != null && Character.CurrentGridCell.CellTerrainType == TerrainType.eForest);
        _desertIcone.SetActive(Character.CurrentGridCell != null && Character.CurrentGridCell.CellTerrainType == TerrainType.eDesert);
        PrintTerrainFeedback();
    }

    private void ResetIcones(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED)
        {
            _forestIcone.SetActive(false);
            _desertIcone.SetActive(false);
            // Resetting to plain makes the next forest or desert cell count as a change.
            _prevTerrainType = TerrainType.ePlain;
        }
    }
}
