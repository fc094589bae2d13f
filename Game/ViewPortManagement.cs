/*
 * Sets the NGUI root's manual height from the first camera's aspect so the UI keeps a constant
 * width, and switches it between menu and in-game values. The static helpers use the instance
 * stored in Start, so they need Start to have run first.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class ViewPortManagement : MonoBehaviour {


   
    static ViewPortManagement _instance;
    void Start()    
    {
        float aspectRatio = Camera.allCameras[0].aspect;
        var uiRoot = GetComponent<UIRoot>();
        // 3240 / (3 * aspect) equals 1080 / aspect, so 16:9 gives 607 and 4:3 gives 810.
        uiRoot.manualHeight = (int)(3240f / (3 * aspectRatio));
        _manualHeight = uiRoot.manualHeight;
        _instance = this;
    }

    float _manualHeight;

    public static void ChangeManualHeightInGame()
    {
        float aspectRatio = Camera.allCameras[0].aspect;
        var uiRoot = _instance.GetComponent<UIRoot>();
        
        uiRoot.manualHeight = 608;
    }

    public static void ChangeManualHeightInMenu()
    {
        float aspectRatio = Camera.allCameras[0].aspect;
        var uiRoot = _instance.GetComponent<UIRoot>();
        uiRoot.manualHeight = (int)(3240f / (3 * aspectRatio));
    }

    public static Rect ConvertNGUIRectToUnityRect(Rect rect)
    {
        var uiRoot = _instance.GetComponent<UIRoot>();

        float pixelRatio = (float)Screen.height / uiRoot.activeHeight;

        int width = (int)(rect.width * pixelRatio);
        int height = (int)(rect.height * pixelRatio);
        // Treats rect.y as the bottom edge measured up from the screen centre and returns the top
        // edge measured down from the top of the screen; the returned x is measured from the left
        // edge.
        int xCoordinate = (int)(-rect.y * pixelRatio + Screen.height / 2) - height;
        int yCoordinate = (int)(rect.x * pixelRatio)  + Screen.width / 2;
        



        return new Rect(yCoordinate, xCoordinate, width, height);
    }
}
