using System;
using UnityEngine;

using System.Xml.Serialization;

using System.Security.Cryptography;


namespace Valbezo.Game
{
    public enum ESaveValbezoError
    {
        NoError,
        FileNotExist,
        UnknowError,
        CantWriteFile,
    };

    public enum EEnvDict
    {
        Player,
        Shop,
        Options,
        Version
    };
}
