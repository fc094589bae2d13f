/*
 * Animates one floating message in stages: it slides from _inPosition to _stayposition, stays
 * fully visible for _durationBeforeFade seconds, then fades out and destroys itself. Each stage
 * adds a new NGUI tweener whose completion message names the next method, so the chain runs
 * MoveIn, MoveInDone, Finish. With the default values a message lasts 0.5 + 2 + 0.5 = 3 seconds.
 * Finish reports to NotificationsManager, which starts the next queued message.
 */
using UnityEngine;

public class SkippableFloatingText : MonoBehaviour {

    [SerializeField]
    protected UILabel _text;

    [SerializeField]
    private UISprite _background;

    private UITweener _moveInTweener;
    [SerializeField]
    private float _moveInDuration = 0.5f;
    [SerializeField]
    private Vector3 _inPosition = new Vector3(-2000, 500, -20);

    private UITweener _fadeTweener;
    [SerializeField]
    private float _durationBeforeFade = 2;
    [SerializeField]
    private float _fadeDuration = 0.5f;
    [SerializeField]
    private Vector3 _stayposition = new Vector3(0, 500,-20);
    
    private UITweener _moveOutTweener;
    [SerializeField]
    private float _moveOutDuration = 0.5f;
    [SerializeField]
    private Vector3 _outPosition = new Vector3(2000, 500, -20);

    public void MoveIn(object[] args)
    {
        Init(args);
        InitAndLaunchTweeners();
    }

    /// <summary>
    /// Only a single non-null string argument is used; any other args leave the label as set in the
    /// prefab, and subclasses can override this to read their own args.
    /// </summary>
    protected virtual void Init(object[] args)
    {
        if (args != null && args.Length == 1 && args[0] != null && Valbezo.Extensions.ValbezoExtensions.IsDerivedFromType<string>(args[0].GetType()))
        {
            _text.GetComponent<UILabelValbezo>().KeyLoc = string.Empty;
            _text.text = (string)args[0];
        }

    }

    private void InitAndLaunchTweeners()
    {
        TweenPosition tweener = gameObject.AddComponent<TweenPosition>();
        tweener.from = _inPosition;
        tweener.to = _stayposition;
        tweener.duration = _moveInDuration;
        tweener.eventReceiver = gameObject;
        // NGUI finds this method by name on eventReceiver, so renaming MoveInDone or Finish breaks
        // the chain.
        tweener.callWhenFinished = "MoveInDone";
        _moveInTweener = tweener;
    }


    private void MoveInDone()
    {
        Destroy(_moveInTweener);
        _moveInTweener = null;
                
        TweenAlpha tweenerA = gameObject.AddComponent<TweenAlpha>();
        tweenerA.from = 1.0f;
        tweenerA.to = 0;
        tweenerA.duration = _fadeDuration;
        tweenerA.delay = _durationBeforeFade;
        tweenerA.eventReceiver = gameObject;
        tweenerA.callWhenFinished = "Finish";

        // The background gets the same fade but no callWhenFinished, so Finish and the manager
        // callback run once, from the label's fade only.
        if (_background != null)
        {
            tweenerA = _background.gameObject.AddComponent<TweenAlpha>();
            tweenerA.from = 1.0f;
            tweenerA.to = 0;
            tweenerA.duration = _fadeDuration;
            tweenerA.delay = _durationBeforeFade;
            tweenerA.eventReceiver = _background.gameObject;
        }
        _fadeTweener = tweenerA;
    }

    private void Finish()
    {
        Destroy(gameObject);
        NotificationsManager.OnFloatingTextFinished();
    }

    /// <summary>
    /// Starts from the current position, so it can cut the slide-in short; the move-in tween is
    /// removed first so two position tweens do not compete, and a second call while moving out is
    /// refused.
    /// </summary>
    private void MoveOut()
    {
        if (_moveOutTweener != null)
        {
            ValbezoDebug.LogError("[SkippableFloatingText] already moving out");
            return;
        }
        if (_moveInTweener != null)
        {
            Destroy(_moveInTweener);
            _moveInTweener = null;
        }
        TweenPosition tweener = gameObject.AddComponent<TweenPosition>();
        tweener.from = transform.localPosition;
        tweener.to = _outPosition;
        tweener.duration = _moveOutDuration;
        tweener.eventReceiver = gameObject;
        tweener.callWhenFinished = "Finish";
        _moveOutTweener = tweener;
    }
}
