using UnityEngine;

public class ClimbAnimationObserver : MonoBehaviour {
	
	[SerializeField] Animation _characterAnimation;
	AnimationState _climbAnimationState;
    [SerializeField] private Transform _boneRootTransform;
	
	// Use this for initialization
	void Start () {
        Character character = GetComponent<Character>();
		_climbAnimationState = _characterAnimation["Climb01"];
		
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(_characterAnimation.IsPlaying("Climb01"))
		{
			//The sum of the weights of all animations should be equal to 1. We remove the weight of the current animation
            //to determine at which percent the bone transformation should be applied
            float weightSum = 0f;
            foreach (AnimationState state in _characterAnimation)
            {
                weightSum+= state.weight;
            }

            float weighDelta = _climbAnimationState.weight / weightSum;

            Vector3 offset = _boneRootTransform.localPosition;
            
			//Modulate the translation according to the animation weight.
            _boneRootTransform.localPosition = weighDelta * offset;
            Debug.DrawLine(transform.position, _boneRootTransform.position);

            float lineLength = 3;

            Debug.DrawLine(transform.position - lineLength * Vector3.left, transform.position + lineLength * Vector3.left);
            Debug.DrawLine(transform.position - lineLength * Vector3.up, transform.position + lineLength * Vector3.up);
            Debug.DrawLine(transform.position - lineLength * Vector3.forward, transform.position + lineLength * Vector3.forward);
		}
		else if(_characterAnimation.isPlaying)//Another animation is played, reset the bone.
		{
			_boneRootTransform.localPosition = Vector3.zero;
		}
	}
}
