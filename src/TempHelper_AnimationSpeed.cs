using UnityEngine;

// Apply to object with animation to get an ability to control animation's speed in editor.
// Set speed > 1 to speed the animation up.
public class TempHelper_AnimationSpeed : MonoBehaviour
{
	AnimationState state;
	public float speed = 1;

	private void Start()
	{
		// Controls only the default clip's state; other clips are unaffected.
		state = GetComponent<Animation>()[GetComponent<Animation>().clip.name];
	}

	private void Update()
	{
		state.speed = speed;
	}
}
