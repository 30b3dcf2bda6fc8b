/*
 * Keeps an arrow on the edge of a GUI area, pointing at a projectile that has left the battle
 * camera's view, and destroys itself once that projectile is gone. SetProjectileRef supplies the
 * projectile and two GUI anchors that mark the area's corners. Update shows or hides the arrow by
 * visibility and, while the projectile is off screen, calls UpdateIndicatorPosition. That method
 * picks a side, rotates the arrow and moves the control onto that edge.
 */
using UnityEngine;

public class ProjectileIndicatorControl : BaseControlContainer 
{
    #region references
    public GameObject IndicatorSprite;
    #endregion

    #region variables
    private enum IndicatorDirectionEnum { NORTH, SOUTH, WEST, EAST, };

    private GameObject _projectileRef = null;
    private GameObject _parentTopRightAnchor = null;
    private GameObject _parentBottomLeftAnchor = null;
    /// <summary>
    /// Keeps its last value whenever none of the four side tests in UpdateIndicatorPosition
    /// matches.
    /// </summary>
    private IndicatorDirectionEnum indicatorDirection;
    #endregion

    #region Unity Mono methods

	// Use this for initialization
	protected override void Start () 
    {
        base.Start();

        IndicatorSprite.GetComponent<BaseControl>().Activate(false);
	}
	
	// Update is called once per frame
	protected override void Update () 
    {
        base.Update();

        // SetProjectileRef must be called before the first Update. A null reference, including a
        // destroyed projectile, removes this indicator.
        if (_projectileRef == null)
        {
            GameObject.DestroyObject(this.gameObject);
        }
        else
        {
            if (Singleton.CameraManager.BattleSceneCameraOperator.IsWorldPointVisibleOnScreen(_projectileRef.transform.position) == false)
            {
                // projectile is outside of screen
                IndicatorSprite.GetComponent<BaseControl>().Activate(true);
                UpdateIndicatorPosition();
            }
            else
            {
                // projectile is visible wtithin screen
                IndicatorSprite.GetComponent<BaseControl>().Activate(false);
            }
        }
	}

    #endregion

    #region Indicator interface
    public void SetProjectileRef(GameObject projectileToTrace, GameObject bottomLeftAnchor, GameObject topRightAnchor)
    {
        _projectileRef = projectileToTrace;
        _parentBottomLeftAnchor = bottomLeftAnchor;
        _parentTopRightAnchor = topRightAnchor;
    }

    public void UpdateIndicatorPosition()
    {
        Vector2 edgeScreenPos = new Vector2();
        Vector2 edgeWorldPos = new Vector2();

        // The anchor corners go from GUI-camera world to screen, then from screen to game-camera
        // world. This gives the area's bounds in battle world coordinates.
        Vector2 bottomLeftScreenPos = Singleton.CameraManager.GUICamera.WorldToScreenPosition(_parentBottomLeftAnchor.transform.position);
        Vector2 topRightScreenPos = Singleton.CameraManager.GUICamera.WorldToScreenPosition(_parentTopRightAnchor.transform.position);

        Vector2 bottomLeftWorldPos = Singleton.CameraManager.GameCamera.ScreenToWorldPosition(bottomLeftScreenPos);
        Vector2 topRightWorldPos = Singleton.CameraManager.GameCamera.ScreenToWorldPosition(topRightScreenPos);

        // check which side of screen is targeted projectile located
        
        // west
        if (_projectileRef.transform.position.x < bottomLeftWorldPos.x) 
        {
            // Horizontal sides are tested first, so a projectile beyond a corner, such as left and
            // above, gets the west arrow.
            indicatorDirection = IndicatorDirectionEnum.WEST;
        }
        // east
        else if (_projectileRef.transform.position.x > topRightWorldPos.x)
        {
            indicatorDirection = IndicatorDirectionEnum.EAST;
        }
        // south
        else if (_projectileRef.transform.position.y < bottomLeftWorldPos.y)
        {
            indicatorDirection = IndicatorDirectionEnum.SOUTH;
        }
        // north 
        else if (_projectileRef.transform.position.y > topRightWorldPos.y)
        {
            indicatorDirection = IndicatorDirectionEnum.NORTH;
        }

        switch (indicatorDirection)
        {
            case IndicatorDirectionEnum.EAST:
                // Rotations about Z are 0 for south, 90 for east, -90 for west and 180 for north.
                IndicatorSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));
                // The edge point keeps the projectile's other coordinate, so the arrow slides
                // along the edge as the projectile moves.
                edgeWorldPos = new Vector2(topRightWorldPos.x, _projectileRef.transform.position.y);
                break;

            case IndicatorDirectionEnum.WEST:
                IndicatorSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -90.0f));
                edgeWorldPos = new Vector2(bottomLeftWorldPos.x, _projectileRef.transform.position.y);
                break;

            case IndicatorDirectionEnum.NORTH:
                IndicatorSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
                edgeWorldPos = new Vector2(_projectileRef.transform.position.x, topRightWorldPos.y);
                break;

            case IndicatorDirectionEnum.SOUTH:
                IndicatorSprite.transform.rotation = Quaternion.Euler(new Vector3(0.0f ,0.0f, 0.0f));
                edgeWorldPos = new Vector2(_projectileRef.transform.position.x, bottomLeftWorldPos.y);
                break;

        }

            

        // map world pos to control pos

        edgeScreenPos = Singleton.CameraManager.GameCamera.WorldToScreenPosition(edgeWorldPos);
        
        // The edge point is mapped back through screen space into GUI-camera world, so the control
        // lands on the area's border.
        Usefull.SetWorldPosition(this.gameObject, Singleton.CameraManager.GUICamera.ScreenToWorldPosition(edgeScreenPos));


        // shift position for centering indicator
        Vector2 indicatorShiftPosition = new Vector2();

        switch (indicatorDirection)
        {
            case IndicatorDirectionEnum.EAST:
                // Moving 75 local units inward keeps the indicator inside the area instead of
                // centered on the border line.
                indicatorShiftPosition = new Vector2(transform.localPosition.x - 75.0f, transform.localPosition.y);
                break;

            case IndicatorDirectionEnum.WEST:
               indicatorShiftPosition = new Vector2(transform.localPosition.x + 75.0f, transform.localPosition.y);
                break;

            case IndicatorDirectionEnum.NORTH:
                 indicatorShiftPosition = new Vector2(transform.localPosition.x, transform.localPosition.y - 75.0f);
                break;

            case IndicatorDirectionEnum.SOUTH:
               indicatorShiftPosition = new Vector2(transform.localPosition.x , transform.localPosition.y + 75.0f);
                break;

        }

        Usefull.SetLocalPosition(this.gameObject, indicatorShiftPosition);
    
    }

    #endregion
}
