/*
 * Lists three terrain kinds: plain, forest and desert.
 */
namespace Assets.CavemanWars.Scripts.TowerDefence.Player.Grid
{
    public enum TerrainType
    {
        ePlain,
        eForest,
        eDesert
    }
}
