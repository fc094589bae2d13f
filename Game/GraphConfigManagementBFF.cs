/*
 * Answers graphics-quality questions for the rest of the game by looking up a feature flag in one
 * of six preset tables. Every property goes through GenericGetter, which first re-reads the
 * current QualityConfig from Valbezo.QualityConfigSystem and switches CurrentUsedConfig to the
 * matching table. A quality change is therefore seen on the next property read without any extra
 * call. NativeCamera alone adds a platform rule on Android. A key missing from the table reads as
 * false.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public static class GraphConfigManagementBFF
{
    /// <summary>
    /// Keys of every preset table; each table lists all eleven, so a new element must be added to
    /// all six tables or it reads as false.
    /// </summary>
    private enum BFFGraphElement
    {
        Cocotte,
        Water,
        SpriteShadow,
        SoldierSecondMesh,
        GrassBillBoard,
        TerrainHighDef,
        Fog,
        NativeCamera,
        NativeTextureRes,
        LightHighDef,
        ActiveProjector
    }

    /// <summary>
    /// Android device models that follow the quality table for NativeCamera; every other Android
    /// device always gets true.
    /// </summary>
    private static List<string> _AndroidModelWithRenderTextureCamera = new List<string>() { "asus Transformer TF101", "asus Nexus 7" }; 
    
    //indexation in BFF_Graph grid BE CAREFUL
    private static Dictionary<BFFGraphElement, bool> CurrentUsedConfig = UltraHighConfigDesc;

    /// <summary>
    /// Every element is enabled. HighConfigDesc and NormalPlusConfigDesc hold the same values, so
    /// these three levels behave alike.
    /// </summary>
    private static Dictionary<BFFGraphElement, bool> UltraHighConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true },
        {BFFGraphElement.Water, true },
        {BFFGraphElement.SpriteShadow, true },
        {BFFGraphElement.SoldierSecondMesh, true },
        {BFFGraphElement.GrassBillBoard, true },
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true },
        {BFFGraphElement.NativeCamera, true },
        {BFFGraphElement.NativeTextureRes, true },
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    private static Dictionary<BFFGraphElement, bool> HighConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true },
        {BFFGraphElement.Water, true },
        {BFFGraphElement.SpriteShadow, true },
        {BFFGraphElement.SoldierSecondMesh, true },
        {BFFGraphElement.GrassBillBoard, true },
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true },
        {BFFGraphElement.NativeCamera, true },
        {BFFGraphElement.NativeTextureRes, true },
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    private static Dictionary<BFFGraphElement, bool> NormalPlusConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true },
        {BFFGraphElement.Water, true },
        {BFFGraphElement.SpriteShadow, true },
        {BFFGraphElement.SoldierSecondMesh, true },
        {BFFGraphElement.GrassBillBoard, true },
        {BFFGraphElement.TerrainHighDef, true },
        {BFFGraphElement.Fog, true },
        {BFFGraphElement.NativeCamera, true },
        {BFFGraphElement.NativeTextureRes, true },
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true }
    };

    /// <summary>
    /// Same as the higher levels, except that grass billboards and high-definition terrain are off.
    /// </summary>
    private static Dictionary<BFFGraphElement, bool> NormalConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true },
        {BFFGraphElement.Water, true },
        {BFFGraphElement.SpriteShadow, true },
        {BFFGraphElement.SoldierSecondMesh, true },
        {BFFGraphElement.GrassBillBoard, false },
        {BFFGraphElement.TerrainHighDef, false },
        {BFFGraphElement.Fog, true },
        {BFFGraphElement.NativeCamera, true },
        {BFFGraphElement.NativeTextureRes, true },
        {BFFGraphElement.LightHighDef, true },
        {BFFGraphElement.ActiveProjector, true } 
    };

    /// <summary>
    /// Keeps only Cocotte, SoldierSecondMesh and NativeCamera on.
    /// </summary>
    private static Dictionary<BFFGraphElement, bool> LowConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true },
        {BFFGraphElement.Water, false },
        {BFFGraphElement.SpriteShadow, false },
        {BFFGraphElement.SoldierSecondMesh, true },
        {BFFGraphElement.GrassBillBoard, false },
        {BFFGraphElement.TerrainHighDef, false },
        {BFFGraphElement.Fog, false },
        {BFFGraphElement.NativeCamera, true },
        {BFFGraphElement.NativeTextureRes, false },
        {BFFGraphElement.LightHighDef, false },
        {BFFGraphElement.ActiveProjector, false }
    };

    /// <summary>
    /// Only Cocotte stays on; it is true in all six tables.
    /// </summary>
    private static Dictionary<BFFGraphElement, bool> UltraLowConfigDesc = new Dictionary<BFFGraphElement, bool>()
    {
        {BFFGraphElement.Cocotte, true},
        {BFFGraphElement.Water, false },
        {BFFGraphElement.SpriteShadow, false },
        {BFFGraphElement.SoldierSecondMesh, false },
        {BFFGraphElement.GrassBillBoard, false },
        {BFFGraphElement.TerrainHighDef, false },
        {BFFGraphElement.Fog, false },
        {BFFGraphElement.NativeCamera, false },
        {BFFGraphElement.NativeTextureRes, false },
        {BFFGraphElement.LightHighDef, false },
        {BFFGraphElement.ActiveProjector, false }
    };

    public static bool CocotteActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.Cocotte);
        }
    }


    public static bool SpriteShadowActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.SpriteShadow);
        }
    }

    public static bool SoldierSecondMeshActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.SoldierSecondMesh);
        }
    }

    public static bool WaterActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.Water);
        }
    }

    public static bool GrassActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.GrassBillBoard);
        }
    }

    public static bool TerrainHighDef
    {
        get
        {
            return GenericGetter(BFFGraphElement.TerrainHighDef);
        }
    }

    public static bool FogActivated
    {
        get
        {
            return GenericGetter(BFFGraphElement.Fog);
        }
    }

    /// <summary>
    /// On Android only the listed device models consult the table, so every other Android device
    /// gets true even at UltraLowConfig, where the table says false. On other platforms the table
    /// decides.
    /// </summary>
    public static bool NativeCamera
    {
        get
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (_AndroidModelWithRenderTextureCamera.Contains(SystemInfo.deviceModel)) // see KAM-1324
                {
                    return GenericGetter(BFFGraphElement.NativeCamera);
                }
                return true;
            }
            return GenericGetter(BFFGraphElement.NativeCamera);
        }
    }

    public static bool NativeTextureRes
    {
        get
        {
            return GenericGetter(BFFGraphElement.NativeTextureRes);
        }
    }

    public static bool LightHighDef
    {
        get
        {
            return GenericGetter(BFFGraphElement.LightHighDef);
        }
    }

    public static bool ActiveProjector
    {
        get
        {
            return GenericGetter(BFFGraphElement.ActiveProjector);
        }
    }

    /// <summary>
    /// Refreshes the table on every call. If the key is missing, TryGetValue leaves returnValue
    /// false, so both return paths give either the looked-up value or false.
    /// </summary>
    private static bool GenericGetter(BFFGraphElement elem)
    {
        GetConfigFromPlatform();
        bool returnValue = false;
        if (CurrentUsedConfig.TryGetValue(elem, out returnValue))
        {
            return returnValue;
        }
        return returnValue;
    }

    /// <summary>
    /// An unrecognized QualityConfig logs an error and leaves the previous table in place.
    /// </summary>
    private static void GetConfigFromPlatform()
    {
        Valbezo.QualityConfig currentCapacity = Valbezo.QualityConfigSystem.Instance.CurrentConfig;
        switch (currentCapacity)
        {
            case QualityConfig.UltraHighConfig:
                CurrentUsedConfig = UltraHighConfigDesc;
                break;
            case QualityConfig.HighConfig:
                CurrentUsedConfig = HighConfigDesc;
                break;
            case QualityConfig.NormalPlusConfig:
                CurrentUsedConfig = NormalPlusConfigDesc;
                break;
            case QualityConfig.NormalConfig:
                CurrentUsedConfig = NormalConfigDesc;
                break;
            case QualityConfig.LowConfig:
                CurrentUsedConfig = LowConfigDesc;
                break;
            case QualityConfig.UltraLowConfig:
                CurrentUsedConfig = UltraLowConfigDesc;
                break;
            default:
                Debug.LogError("[GraphConfig] config Not Set ! " + currentCapacity);
                break;
        }
    }
}
