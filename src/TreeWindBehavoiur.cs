/*
 * Sways the object like a tree. After a random delay of 0 to 1.5 seconds, it rotates about z
 * between 0 and amplitudeAngle along a cosine, and stretches its x scale slightly with the sway.
 * Start varies amplitudeAngle and angleSpeed by up to 10% per object, so separate trees move out
 * of step. It uses Time.time rather than Singleton.TimeMachine.
 */
using UnityEngine;
using System.Collections;

public class TreeWindBehavoiur : MonoBehaviour
{
	public float amplitudeAngle = -3;
	public float angleSpeed = 1;
	public Vector2 period = new Vector2(5f, 0f);
	public Vector2 periodOffset = new Vector2(0f, 0f);
	public Vector2 amplitude = new Vector2(0.03f, 0f);
	
	private bool started = false;
	private float startTime = 0f;
	
	private IEnumerator Waiter() {
		
		float wait_time = MathUtils.Random.Range(0.0f, 1.5f);
		
		yield return new WaitForSeconds( wait_time );
		
		started = true;
		
	}
	
	void Start ()
	{
		StartCoroutine( Waiter() );
		amplitudeAngle += MathUtils.Random.Range(-amplitudeAngle*0.1f, amplitudeAngle*0.1f);
		angleSpeed += MathUtils.Random.Range(-angleSpeed*0.1f, angleSpeed*0.1f);
	}
	
	void Update ()
	{	
		if( started )
		{
			if( startTime == 0)
				startTime = Time.time;
				
			// x runs from 0 to 1 and back, once every 2π / angleSpeed seconds.
			float x = ( 1.0f - Mathf.Cos( (Time.time - startTime ) * angleSpeed ) ) / 2.0f;
			transform.rotation = Quaternion.Euler(0, 0, amplitudeAngle * x);
	
			gameObject.transform.localScale = new Vector3(1f + Mathf.Sin(x * period.x + periodOffset.x) * amplitude.x, 1f, 1);
		}
	}
}
