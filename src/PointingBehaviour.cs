/*
 * While Enabled, swings the object between MoveVector and the local origin and, if ScaleSprite is
 * set, scales its tk2dSprite between EndingScale and StartingScale in step; Time is the number of
 * full cycles per second.
 */
using UnityEngine;

public class PointingBehaviour : MonoBehaviour
{
	public Vector2 MoveVector = Vector2.zero;

	public Vector2 StartingScale = Vector2.one;
	public Vector2 EndingScale = Vector2.one;

	public float Time = 1f;

	public bool Enabled = false;

	private float t;

	public bool ScaleSprite = true;
	private tk2dSprite arrowSprite;

	// Use this for initialization
	void Start ()
	{
		if (ScaleSprite)
			arrowSprite = gameObject.GetComponent<tk2dSprite> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Enabled) {
			t += Singleton.TimeMachine.deltaTimeReal * Time;

			// The cosine maps to 0..1 and is 1 when t is 0, so after Enable(true) the object
			// starts at MoveVector with EndingScale and reaches the origin with StartingScale half
			// a cycle later.
			float pingPong = Mathf.Cos (t * Mathf.PI * 2.0f) / 2.0f + 0.5f;

			Vector2 pos = Vector2.Lerp ((Vector2)Vector3.zero, MoveVector, pingPong);
			transform.localPosition = new Vector3 (pos.x, pos.y, transform.localPosition.z);

			if (ScaleSprite)
				arrowSprite.scale = Vector3.Lerp ((Vector3)StartingScale, (Vector3)EndingScale, pingPong);
		}
	}
	
	public void Enable(bool enable)
	{
		Enabled = enable;

		//enabling always restarts the animation
		if (enable)
			t = 0f;
	}
}
