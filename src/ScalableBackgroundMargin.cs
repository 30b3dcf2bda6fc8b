/*
 * Holds an editor-set margin size and center, with no behavior of its own.
 */
using UnityEngine;

public class ScalableBackgroundMargin : MonoBehaviour 
{

    public Vector2 marginSize = new Vector2(100, 100);
    public Vector2 marginCenter = new Vector2(0, 0);

}
