/*
 * Wobbles the object's local scale around 1 on x and y with two sine waves; with amplitude 0.1
 * each axis swings between 0.9 and 1.1, and z scale is set to 0 every frame.
 */
using UnityEngine;

public class GellyBehaviour : MonoBehaviour
{
	public Vector2 period = new Vector2(5f, 5f);
	public Vector2 periodOffset = new Vector2(0f, 0.8f);
	public Vector2 amplitude = new Vector2(0.1f, 0.1f);

	private float _fTimeCounter;

	// Use this for initialization
	void Start () {
		_fTimeCounter = 0;
	}

	// Update is called once per frame
	void Update () {
        _fTimeCounter += (Singleton.TimeMachine.deltaTimeReal) * 0.65f;

        gameObject.transform.localScale = new Vector3(1f + Mathf.Sin(_fTimeCounter * period.x + periodOffset.x) * amplitude.x, 1f + Mathf.Sin(_fTimeCounter * period.y + periodOffset.y) * amplitude.y, 0);
	}
}
