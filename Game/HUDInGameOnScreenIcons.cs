/*
 * Draws HUD markers on the screen edge for things the game camera does not show: idle or walking
 * enemies, the hut, and dropped loot cards. Each frame Update refreshes the aspect ratio and the
 * left HUD offset, then, unless paused or disabled, maps world points to a -1..1 viewport space,
 * tests whether they are outside, and pushes the icon along the ray from the screen centre onto a
 * border. Enemy markers come from two ordered pools filled by a per-frame counter; the hut marker
 * is one instance that grows and shrinks; card markers are created by static drop events, timed
 * per icon and disposed on expiry or loot. All icons are placed in HUD-camera units, with x scaled
 * by the aspect ratio and the HUD camera's start position added.
 */
#region

using System.Collections.Generic;
using Valbezo;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

public class HUDInGameOnScreenIcons : MonoBehaviour
{
    private enum OutsideLocation
    {
        E_LEFT,
        E_RIGHT,
        E_TOP,

        E_BOT
    }

    [SerializeField] private GameObject _bunkerIconPrefab;
    private GameObject _localBunkerIcon;
    private bool _bunkerIconIsActive;
    /// <summary>
    /// True only while the hut marker is still growing toward full size after appearing.
    /// </summary>
    private bool _bunkerIconIsAnimating;


    #region Screen Border Enemy Icons

    /// <summary>
    /// Every live card icon, keyed by its instance, with its tracked world point and timer; created
    /// in Start.
    /// </summary>
    private Dictionary<GameObject, CardIconInfo> _activeCardsIcons;
    private float _gameCameraRatio;
    /// <summary>
    /// Amount the left edge of the -1..1 viewport is moved right to leave room for the HUD;
    /// recomputed every frame.
    /// </summary>
    private float _xHudOffset;
    private Camera _gameCamera;
    private Camera _hudCamera;
    /// <summary>
    /// Added to every icon position so the icons follow wherever the HUD camera started.
    /// </summary>
    private Vector3 _baseHudCameraPosition;

    [SerializeField] private float _offsetHUD;
    private UIRoot _root;
    /// <summary>
    /// _HUDInitialRatio times _initialWidth equals _offsetHUD, so the per-frame offset depends only
    /// on _offsetHUD and the current width.
    /// </summary>
    private float _HUDInitialRatio;
    private float _initialWidth;
    [SerializeField] private bool _displayBorderIcons = true;

    public bool DisplayBorderIcons
    {
        get { return _displayBorderIcons; }
        set
        {
            // Turning the icons off clears everything at once: both pool counts go to zero, the
            // hut marker is hidden with its flags reset, every card icon is returned to its pool,
            // and all three card maps are emptied. Turning them on only sets the flag, and icons
            // return from the next Update. This must run after Start, which creates the hut marker
            // and _activeCardsIcons.
            if (!value)
            {
                _yellowIconPool.NbInUseInstance = 0;
                _redIconPool.NbInUseInstance = 0;
                _localBunkerIcon.SetActive(false);
                _bunkerIconIsActive = false;
                _bunkerIconIsAnimating = false;
                foreach (KeyValuePair<GameObject, CardIconInfo> pair in _activeCardsIcons)
                {
                    pair.Value.pool.DisposeInstance(pair.Key);
                }
                // The map is cleared only after the loop, because removing entries during foreach
                // would throw.
                _activeCardsIcons.Clear();
                _cardsIconsPower.Clear();
                _cardsIconsPassive.Clear();
            }

            _displayBorderIcons = value;
        }
    }


    /// <summary>
    /// Each icon kind sits at its own depth just in front of the HUD camera's far clip plane, so no
    /// two kinds share a z plane; card icons are furthest from it.
    /// </summary>
    private float _yellowIconZValueFromFarClip = 0.05f;
    private float _redIconZValueFromFarClip = 0.1f;
    private float _bunkerIconZValueFromFarClip = 0.15f;
    private float _cardIconZValueFromFarClip = 0.2f;

    #region redIcon

    [SerializeField] private OrderedPoolWrapper _redIconPool = new OrderedPoolWrapper();

    /// <summary>
    /// Pixel sizes become scales in Start by dividing by 1080; 20 px gives about 0.0185.
    /// </summary>
    [SerializeField] private Vector2 _redIconPixelSize = new Vector2(20, 20);
    private Vector2 _redIconScale = new Vector2(0, 0);

    /// <summary>
    /// Extra scale added to an idle enemy's red marker just after it shoots; see the bump in
    /// DisplayBorderIconsForEnemies.
    /// </summary>
    [SerializeField] private AnimationCurve _redDotBumbAnimation = new AnimationCurve();

    /// <summary>
    /// Pool init callback: gives each new red icon its base scale, then passes it to
    /// Pool.DeactivateBasicFunction until it is handed out.
    /// </summary>
    private void InitRedIcon(GameObject go)
    {
        go.transform.localScale = new Vector3(_redIconScale.x, _redIconScale.y, 1);
        Pool.DeactivateBasicFunction(go);
    }

    #endregion

    #region yellowIcon

    [SerializeField] private OrderedPoolWrapper _yellowIconPool = new OrderedPoolWrapper();

    [SerializeField] private Vector2 _yellowIconPixelSize = new Vector2(20, 20);
    private Vector2 _yellowIconScale = new Vector2(0, 0);

    /// <summary>
    /// Same as InitRedIcon, with the yellow base scale.
    /// </summary>
    private void InitYellowIcon(GameObject go)
    {
        go.transform.localScale = new Vector3(_yellowIconScale.x, _yellowIconScale.y, 1);
        Pool.DeactivateBasicFunction(go);
    }

    #endregion

    #region BunkerIcon

    [SerializeField] private Vector2 _bunkerIconPixelSize = new Vector2(20, 20);
    private Vector2 _bunkerIconScale = new Vector2(0, 0);

    #endregion

    #region cardIcon

    /// <summary>
    /// Shared by both power and passive card drops.
    /// </summary>
    [SerializeField] private Pool _powerCardIconPool = new Pool();

    /// <summary>
    /// These map a looted item back to its icon so a loot event removes the right one.
    /// </summary>
    private Dictionary<LootItem, GameObject> _cardsIconsPower = new Dictionary<LootItem, GameObject>();
    private Dictionary<LootItem, GameObject> _cardsIconsPassive = new Dictionary<LootItem, GameObject>();

    [SerializeField] private Vector2 _cardIconPixelSize = new Vector2(20, 20);
    private Vector3 _cardIconScale = new Vector3(0, 0);

    [SerializeField] private AnimationCurve _cardScaleAnimation = new AnimationCurve();
    [SerializeField] private AnimationCurve _cardMoveUpAnimation = new AnimationCurve();

    #region Nested type: CardIconInfo

    /// <summary>
    /// State for one dropped-card icon: t counts seconds shown while unpaused, and the icon expires
    /// when t reaches duration, taken from the card's OnFloorDuration; pool is where the
    /// DisplayBorderIcons setter returns it.
    /// </summary>
    private class CardIconInfo
    {
        public Vector3 worldPosition;
        public Pool pool;
        public float t;
        public float duration;

        public CardIconInfo(Pool pool, Vector3 worldPosition, float floorDuration)
        {
            this.pool = pool;
            this.worldPosition = worldPosition;
            t = 0;
            duration = floorDuration;
        }
    }

    #endregion

    #endregion

    #endregion

    private void Start()
    {
        // Cameras, UI root and pools must be ready before the first Update, which reads all of
        // them.
        CameraController cameraController = FindObjectOfType(typeof(CameraController)) as CameraController;
        Camera gameCam = cameraController.GetComponent<Camera>();
        _gameCamera = gameCam;

        // The HUD camera is found by the object name Camera_HUD; its start position becomes the
        // offset added to every icon.
        _hudCamera = GameObject.Find("Camera_HUD").GetComponent<Camera>();

        if (_hudCamera != null)
        {
            _baseHudCameraPosition = _hudCamera.transform.position;
        }
        else
        {
            Debug.LogError("[OnScreenIcons] Hud camera has not been found. There might be some nasty offset...");
            _baseHudCameraPosition = Vector3.zero;
        }
        _root = FindObjectOfType(typeof(UIRoot)) as UIRoot;
        // The offset is stored relative to the starting width so UpdateVariables can rescale it
        // when the aspect ratio changes.
        int height = _root.activeHeight;
        float ratio = gameCam.aspect;
        _HUDInitialRatio = _offsetHUD/(height*ratio);
        _initialWidth = ratio*height;

        #region BunkerIcon

        _bunkerIconScale = _bunkerIconPixelSize/1080f;
        // One hut marker instance is reused for the whole scene; it starts hidden and is destroyed
        // in OnDestroy.
        _localBunkerIcon = Instantiate(_bunkerIconPrefab) as GameObject;
        _localBunkerIcon.transform.localScale = new Vector3(_bunkerIconScale.x, _bunkerIconScale.y, 1);
        _localBunkerIcon.SetActive(false);
        _bunkerIconIsActive = false;

        #endregion

        _redIconScale = _redIconPixelSize/1080f;
        _yellowIconScale = _yellowIconPixelSize/1080f;

        // Both enemy pools are started with the wave manager's game object and the init callbacks
        // above.
        _redIconPool.Start(CavemenSingleton.WaveManagerInstance.gameObject, InitRedIcon, Pool.ActivateBasicFunction,
                           Pool.DeactivateBasicFunction);
        _yellowIconPool.Start(CavemenSingleton.WaveManagerInstance.gameObject, InitYellowIcon,
                              Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        _activeCardsIcons = new Dictionary<GameObject, CardIconInfo>();

        // Card icons are driven by static events on the loot controllers; OnDestroy must
        // unsubscribe, since a static event keeps a reference to this component.
        LootablePowerCardController.OnDroppedEvent += PowerCardHasBeenEarned;
        LootablePassiveCardController.OnDroppedEvent += PassiveCardHasBeenEarned;

        LootablePowerCardController.OnLootedEvent += PowerCardHasBeenLooted;
        LootablePassiveCardController.OnLootedEvent += PassiveCardHasBeenLooted;

        // Card icons only get deactivated on creation; their scale is set every frame from the
        // scale curve.
        _powerCardIconPool.Start(CavemenSingleton.WaveManagerInstance.gameObject, Pool.DeactivateBasicFunction,
                                 Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        _cardIconScale = _cardIconPixelSize/1080f;
    }

    private void OnDestroy()
    {
        Destroy(_localBunkerIcon);

        LootablePowerCardController.OnDroppedEvent -= PowerCardHasBeenEarned;
        LootablePassiveCardController.OnDroppedEvent -= PassiveCardHasBeenEarned;

        LootablePowerCardController.OnLootedEvent -= PowerCardHasBeenLooted;
        LootablePassiveCardController.OnLootedEvent -= PassiveCardHasBeenLooted;
    }

    private void Update()
    {
        // Nothing runs while paused, so card timers and the hut marker's animation freeze as well.
        if (!InGameScene.Paused)
        {
            // Must run first: every display method reads _gameCameraRatio and _xHudOffset.
            UpdateVariables();

            if (_displayBorderIcons)
            {
                DisplayBorderIconsForEnemies();
                DisplayBorderIconForBunker();

                DisplayIconsForCards();
            }
        }
    }

    private void UpdateVariables()
    {
        _gameCameraRatio = _gameCamera.aspect;
        float pos = (_root.activeHeight * _gameCameraRatio);
        // Reduces to _offsetHUD divided by the current width. Example: _offsetHUD 192,
        // activeHeight 1080 and aspect 16/9 give 192/1920 = 0.1, moving the left edge from -1 to
        // -0.9.
        _xHudOffset = _HUDInitialRatio*_initialWidth*(1/pos);
    }

    private void DisplayBorderIconForBunker()
    {
        // When the hut leaves the view (top limit 1), the marker appears at 0.001 of full scale
        // and grows by full scale times 10 per second; when the hut is back in view it shrinks at
        // the same rate and is hidden, with scale reset to tiny, once its x scale reaches zero. It
        // is re-projected onto the border in both phases, so it slides along the edge while
        // animating.
        Vector3 bunkerViewportPos = WorldToScreenPosition((CavemenSingleton.Hut).transform.position);

        if (IsOutside(bunkerViewportPos, 1f))
        {
            if (!_bunkerIconIsActive)
            {
                _localBunkerIcon.SetActive(true);
                _bunkerIconIsActive = true;
                _bunkerIconIsAnimating = true;
                Vector2 pos = (_bunkerIconScale*0.001f);
                _localBunkerIcon.transform.localScale = new Vector3(pos.x, pos.y, 1);
            }
            else if (_bunkerIconIsAnimating)
            {
                // Example at 60 fps: each frame adds 10/60 of full scale, so from 0.001 of full it
                // passes full size after six frames and is clamped.
                Vector3 scale = _localBunkerIcon.transform.localScale +
                                (new Vector3(_bunkerIconScale.x, _bunkerIconScale.y, 0))*Time.deltaTime*10;
                if (scale.x >= _bunkerIconScale.x)
                {
                    // z is set back to 1 here because the growth step adds 0 to z.
                    scale = (new Vector3(_bunkerIconScale.x, _bunkerIconScale.y, 1));
                    _bunkerIconIsAnimating = false;
                }
                _localBunkerIcon.transform.localScale = scale;
            }
            ProjectAnIconOnBorder(_localBunkerIcon, bunkerViewportPos, _localBunkerIcon.transform.localScale,
                                  _hudCamera.farClipPlane - _bunkerIconZValueFromFarClip, false);
        }
        else if (_bunkerIconIsActive)
        {
            Vector3 scale = _localBunkerIcon.transform.localScale -
                            (new Vector3(_bunkerIconScale.x, _bunkerIconScale.y, 0))*Time.deltaTime*10;
            if (scale.x <= 0)
            {
                _localBunkerIcon.SetActive(false);
                _bunkerIconIsActive = false;
                Vector2 pos = (_bunkerIconScale*0.001f);
                _localBunkerIcon.transform.localScale = new Vector3(pos.x, pos.y, 1);
            }
            else
            {
                _localBunkerIcon.transform.localScale = scale;
            }
            ProjectAnIconOnBorder(_localBunkerIcon, bunkerViewportPos, _localBunkerIcon.transform.localScale,
                                  _hudCamera.farClipPlane - _bunkerIconZValueFromFarClip, false);
        }
    }


    private void DisplayBorderIconsForEnemies()
    {
        if (!_displayBorderIcons)
        {
            _yellowIconPool.NbInUseInstance = 0;
            _redIconPool.NbInUseInstance = 0;
            return;
        }

        // Markers go to enemies outside the view, with the top limit lowered to 0.9, that are idle
        // (red) or walking (yellow); any other state gets none. Pool slots are taken in order by
        // these counters, and the totals are written back to each pool's NbInUseInstance at the
        // end.
        int redCountActivated = 0;
        int yellowCountActivated = 0;

        float farClipRedValue = _hudCamera.farClipPlane - _redIconZValueFromFarClip;
        float farClipYellowValue = _hudCamera.farClipPlane - _yellowIconZValueFromFarClip;

        float clampRatio = 0.9f;

        foreach (
            GameObject monster in
                CavemenSingleton.WaveManagerInstance.ActiveEnnemies)
        {
            Vector3 screenPosition = WorldToScreenPosition(monster.transform.position);
            Character character = monster.GetComponent<Character>();
            Character.ECharacterState state = character.CharacterState;

            if (IsOutside(screenPosition, clampRatio))
            {
                if (state == Character.ECharacterState.E_CHARACTER_STATE_IDLE ||
                    state == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
                {
                    GameObject go;
                    float zValue;
                    Vector3 scale = Vector3.one;

                    if (state == Character.ECharacterState.E_CHARACTER_STATE_IDLE)
                    {
                        zValue = farClipRedValue;
                        // An idle enemy without a shooting controller gets no marker.
                        CharacterControllerShooting characterControllerShooting =
                            character.controller.GetController<CharacterControllerShooting>();
                        if (characterControllerShooting == null)
                        {
                            continue;
                        }
                        float timeSinceLastShot = characterControllerShooting.TimeSinceLastShot;
                        // Bump: before the curve's last key time the scale is 1 plus the curve
                        // value at the time since the last shot; after it, or with an empty curve,
                        // exactly 1. Example: last key at 0.5 s and a curve value of 0.3 at 0.2 s
                        // give 1.3 times the base red scale at 0.2 s, and 1 from 0.5 s on.
                        float ratio = _redDotBumbAnimation.length == 0 ||
                                      timeSinceLastShot >= _redDotBumbAnimation[_redDotBumbAnimation.length - 1].time
                                          ? 1
                                          : 1 + _redDotBumbAnimation.Evaluate(timeSinceLastShot);

                        scale = new Vector3(_redIconScale.x*ratio, _redIconScale.y*ratio, 1);

                        // A null slot means the pool has no instance left; the enemy is skipped
                        // and the counter does not advance.
                        go = _redIconPool[redCountActivated];
                        if (go != null)
                        {
                            SetLayerHUD(go);
                            redCountActivated++;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        zValue = farClipYellowValue;
                        scale = new Vector3(_yellowIconScale.x, _yellowIconScale.y, 1);

                        go = _yellowIconPool[yellowCountActivated];
                        if (go != null)
                        {
                            SetLayerHUD(go);
                            yellowCountActivated++;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // Unlike the hut and card icons, enemy markers go on the plain -1..1 border
                    // with no inset for icon size.
                    Vector3 projectedPosition = ProjectPositionOnScreenBorder(screenPosition);

                    #region compute Rotate

                    float worldX;
                    // Points left of the HUD strip are pushed to its edge; x is then scaled by the
                    // aspect ratio into HUD units while y stays in -1..1.
                    if ((projectedPosition.x <= -1f + _xHudOffset))
                    {
                        worldX = (-1f + _xHudOffset)*_gameCameraRatio;
                    }
                    else
                    {
                        worldX = projectedPosition.x*_gameCameraRatio;
                    }

                    float worldY = projectedPosition.y;

                    var a = Vector2.right;
                    var b = new Vector2(worldX, worldY);

                    // Vector2.Angle is unsigned (0 to 180), so the sign of y picks above or below,
                    // turning the marker from the screen centre toward the enemy.
                    float angle = Vector2.Angle(a, b);
                    angle = worldY > 0 ? angle : -angle;
                    go.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

                    #endregion

                    go.transform.position = new Vector3(worldX, worldY, zValue) + _baseHudCameraPosition;
                    go.transform.localScale = scale;
                }
            }
        }
        // These are the numbers of red and yellow markers placed this frame.
        _yellowIconPool.NbInUseInstance = yellowCountActivated;
        _redIconPool.NbInUseInstance = redCountActivated;
    }

    /// <summary>
    /// Only the object and its direct children move to the HUD layer; deeper descendants keep their
    /// layer.
    /// </summary>
    private void SetLayerHUD(GameObject go)
    {
        go.layer = LayerMask.NameToLayer("HUD");
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Transform t = go.transform.GetChild(i);
            t.gameObject.layer = LayerMask.NameToLayer("HUD");
        }
    }


    #region CardStuff

    private void PowerCardHasBeenLooted(LootablePowerCardController sender)
    {
        // Nothing happens if no icon was tracked for this item, as when the pool had no instance
        // at drop time. The icon is wrapped in a one-item list to reuse RemoveIconsCard, then
        // dropped from the power map.
        if (_cardsIconsPower.ContainsKey(sender.ItemToLoot))
        {
            List<GameObject> removeList = new List<GameObject>();
            removeList.Add(_cardsIconsPower[sender.ItemToLoot]);
            RemoveIconsCard(removeList);
            _cardsIconsPower.Remove(sender.ItemToLoot);
        }
    }

    private void PassiveCardHasBeenLooted(LootablePassiveCardController sender)
    {
        if (_cardsIconsPassive.ContainsKey(sender.ItemToLoot))
        {
            List<GameObject> removeList = new List<GameObject>();
            removeList.Add(_cardsIconsPassive[sender.ItemToLoot]);
            RemoveIconsCard(removeList);
            _cardsIconsPassive.Remove(sender.ItemToLoot);
        }
    }

    private void PowerCardHasBeenEarned(LootablePowerCardController sender)
    {
        // A dropped card takes an icon from the shared pool, starts it at zero scale so the scale
        // curve grows it, and is tracked by both item and icon. A null instance means the drop
        // gets no icon. Dictionary.Add throws if the same item or icon is already tracked.
        Pool p = _powerCardIconPool;
        GameObject go = p.GetInstance();
        if (go != null)
        {
            SetLayerHUD(go);
            _cardsIconsPower.Add(sender.ItemToLoot, go);
            _activeCardsIcons.Add(go, new CardIconInfo(p, sender.GetPosition(), sender.OnFloorDuration));
            go.transform.localScale = Vector3.zero;
        }
    }

    private void PassiveCardHasBeenEarned(LootablePassiveCardController sender)
    {
        // Same as the power handler, but recorded in the passive map.
        Pool p = _powerCardIconPool;
        GameObject go = p.GetInstance();
        if (go != null)
        {
            SetLayerHUD(go);
            _cardsIconsPassive.Add(sender.ItemToLoot, go);
            _activeCardsIcons.Add(go, new CardIconInfo(p, sender.GetPosition(), sender.OnFloorDuration));
            go.transform.localScale = Vector3.zero;
        }
    }

    private void DisplayIconsForCards()
    {
        // Each icon's timer advances; expired ones are collected and the rest are drawn with scale
        // from _cardScaleAnimation at t and a world point lifted by _cardMoveUpAnimation, clamped
        // to the border only when that point is off screen. Expired icons are removed after the
        // loop, since changing the dictionary during foreach throws.
        List<GameObject> removalList = new List<GameObject>();

        foreach (KeyValuePair<GameObject, CardIconInfo> pair in _activeCardsIcons)
        {
            GameObject icon = pair.Key;
            pair.Value.t = pair.Value.t + Time.deltaTime;

            if (pair.Value.t >= pair.Value.duration)
            {
                removalList.Add(icon);
            }
            else
            {
                float zIndex;
                // Once t reaches _cardMoveUpAnimation.length, the curve is sampled at length minus
                // 0.001 instead of t, so the lift stops changing.
                if (pair.Value.t >= _cardMoveUpAnimation.length)
                {
                    zIndex = _cardMoveUpAnimation.Evaluate(_cardMoveUpAnimation.length - 0.001f);
                }
                else
                {
                    zIndex = _cardMoveUpAnimation.Evaluate(pair.Value.t);
                }

                icon.transform.localScale = _cardScaleAnimation.Evaluate(pair.Value.t)*_cardIconScale;

                ClampAnIconOnBorder(icon,
                                    WorldToScreenPosition(pair.Value.worldPosition + zIndex*Vector3.up),
                                    icon.transform.localScale, _hudCamera.farClipPlane - _cardIconZValueFromFarClip,
                                    false);
            }
        }

        RemoveIconsCard(removalList);
    }

    private void RemoveIconsCard(List<GameObject> removalList)
    {
        // Each icon leaves _activeCardsIcons and is returned through its
        // AutoDisposablePooledObject; callers clear their own item maps.
        foreach (GameObject icon in removalList)
        {
            _activeCardsIcons.Remove(icon);
            icon.GetComponent<AutoDisposablePooledObject>().AutoDispose();
        }
    }

    #endregion

    // Maths functions .............................................

    private Vector3 WorldToScreenPosition(Vector3 worldPosition)
    {
        // Maps viewport 0..1 to -1..1 with the centre at 0. Points behind the camera (z <= 0) are
        // negated first, which sends them to the mirrored side. Examples: viewport (0.75, 0.5)
        // becomes (0.5, 0); (0.3, 0.6, -2) becomes (-0.3, -0.6, 2), then (-1.6, -2.2, 3), outside.
        Vector3 viewportPos = _gameCamera.WorldToViewportPoint(worldPosition);
        viewportPos *= (viewportPos.z <= 0 ? -1 : 1);
        viewportPos = viewportPos*2 - Vector3.one;
        return viewportPos;
    }

    private bool IsOutside(Vector3 vViewportPos, float upLimit)
    {
        // The left edge is moved right by _xHudOffset; upLimit lowers the top edge, 0.9 for
        // enemies.
        return (vViewportPos.y > upLimit || vViewportPos.y < -1 ||
                vViewportPos.x < -1 + _xHudOffset || vViewportPos.x > 1);
    }

    private bool IsOutside(Vector3 vViewportPos, Vector2 scale)
    {
        // Outside test inset by the icon's size, with x divided by the aspect ratio because x is
        // later multiplied by it.
        return (vViewportPos.y > 1 - scale.y || vViewportPos.y < -1 + scale.y ||
                vViewportPos.x < -1 + scale.x/_gameCameraRatio + _xHudOffset ||
                vViewportPos.x > 1 - scale.x/_gameCameraRatio);
    }

    private void ProjectAnIconOnBorder(
        GameObject icon, Vector3 viewportPosition, Vector2 scale, float zValue, bool rotate)
    {
        Vector2 ratioClamp;
        // Inset the border by the icon's size. Example: scale 0.0185 and aspect 1.78 give limits
        // of about 0.9896 in x and 0.9815 in y. On the left half _xHudOffset is added before
        // scaling so the icon clears the HUD strip. Rotation happens only when rotate is true, and
        // every caller here passes false.
        ratioClamp.x = 1 - scale.x/_gameCameraRatio;
        ratioClamp.y = 1 - scale.y;
        Vector3 p = ProjectPositionOnScreenBorderWithClampRatio(viewportPosition, ratioClamp);

        float worldX;
        if (p.x < 0)
        {
            worldX = (p.x + _xHudOffset)*_gameCameraRatio;
        }
        else
        {
            worldX = p.x*_gameCameraRatio;
        }
        float worldY = p.y;

        if (rotate)
        {
            Vector2 a = Vector2.right;
            Vector2 b = new Vector2(worldX, worldY);

            float angle = Vector2.Angle(a, b);
            angle = worldY > 0 ? angle : -angle;
            icon.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }
        icon.transform.position = new Vector3(worldX, worldY, zValue) + _baseHudCameraPosition;
    }

    private void ClampAnIconOnBorder(
        GameObject icon, Vector3 viewportPosition, Vector2 scale, float zValue, bool rotate)
    {
        Vector2 ratioClamp;
        ratioClamp.x = 1 - scale.x/_gameCameraRatio;
        ratioClamp.y = 1 - scale.y;
        Vector3 p;

        // An on-screen point does not hide the icon; it is moved to the fixed position (2, 2, 0)
        // instead.
        if (IsOutside(viewportPosition, scale))
        {
            p = ProjectPositionOnScreenBorderWithClampRatio(viewportPosition, ratioClamp);

            float worldX;
            if (p.x < 0)
            {
                worldX = (p.x + _xHudOffset)*_gameCameraRatio;
            }
            else
            {
                worldX = p.x*_gameCameraRatio;
            }
            float worldY = p.y;

            if (rotate)
            {
                Vector2 a = Vector2.right;
                Vector2 b = new Vector2(worldX, worldY);
                float angle = Vector2.Angle(a, b);
                angle = worldY > 0 ? angle : -angle;
                icon.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
            icon.transform.position = new Vector3(worldX, worldY, zValue) + _baseHudCameraPosition;
        }
        else
        {
            icon.transform.position = new Vector3(2, 2, 0);
        }
    }

    private Vector3 ProjectPositionOnScreenBorderWithClampRatio(Vector3 viewportPos, Vector2 clampRatio)
    {
        // The border here is the rectangle ±clampRatio; the vector is scaled along its ray from
        // the centre until the chosen side's coordinate equals its limit.
        OutsideLocation side = WhichSide(viewportPos, clampRatio);

        switch (side)
        {
            case OutsideLocation.E_BOT:
                // Scaling both coordinates by p keeps the direction from the centre. Example:
                // (0.3, -2) with clamp y 0.98 gives p 0.49 and (0.147, -0.98).
                float p = -clampRatio.y/viewportPos.y;
                viewportPos.y = -clampRatio.y;
                viewportPos.x = viewportPos.x*p;
                break;
            case OutsideLocation.E_TOP:
                p = clampRatio.y/viewportPos.y;
                viewportPos.y = clampRatio.y;
                viewportPos.x = viewportPos.x*p;
                break;
            case OutsideLocation.E_LEFT:
                p = -clampRatio.x/viewportPos.x;
                viewportPos.x = -clampRatio.x;
                viewportPos.y = viewportPos.y*p;
                break;
            case OutsideLocation.E_RIGHT:
                p = clampRatio.x/viewportPos.x;
                viewportPos.x = clampRatio.x;
                viewportPos.y = viewportPos.y*p;
                break;
        }
        return viewportPos;
    }

    private Vector3 ProjectPositionOnScreenBorder(Vector3 viewportPos)
    {
        // Callers pass only points judged outside, so the divided coordinate is not zero. Example:
        // (3, 1) is on the right side, p = 1/3, giving (1, 0.333).
        OutsideLocation side = WhichSide(viewportPos);

        switch (side)
        {
            case OutsideLocation.E_BOT:
                float p = -1/viewportPos.y;
                viewportPos.y = -1;
                viewportPos.x = viewportPos.x*p;
                break;
            case OutsideLocation.E_TOP:
                p = 1/viewportPos.y;
                viewportPos.y = 1;
                viewportPos.x = viewportPos.x*p;
                break;
            case OutsideLocation.E_LEFT:
                p = -1/viewportPos.x;
                viewportPos.x = -1;
                viewportPos.y = viewportPos.y*p;
                break;
            case OutsideLocation.E_RIGHT:
                p = 1/viewportPos.x;
                viewportPos.x = 1;
                viewportPos.y = viewportPos.y*p;
                break;
        }
        return viewportPos;
    }

    private OutsideLocation WhichSide(Vector3 vViewportPos, Vector2 clampRatio)
    {
        var tmp = new Vector2(vViewportPos.x, vViewportPos.y);
        // Dividing by the clamp ratio first makes the diagonals run to the corners of the inset
        // rectangle.
        tmp.x /= clampRatio.x;
        tmp.y /= clampRatio.y;

        // bot means on or below y = -x, left means on or above y = x. Both give the left wedge,
        // bot alone the bottom, left alone the top, neither the right. Example: (3, 1) is neither,
        // so right.
        bool bot = tmp.y <= -tmp.x;
        bool left = tmp.x <= tmp.y;

        return bot ? (left ? OutsideLocation.E_LEFT : OutsideLocation.E_BOT) : (left ? OutsideLocation.E_TOP : OutsideLocation.E_RIGHT);
    }

    private OutsideLocation WhichSide(Vector3 viewportPos)
    {
        // Same diagonal split, without a clamp ratio, for the -1..1 square.
        bool bot = viewportPos.y <= -viewportPos.x;
        bool left = viewportPos.x <= viewportPos.y;

        return bot ? (left ? OutsideLocation.E_LEFT : OutsideLocation.E_BOT) : (left ? OutsideLocation.E_TOP : OutsideLocation.E_RIGHT);
    }
}
