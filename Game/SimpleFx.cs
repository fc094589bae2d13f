/*
 * Plays a set of inspector-configured effect elements together and reports when all of them have
 * ended. Awake subscribes to the in-game pause, resume and exit events and drops each element that
 * fails its quality or validity check. A failing check may also destroy scene objects. It then
 * merges the survivors into one list and hides the particle systems. StartFx plays every element,
 * and Update polls them each frame until none reports playing. It then finishes them and raises
 * OnEndFxEvent. StopFx lets elements wind down, while StopImmediate ends everything at once.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

/// <summary>
/// Simple FX are a collection of particle systems, animations, sounds, camera shakes, static objects and tweens,
/// that are played when StartFx() is called on this object.
/// 
/// Some features : 
///     - The random animation element allows you to choose randomly between multiple animations.
///     - The random sound element allows you to choose randomly between multiple sounds.
///     - Elements whose quality requirements are not met are removed when the object awakes.
/// </summary>
public class SimpleFx : AbstractStoppableFx
{
    #region Fields
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<ParticleSystemInfo> _particleSystemsAtStart = new List<ParticleSystemInfo>();
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<RandomAnimation> _animationsAtStart = new List<RandomAnimation>();
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<RandomSound> _soundsAtStart = new List<RandomSound>();
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<CameraShakeInfo> _cameraShakeAtStart = new List<CameraShakeInfo>();
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<StaticFxElement> _staticElementAtStart = new List<StaticFxElement>();
    // This list is set when the object is created only! (only the one given in inspector)
    [SerializeField]
    List<TweenFxElement> _tweenElementAtStart = new List<TweenFxElement>();

    /// <summary>
    /// Passed to every element's Play; an element loops only when its own _inheritLooping is also
    /// set.
    /// </summary>
    [SerializeField]
    bool _loop = false;


    /// <summary>
    /// Merged list of every element that passed IsGood, in the order particles, animations, sounds,
    /// shakes, statics, tweens; every play, poll, pause and stop call walks this list in that
    /// order.
    /// </summary>
    List<SimpleFxElement> _elementsAtStart = new List<SimpleFxElement>();

    /// <summary>
    /// True from StartFx until Update finds no element playing or StopImmediate runs; it gates
    /// Update, OnPause, OnResume and a second StartFx.
    /// </summary>
    bool _playing = false;

    #endregion

    #region Properties

    /// <summary>
    /// Read only when StartFx passes it to Play, so changing it affects the next start, not a
    /// running one.
    /// </summary>
    public bool Loop
    {
        set
        {
            _loop = value;
        }
    }

    public bool Playing
    {
        get
        {
            return _playing;
        }
    }
    #endregion 

    #region Abstract methods
    /// <summary>
    /// Tracks whether the event handlers are still attached, so they are removed exactly once,
    /// either by the exit event or by destruction.
    /// </summary>
    bool _registeredOnExitScene = false;
    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            // Also runs OnSceneWillExit, so destruction without a prior exit event gets the same
            // cleanup.
            OnStartExitScene();
        }
    }
    #endregion

    #region Fx methods
    void Awake()
    {
        // These are static events; they must be removed in OnStartExitScene, or they would keep
        // invoking this object's handlers.
        InGameStageHelper.PauseEvent += OnPause;
        InGameStageHelper.ResumeEvent += OnResume;
        InGameStageHelper.StartExitEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        int nFxRemoved = 0;

        // RemoveAll drops null entries and those failing IsGood; IsGood may destroy components or
        // objects as a side effect before the entry is removed.
        nFxRemoved += _particleSystemsAtStart.RemoveAll(p => p == null || !p.IsGood(gameObject.name));
        nFxRemoved += _animationsAtStart.RemoveAll(a => a == null || !a.IsGood(gameObject.name));
        nFxRemoved += _soundsAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));
        nFxRemoved += _cameraShakeAtStart.RemoveAll(c => c == null || !c.IsGood(gameObject.name));
        nFxRemoved += _staticElementAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));
        nFxRemoved += _tweenElementAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));

        // Cast is needed because a list of a subclass is not a list of SimpleFxElement.
        _elementsAtStart.AddRange(_particleSystemsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_animationsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_soundsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_cameraShakeAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_staticElementAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_tweenElementAtStart.Cast<SimpleFxElement>());

        // Finish deactivates each particle system's GameObject, so it stays hidden until Play
        // reactivates it.
        foreach (ParticleSystemInfo info in _particleSystemsAtStart)
            info.Finish();
    }

    void Update()
    {
        if (!_playing)
            return;

        if (InGameStageHelper.Paused)
            return;

        // Any element reporting true keeps the whole fx playing for this frame.
        bool playing = false;
        foreach (SimpleFxElement info in _elementsAtStart)
        {
            // info.Update() comes first so every element is polled each frame; writing playing ||
            // info.Update() would skip the remaining elements once one reported true.
            playing = info.Update() || playing;
        }

        // Reached only when every element reports false; a looping element that keeps reporting
        // true delays this until it is stopped.
        if (!playing)
        {
            _playing = false;
            
            foreach (SimpleFxElement info in _elementsAtStart)
                info.Finish();

            OnEndFxEvent();
        }
    }

    /// <summary>
    /// Ignored while not playing, since elements that never had Play called have nothing to pause.
    /// </summary>
    void OnPause()
    {
        if (!_playing)
            return;

        foreach (SimpleFxElement info in _elementsAtStart)
            info.Pause();
    }

    void OnResume()
    {
        if (!_playing)
            return;

        foreach (SimpleFxElement info in _elementsAtStart)
            info.Resume();
    }

    /// <summary>
    /// Clearing the flag keeps OnDestroy from unsubscribing again.
    /// </summary>
    void OnStartExitScene()
    {
        InGameStageHelper.PauseEvent -= OnPause;
        InGameStageHelper.ResumeEvent -= OnResume;
        InGameStageHelper.StartExitEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
        OnSceneWillExit();
    }


    /// <summary>
    /// A second call while playing only logs a warning, so elements are never played twice over.
    /// </summary>
    public override void StartFx()
    {
        if (_playing)
        {
            ValbezoDebug.LogWarning("[SimpleFx] " + gameObject.name + " Already playing!");
            return;
        }

        _playing = true;

        foreach (SimpleFxElement info in _elementsAtStart)
            info.Play(transform, _loop);

        // Starting while the game is already paused plays the elements and then pauses them at
        // once; for example, particle playback speed becomes 0 until the next resume event.
        if (InGameStageHelper.Paused)
            OnPause();
    }

    /// <summary>
    /// This method asks each element of the fx to stop (not immediately: the fx ends once no element is playing anymore)
    /// </summary>
    public override void StopFx()
    {
        // _playing is left unchanged; Update ends the fx once elements such as particles and fades
        // report done.
        foreach (SimpleFxElement info in _elementsAtStart)
            info.Stop();
    }

    /// <summary>
    /// This method forces the completion of the SimpleFx
    /// </summary>
    public void StopImmediate()
    {
        // The early return ensures OnEndFxEvent is raised at most once per play.
        if (!_playing)
        {
            return;
        }

        foreach (SimpleFxElement info in _elementsAtStart)
        {
            // The base StopImmediate falls back to Stop; Finish then resets the element just as a
            // natural end would.
            info.StopImmediate();
            info.Finish();
        }

        _playing = false;

        OnEndFxEvent();
    }
    #endregion

    /// <summary>
    /// Base for all element kinds. The default hooks do nothing, and the default Update returns
    /// false, so an element without an override counts as finished on the first poll.
    /// </summary>
    [System.Serializable]
    abstract class SimpleFxElement
    {
        public enum ERequirementTooHighBehavior
        {
            NONE, DESTROY_COMPONENT, DESTROY_GAME_OBJECT, DESTROY_CHILDREN, DESTROY_CHILDREN_AND_COMPONENT
        }

        /// <summary>
        /// The current quality must lie between minimum and maximum, both inclusive, for the
        /// element to be kept.
        /// </summary>
        [SerializeField]
        QualityConfig _minimumConfigRequirement;
        [SerializeField]
        QualityConfig _maximumConfigRequirement = Valbezo.QualityConfig.UltraHighConfig;
        [SerializeField]
        ERequirementTooHighBehavior _notGoodBehavior;

        /// <summary>
        /// Out-of-range quality applies _notGoodBehavior to GetInternalComponent's result and
        /// returns false. Only in-range elements reach IsGoodInternal. Sound, shake and tween
        /// elements return no component, so they are only dropped and nothing is destroyed.
        /// </summary>
        public bool IsGood(string sGameObjectName)
        {
            QualityConfig currentConfig = QualityConfigSystem.Instance.CurrentConfig;
            if (currentConfig < _minimumConfigRequirement || currentConfig > _maximumConfigRequirement)
            {
                Component c = GetInternalComponent();

                if (c != null)
                {
                    switch (_notGoodBehavior)
                    {
                        case ERequirementTooHighBehavior.DESTROY_COMPONENT:
                            GameObject.Destroy(c);
                            break;
                        case ERequirementTooHighBehavior.DESTROY_GAME_OBJECT:
                            GameObject.Destroy(c.gameObject);
                            break;
                        case ERequirementTooHighBehavior.DESTROY_CHILDREN:
                        case ERequirementTooHighBehavior.DESTROY_CHILDREN_AND_COMPONENT:
                            // GameObject.Destroy is deferred until the end of the frame, so
                            // destroying children while iterating the transform does not disturb
                            // the loop.
                            foreach (Transform t in c.transform)
                                GameObject.Destroy(t.gameObject);
                            if (_notGoodBehavior == ERequirementTooHighBehavior.DESTROY_CHILDREN_AND_COMPONENT)
                                GameObject.Destroy(c);
                            break;
                        case ERequirementTooHighBehavior.NONE:
                        default:
                            break;
                    }
                }
                // Returns false even for NONE, so the element is still removed from the lists.
                return false;
            }

            return IsGoodInternal(sGameObjectName);
        }

        protected abstract bool IsGoodInternal(string sGameObjectName);

        protected virtual Component GetInternalComponent()
        {
            return null;
        }

        public virtual void Play(Transform t, bool loop)
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void StopImmediate()
        {
            Stop();
        }

        /// <summary>
        /// The return value tells SimpleFx whether this element is still running.
        /// </summary>
        public virtual bool Update()
        {
            return false;
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        public virtual void Finish()
        {
        }
    }

    [System.Serializable]
    class ParticleSystemInfo : SimpleFxElement
    {
        [SerializeField]
        ParticleSystem _particleSytem;
        [SerializeField]
        bool _inheritLooping = false;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _particleSytem != null;
        }

        protected override Component GetInternalComponent()
        {
            return _particleSytem;
        }

        public override void Play(Transform t, bool loop)
        {
            _particleSytem.gameObject.SetActive(true);
            // Loops only when the fx Loop flag and this element's _inheritLooping are both true.
            _particleSytem.loop = loop && _inheritLooping;
            _particleSytem.enableEmission = true;
            // The false argument limits Play, Stop and Clear to this system and not its children.
            _particleSytem.Play(false);
        }

        public override void Stop()
        {
            // Emission stops but live particles remain, so IsAlive keeps Update true until they
            // die out, which lets the fx end naturally.
            _particleSytem.Stop(false);
            _particleSytem.enableEmission = false;
        }

        public override void StopImmediate()
        {
            _particleSytem.Stop(false);
            _particleSytem.enableEmission = false;
            // Clearing removes live particles, so IsAlive turns false on the next poll.
            _particleSytem.Clear(false);
        }

        public override bool Update()
        {
            return _particleSytem.IsAlive(false);
        }

        public override void Pause()
        {
            // Pause is done through playback speed; Resume sets it back to 1 regardless of any
            // earlier speed.
            _particleSytem.playbackSpeed = 0.0f;
        }

        public override void Resume()
        {
            _particleSytem.playbackSpeed = 1.0f;
        }

        public override void Finish()
        {
            // Hides the object after playback; the next Play reactivates it.
            _particleSytem.gameObject.SetActive(false);
        }

    }

    [System.Serializable]
    class RandomAnimation : SimpleFxElement
    {

        [SerializeField]
        Animation _animationObject;
        [SerializeField]
        bool _inheritLooping = false;
        [SerializeField]
        List<string> _randomAnimationToPlay = new List<string>();

        string _chosenClip;
        float _oldAnimationSpeed;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            // Needs either a list of clip names or a default clip to fall back on.
            return _animationObject != null && (_randomAnimationToPlay.Count > 0 || _animationObject.clip != null);
        }

        protected override Component GetInternalComponent()
        {
            return _animationObject;
        }

        public override void Play(Transform t, bool loop)
        {
            // An empty list uses the default clip. Otherwise Random.Range with an exclusive upper
            // bound picks uniformly, so with 3 names the index is 0, 1 or 2.
            if (_randomAnimationToPlay.Count == 0)
                _chosenClip = _animationObject.clip.name;
            else
                _chosenClip = _randomAnimationToPlay[UnityEngine.Random.Range(0, _randomAnimationToPlay.Count)];

            // WrapMode.Once lets isPlaying fall to false at the clip's end, which ends this
            // element.
            _animationObject.wrapMode = loop && _inheritLooping ? WrapMode.Loop : WrapMode.Once;
            _animationObject.Play(_chosenClip);
        }

        public override void Stop()
        {
            _animationObject.Stop(_chosenClip);
        }

        public override bool Update()
        {
            // Reports whether the Animation component is playing any clip, not only the chosen
            // one.
            return _animationObject.isPlaying;
        }

        public override void Pause()
        {
            // Saves the clip speed before zeroing it, so Resume restores it; for example, 1.5
            // comes back as 1.5.
            _oldAnimationSpeed = _animationObject[_chosenClip].speed;
            _animationObject[_chosenClip].speed = 0.0f;
        }

        public override void Resume()
        {
            _animationObject[_chosenClip].speed = _oldAnimationSpeed;
        }

        /// <summary>
        /// Finish runs from Update or StopImmediate only after Play has set _chosenClip. It samples
        /// the clip at time 0 with full weight to apply its first pose, then disables the state.
        /// </summary>
        public override void Finish()
        {
            // Reset the play heads, we're gonna mess about with then guys!
            AnimationState animState = _animationObject[_chosenClip];
            animState.enabled = true;
            animState.time = 0.0f;
            animState.weight = 1.0f;
            _animationObject.Sample();
            animState.enabled = false;
        }
    }

    [System.Serializable]
    class RandomSound : SimpleFxElement
    {
        [SerializeField]
        List<AudioClip> _randomSoundToPlay = new List<AudioClip>();
        [SerializeField]
        float _fadeOutTime = 1.0f;
        [SerializeField]
        float _fadeInTime = 1.0f;
        [SerializeField]
        bool _inheritLooping = false;
        [SerializeField]
        bool _fadeOut = false;
        [SerializeField]
        bool _fadeIn = false;

        /// <summary>
        /// Runtime fade and playback state, reset on every Play.
        /// </summary>
        float _baseVolume = 1.0f;
        float _inverseFadeOutTime = 0.0f;
        bool _fadingOut = false;
        float _inverseFadeInTime = 0.0f;
        bool _fadingIn = false;
        float _timeAccu = 0.0f;
        AudioSource _audioSource = null;
        bool _paused = false;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _randomSoundToPlay.Count != 0;
        }

        public override void Play(Transform t, bool loop)
        {
            // Picks a random clip and plays it at the fx position; looping needs both the fx flag
            // and _inheritLooping.
            _audioSource = AudioManagerHelper.PlaySoundAtPos(_randomSoundToPlay[UnityEngine.Random.Range(0, _randomSoundToPlay.Count)], t.position, loop && _inheritLooping);
            if (_audioSource != null)
            {
                // Parenting to the fx transform makes the sound follow it, and the source's
                // initial volume becomes the fade target.
                _audioSource.transform.parent = t;
                _baseVolume = _audioSource.volume;
                _audioSource.volume = _fadeIn ? 0.0f : _baseVolume;
            }

            // Reciprocal of the fade time, with zero or negative times replaced by 0.01 s. For
            // example, 0.5 s gives 2, so alpha reaches 1 after 0.5 s of accumulated deltaTime.
            _inverseFadeOutTime = 1.0f / (_fadeOutTime <= 0.0f ? 0.01f : _fadeOutTime);
            _inverseFadeInTime = 1.0f / (_fadeInTime <= 0.0f ? 0.01f : _fadeInTime);
            _timeAccu = 0.0f;
            _fadingIn = _fadeIn;
            _fadingOut = false;
            _paused = false;
        }

        public override void Stop()
        {
            // With fade-out, Update fades and stops the sound later; otherwise it stops now.
            // Either way, any fade-in is cancelled and the timer restarts.
            if (_audioSource != null)
            {
                _timeAccu = 0.0f;
                if (_fadeOut)
                {
                    _fadingOut = true;
                    _fadingIn = false;
                }
                else
                {
                    _fadingIn = false;
                    _audioSource.Stop();
                }
            }
        }

        public override void StopImmediate()
        {
            if (_audioSource != null)
                _audioSource.Stop();
        }

        public override bool Update()
        {
            // A missing, inactive or disabled source makes the element count as finished.
            if (_audioSource == null || !_audioSource.gameObject.activeInHierarchy || !_audioSource.enabled)
                return false;

            if (_fadingIn)
            {
                _timeAccu += Time.deltaTime;
                // With a 1 s fade-in and 0.25 s accumulated, alpha is 0.25 and the volume is a
                // quarter of the base.
                float alpha = _timeAccu * _inverseFadeInTime;
                if (alpha >= 1.0f)
                {
                    _fadingIn = false;
                    _audioSource.volume = _baseVolume;
                }
                else
                {
                    _audioSource.volume = _baseVolume * alpha;
                }
            }

            if (_fadingOut)
            {
                _timeAccu += Time.deltaTime;
                float alpha = _timeAccu * _inverseFadeOutTime;
                if (alpha >= 1.0f)
                {
                    // Restores the base volume before stopping, so the source is not left silent.
                    _audioSource.volume = _baseVolume;
                    _audioSource.Stop();
                }
                else
                {
                    _audioSource.volume = _baseVolume * (1.0f - alpha);
                }
            }

            // A paused source reports not playing, so _paused keeps the element alive. Once it is
            // finished, the source is released, and later Stop, Pause and Resume calls do nothing.
            bool stillPlaying = _audioSource.isPlaying || _paused;
            if (!stillPlaying)
                _audioSource = null;

            return stillPlaying;
        }

        public override void Pause()
        {
            if (_audioSource != null)
            {
                _audioSource.Pause();
                _paused = true;
            }
        }

        public override void Resume()
        {
            // Resumes only a source that is still active and enabled; otherwise it stays flagged
            // as paused.
            if (_audioSource != null && _audioSource.gameObject.activeInHierarchy && _audioSource.enabled)
            {
                _audioSource.Play();
                _paused = false;
            }
        }
    }


    /// <summary>
    /// This element is a wrapper for a single amortized shake
    /// </summary>
    [System.Serializable]
    class CameraShakeInfo : SimpleFxElement
    {
        [SerializeField]
        float _scale = 1.0f;
        [SerializeField]
        float _frequency = 32.0f;
        [SerializeField]
        float _duration = 1.0f;
        [SerializeField]
        float _amortizement = 2.0f;
        [SerializeField]
        float _startDuration = 0.05f;
        [SerializeField]
        bool _inheritLooping = false;
		[SerializeField]
		bool _fadeWithDistance = false;
		[SerializeField] 
		float _fadeDistance = 100.0f;

        /// <summary>
        /// Set only for looping shakes; one-shot shakes are not tracked, so Update returns false
        /// and this element counts as done on the first poll.
        /// </summary>
        AmortizedRandomShake _shake = null;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            // Both the start and total durations must be positive for the element to be kept.
            return _startDuration > 0.0f && _duration > 0.0f;
        }

        public override void Play(Transform t, bool loop)
        {
            if (_inheritLooping && loop)
            {
				// With _fadeWithDistance, the fade distance and the fx transform are passed so the
				// shake can depend on distance.
				if (_fadeWithDistance)
					_shake = ShackableCameraController.AddLoopingRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration, _fadeDistance, t);
				else
					_shake = ShackableCameraController.AddLoopingRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration);
            }
            else
            {
				if (_fadeWithDistance)
					ShackableCameraController.AddAmortizedRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration, _fadeDistance, t);
				else
					ShackableCameraController.AddAmortizedRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration);
            }
        }

        public override void Stop()
        {
            // Stopping the looping shake and clearing the reference makes Update return false from
            // then on.
            if (_shake != null)
            {
                _shake.StopFx();
                _shake = null;
            }
        }

        public override bool Update()
        {
            return _shake != null;
        }

        public override void Pause()
        {
        }

        public override void Resume()
        {
        }
    }

    /// <summary>
    /// Has no playback behaviour; it exists so the quality requirement behaviours can act on its
    /// GameObject's transform.
    /// </summary>
    [System.Serializable]
    class StaticFxElement : SimpleFxElement
    {
        [SerializeField]
        GameObject _go;

        protected override Component GetInternalComponent()
        {
            return _go != null ? _go.transform : null;
        }

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _go != null;
        }
    }

    [System.Serializable]
    class TweenFxElement : SimpleFxElement
    {
        public UITweener _tweens;
 
        List<UITweener> _tweensPlaying = new List<UITweener>();

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            // GetComponents on a component searches its GameObject, so at least one UITweener must
            // be on the same object as _tweens.
            return _tweens != null && _tweens.GetComponents<UITweener>().Length > 0;
        }

        public override void Play(Transform t, bool loop)
        {
            // Every UITweener on that object is reset, hooked to OnFinishedTween, played and
            // tracked; the loop flag is ignored here.
            foreach(UITweener tween in _tweens.gameObject.GetComponents<UITweener>())
            {
                tween.Reset();
                // Assignment replaces any earlier onFinished handler on that tween.
                tween.onFinished = OnFinishedTween;
                tween.Play(true);
                _tweensPlaying.Add(tween);
            }
        }

        public override void Stop()
        {
        }

        public override bool Update()
        {
            // The element stays playing until every tracked tween has reported finished.
            if(_tweensPlaying.Count > 0)
            {
                return true;
            }
            return false;
        }

        public override void Pause()
        {

        }

        public override void Resume()
        {

        }

        public override void Finish()
        {

        }

        /// <summary>
        /// Removes a finished tween from the list and disables it; a tween not in the list is only
        /// logged.
        /// </summary>
        private void OnFinishedTween(UITweener tweenFinished)
        {
            if(_tweensPlaying.Contains(tweenFinished))
            {
                _tweensPlaying.Remove(tweenFinished);
                tweenFinished.enabled = false;
            }
            else
            {
                ValbezoDebug.Log("A tween was playing and wasn't in _tweensPlaying list. ");
            }
        }
    }

}
