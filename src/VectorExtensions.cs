/// <summary>
/// A very useful extensions to make Vector2 - Vector3 transitions
/// easier by just adding .ToVector2() or .ToVector3() to the end.
/// </summary>
using UnityEngine;

public static class VectorExtensions
{
	/// <summary>
	/// Drops z or sets it to 0; same as MathUtils.Vector3FromVector2 and Vector2FromVector3.
	/// </summary>
	public static Vector3 ToVector3(this Vector2 v2)
	{
		return new Vector3(v2.x, v2.y, 0);
	}

	public static Vector2 ToVector2(this Vector3 v3)
	{
		return new Vector2(v3.x, v3.y);
	}
}
