/*
 * Shows a character model inside a tutorial popup. InstantiateAllMesh must run first: it creates
 * one hidden instance per character under _meshTransform and stores it by key. ExtraInitPopup then
 * shows the instance named by the tutorial's CharacterMesh, and ExtraOnFinish hides it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupTutoMesh : PopupTuto 
{
  [SerializeField] Transform _meshTransform;

  [SerializeField] GameObject _human;
  [SerializeField] GameObject _thrower;
  [SerializeField] GameObject _triceratops;
  [SerializeField] GameObject _tRex;
  [SerializeField] GameObject _mammouth;
  [SerializeField] GameObject _tiger;
  [SerializeField] GameObject _elite;
  [SerializeField] GameObject _super;

  /// <summary>
  /// This field is overwritten by each instantiated mesh's own x scale, so the initial 15 is never
  /// applied.
  /// </summary>
  private float _scaleMesh = 15;

  private string _currentDisplay = string.Empty;

  private Dictionary<string, GameObject> _meshs = new Dictionary<string, GameObject>();

  protected override void ExtraInitPopup(IPopupTuto tuto)
  {
    // An unknown key, or a call made before InstantiateAllMesh, only logs an error and leaves
    // _currentDisplay unchanged.
    if (_meshs.ContainsKey(tuto.CharacterMesh))
    {
      _currentDisplay = tuto.CharacterMesh;      
      GameObject mesh = _meshs[tuto.CharacterMesh];
      mesh.transform.localPosition = new Vector3(0,0,-1);      
      mesh.gameObject.SetActive(true);
    }
    else
    {
      Debug.LogError("[PopupTutoMesh] Could not find this character !");
    }

  }

  /// <summary>
  /// Dictionary.Add throws on a duplicate key, so this must run only once per popup.
  /// </summary>
  public void InstantiateAllMesh()
  {
    InstantiateOneMesh("Human", _human);
    InstantiateOneMesh("Triceratops", _triceratops);
    InstantiateOneMesh("TRex", _tRex);
    InstantiateOneMesh("Mammouth", _mammouth);
    InstantiateOneMesh("Tiger", _tiger);
    InstantiateOneMesh("Thrower", _thrower);
    InstantiateOneMesh("Elite", _elite);
    InstantiateOneMesh("Super", _super);
  }

  private void InstantiateOneMesh(string name, GameObject meshChar)
  {
    GameObject mesh = Instantiate(meshChar) as GameObject;
    // The x scale is applied to all three axes after parenting. For example, an instance with x
    // scale 2 ends up at (2, 2, 2).
    _scaleMesh = mesh.transform.localScale.x;
    mesh.transform.parent = _meshTransform;
    // The instance is parked far away and deactivated. ExtraInitPopup later moves it to local (0,
    // 0, -1).
    mesh.transform.position = new Vector3(0, 10000, 0);
    mesh.transform.localScale = new Vector3(_scaleMesh, _scaleMesh, _scaleMesh);
    mesh.SetActive(false);
    _meshs.Add(name, mesh);
  }


  protected override void ExtraOnFinish()
  {
    if (_currentDisplay != string.Empty)
    {
      _meshs[_currentDisplay].gameObject.SetActive(false);
      _currentDisplay = string.Empty;
    }
  }
}
