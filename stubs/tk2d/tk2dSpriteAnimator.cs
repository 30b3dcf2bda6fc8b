// Stand-in for the 2D Toolkit (tk2d) library: tk2dSpriteAnimator. Plain: src only holds a
// reference to it, so it has no members of its own.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
}
