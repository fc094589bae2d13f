/*
 * Hittable decoration that removes itself at start unless a graphics setting enables it, and on
 * death plays a feather particle burst where the hidden mesh was. Start randomizes each
 * animation's start time and, when sprite shadows are off, destroys child renderers named with
 * "Shadow". Update deactivates the whole object once the burst finishes. Pause, resume and
 * scene-exit handlers are subscribed only when a particle system is found, and are removed either
 * at scene exit or in OnDestroy, whichever comes first.
 */
using UnityEngine;

public class CocotteController : Hittable
{
    [SerializeField] private ParticleSystem _featherExplosion;
    [SerializeField] private GameObject _objectToHide;

    private bool _isPlayingFx;
    private bool _registeredOnExitScene;

    private void OnDestroy()
    {
        // Still subscribed here means the scene-exit event never fired, so the handlers are
        // removed now to keep the static events from calling a destroyed object.
        if(_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

	void Start ()
    {
        if (!GraphConfigManagementBFF.CocotteActivated)
        {
            Destroy(this.gameObject);
            // Destroy is deferred to the end of the frame, so the return stops the rest of the
            // setup from running on a doomed object.
            return;
        }

        // The serialized reference is replaced by whatever particle system is found among the
        // children.
        _featherExplosion = GetComponentInChildren<ParticleSystem>();

        // The pause and resume handlers use the particle system directly, so they are hooked up
        // only when one exists.
        if (_featherExplosion!=null)
        {
            InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
            _registeredOnExitScene = true;
            InGameScene.PauseEvent += OnPause;
            InGameScene.ResumeEvent += OnResume;
        }

        Animation animations = GetComponentInChildren<Animation>();
        foreach (AnimationState animation in animations)
        {
            // A random start point for each clip keeps several instances from animating in step.
            animation.time = Random.Range(0, animation.length);
        }

        if (!GraphConfigManagementBFF.SpriteShadowActivated)
        {
            MeshRenderer[] myMeshRenderers = GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer myMeshRenderer in myMeshRenderers)
            {
                //  We should not use String comparison but to speed up the modification, I keep this method.
                if (myMeshRenderer.name.Contains("Shadow"))
                {
                    Destroy(myMeshRenderer.gameObject);
                }
            }
        }
    }

    void Update ()
    {
        // Waits for the burst started in SpecificDeath to end before hiding the root.
        if (_isPlayingFx && !_featherExplosion.isPlaying)
        {
            _isPlayingFx = false;
            this.gameObject.SetActive(false);
        }
    }

    public override void SpecificHit(DamageProperties info)
    {
    }

    public override void SpecificDeath(DamageProperties info)
    {
        if(_objectToHide != null)
        {
            if(_featherExplosion != null)
            {
                _featherExplosion.transform.position = _objectToHide.transform.position;
                _isPlayingFx = true;
                _featherExplosion.Play();
            }
        
            // Without a particle system only this child is hidden, and the root stays active
            // because _isPlayingFx is never set.
            _objectToHide.SetActive(false);
        }

    }

    void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
    }

    void OnPause()
    {
        // Zero playback speed freezes the burst mid-flight, and OnResume restores normal speed.
        _featherExplosion.playbackSpeed = 0;
    }
    void OnResume()
    {
        _featherExplosion.playbackSpeed = 1;
    }
}
