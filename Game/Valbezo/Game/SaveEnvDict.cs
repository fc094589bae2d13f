/*
 * Declares the result codes a save can report and the named groups of stored values. Both are
 * plain enums, so each member carries the number of its position.
 */
using System;
using UnityEngine;

using System.Xml.Serialization;

using System.Security.Cryptography;


namespace Valbezo.Game
{
    public enum ESaveValbezoError
    {
        /// <summary>
        /// NoError is member zero, so a field of this type that is never assigned reads as no
        /// error.
        /// </summary>
        NoError,
        FileNotExist,
        UnknowError,
        CantWriteFile,
    };

    // Saved by number: keep the order, add new groups at the end.
    public enum EEnvDict
    {
        /// <summary>
        /// Player is 0 and env_tekken is 23; inserting or moving a member shifts the number of
        /// every member after it.
        /// </summary>
        Player,
        Shop,
        Options,
        Version,
        PUBLIC,
        SAVE,
        E_USER,
        E_DICT_STATS,
        E_DICT_ACHIEVEMENT,
        E_SETTINGS_GAME,
        E_ENVIRONMENT_SETTINGS,
        E_PLATFORM_SPECIFIC,
        E_PROTECTED,
        E_SAVED,
        E_Global,
        Global,
        E_GLOBAL,
        E_GLOBAL_USER_SETTINGS,
        E_VALUE_STORED,
        eProgress,
        Transient,
        GameConfig,
        WARGOODY,
        env_tekken
    };
}
