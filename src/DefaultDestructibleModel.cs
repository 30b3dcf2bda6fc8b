using UnityEngine;

public abstract class BaseDestructibleModel :  MonoBehaviour
{
	public abstract void OnItemHitPointsChanged(float fHitPoints);
}

// this model is used in case if destructible does not have the right model
public class DefaultDestructibleModel : BaseDestructibleModel
{
	public tk2dSpriteAnimator animatedSprite; 
	// Use this for initialization
	void Start () {
		// Falls back to an animator on this object when none is assigned.
		if (animatedSprite == null)
			animatedSprite = GetComponent<tk2dSpriteAnimator>();
	}
	public override void OnItemHitPointsChanged(float fHitPoints)
	{
	}
}
