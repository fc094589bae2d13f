/*
 * Holds the settings of one tutorial popup as a plain data object: a name, blocking and size
 * flags, a mouse flag, localization keys for title and description, a character mesh expression, a
 * popup type string and a list of extra sprites. It has no behaviour of its own; all state sits
 * behind plain get/set properties, and the parameterless constructor gives every field a default.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class IPopupTuto
{
    // Nom du tuto
    private string _name;
    //Popup Bloquante ou non
    private bool _block;
    //Popup Big ou nom
    private bool _big;
    private bool _isMouse;
    //Titre de la popup
    private string _keyLocTitle;
    //Description de la popup
    private string _keyLocDesc;
    //Wilma Mesh Expression
    private string _characterMesh;
    //Type de Popup
    private string _popupType;
    //Sprites additionnels
    private List<PopupTutoSprite.SpriteInfo> _additionalSprites;

    #region Constructeur
    /// <summary>
    /// Defaults make a new popup big and blocking and not mouse-driven, with empty strings rather
    /// than null and an empty, non-null sprite list, so readers can compare strings and iterate
    /// sprites without null checks.
    /// </summary>
    public IPopupTuto()
    {
        _big = true;
        _isMouse = false;
        _name = string.Empty;
        _block = true;
        _keyLocTitle = string.Empty;
        _keyLocDesc = string.Empty; 
        _characterMesh = string.Empty;
        _popupType = string.Empty;
        _additionalSprites = new List<PopupTutoSprite.SpriteInfo>();
    }
    #endregion

    #region Get/Seter
    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }
    
    public bool Block
    {
        get { return _block; }
        set { _block = value; }
    }
    
    public bool Big
    {
        get { return _big; }
        set { _big = value; }
    }
    
    public bool IsMouse
    {
        get { return _isMouse; }
        set { _isMouse = value; }
    }

    public string KeyLocTitle
    {
        get { return _keyLocTitle; }
        set { _keyLocTitle = value; }
    }
    
    public string KeyLocDesc
    {
        get { return _keyLocDesc; }
        set { _keyLocDesc = value; }
    }
    
    public string CharacterMesh
    {
        get { return _characterMesh; }
        set { _characterMesh = value; }
    }

    public string PopupType
    {
        get { return _popupType; }
        set { _popupType = value; }
    }
    
    /// <summary>
    /// The setter replaces the list reference, so assigning null here drops the constructor's
    /// non-null default.
    /// </summary>
    public List<PopupTutoSprite.SpriteInfo> AdditionalSprites
    {
        get { return _additionalSprites; }
        set { _additionalSprites = value; }
    }
    #endregion
}
