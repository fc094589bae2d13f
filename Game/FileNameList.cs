/*
 * ScriptableObject asset holding an editable list of file names.
 */
using UnityEngine;
using System.Collections.Generic;

public class FileNameList : ScriptableObject
{
    public List<string> fileNameList = new List<string>();
   
}
