/*
 * Declares pause-menu fields: a display flag, a main camera, a pause camera, a camera list, a logo
 * texture and a GUI text style.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowsMetroManagement : MonoBehaviour 
{

    bool _bDisplayPauseMenu = false;

    Camera _cam;

    Camera _PauseCamera;

    [SerializeField]
    private Texture2D _LogoText;
    [SerializeField]
    private GUIStyle _PauseTextStyle;

    List<Camera> _CamList;
}
