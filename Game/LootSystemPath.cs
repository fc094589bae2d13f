/*
 * Holds one shared, writable static string, PathBase, set to "Loot".
 */
using UnityEngine;

public static class LootSystemPath
{
    public static string PathBase = "Loot";
}
