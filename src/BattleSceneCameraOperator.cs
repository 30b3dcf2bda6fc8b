using UnityEngine;

/// <summary>
/// Camera operator of the battle scene, which also tells whether a point of the world is in view.
/// </summary>
public class BattleSceneCameraOperator : BaseCameraOperator
{
	public bool IsWorldPointVisibleOnScreen(Vector3 worldPoint)
	{
		Vector2 screenPoint = GameCamera.WorldToScreenPosition(worldPoint);

		return screenPoint.x >= 0f && screenPoint.x <= GameCamera.GetPixelWidth() &&
			screenPoint.y >= 0f && screenPoint.y <= GameCamera.GetPixelHeight();
	}
}
