/*
 * Models one destructible grid tile of a room. Hits lower its health. Below half health the tile
 * turns dynamic: it drops neighbour links that have drifted too far, has its TileJoint tie it to
 * the remaining neighbours, and passes physics up its north chain. At zero health it strips the
 * facing border parts off its neighbours, scatters its children as debris, removes the joints
 * neighbours hold to it, ends any attached effect and tells its parent BaseRoomBattle to terminate
 * the room.
 */
using UnityEngine;

public class BaseRoomTile : BaseDestructibleControl
{
    private const float PARTS_RELEASE_PROBABILITY = 0.7f;
    private const float MIN_RIGIDBODY_MASS_OF_PARTS = 0.1f;
    private const float POSITION_OFFSET = 0.5f;


    /// <summary>
    /// Links to adjacent tiles, assigned from outside. CheckNeighbours drops any that is too far
    /// away, and a destroyed neighbour nulls the back link pointing at it.
    /// </summary>
    public BaseRoomTile neighbourTileNorth;
    public BaseRoomTile neighbourTileSouth;
    public BaseRoomTile neighbourTileWest;
    public BaseRoomTile neighbourTileEast;


    /// <summary>
    /// Corner border pieces. Removing a side takes the two corners on that side, so each corner
    /// belongs to two sides: north-west goes with both north and west.
    /// </summary>
    public GameObject RoomTile;
    public GameObject northWestBorderTiles;
    public GameObject northEastBorderTiles;
    public GameObject southWestBorderTiles;
    public GameObject southEastBorderTiles;

    /// <summary>
    /// Effect object currently parented to this tile; ApplyEffect replaces it.
    /// </summary>
    private GameObject _RoomTileEffect;

    private BaseRoomBattle _BaseRoomOwner;

    public bool CanHaveNeighbourToNorth = true;
    public bool CanHaveNeighbourToSouth = true;
    public bool CanHaveNeighbourToWest = true;
    public bool CanHaveNeighbourToEast = true;


    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Damage reaches the owner room before the state is decided. Example with MaxHealthPoints 100
    /// and 60 damage: health becomes 40 and the ratio 0.4, so physics turns on but the tile
    /// survives. A later hit that brings health to 0 or below turns physics on and destroys the
    /// tile. Above half health only the count changes.
    /// </summary>
    protected override void OnDestructibleCollisionFromBase(float damage, Vector3 force)
    {
        _fHealthPoints -= damage;
        if (_BaseRoomOwner != null)
        {
            _BaseRoomOwner.OnRoomDamage(damage);
        }
        float healthRatio = _fHealthPoints / MaxHealthPoints;
        if (healthRatio <= .5f && _fHealthPoints > 0) 
        {
            TurnOnPhysics();
        }
        else if (_fHealthPoints <= 0)
        {
            TurnOnPhysics();
            OnDestructibleDestroyed(force);
        }
    }

    /// <summary>
    /// Order matters. Neighbours lose their facing borders while this tile's links are still set,
    /// then children are scattered. Then each neighbour's back link and joints to this tile are
    /// removed, which runs that neighbour's break handling and may destroy it too. Expects a parent
    /// carrying BaseRoomBattle.
    /// </summary>
    public override void OnDestructibleDestroyed(Vector3 appliedForce)
    {
        CutNeighboursBeforeDestroy();
        ShatterSpriteAndApplyForce(appliedForce);
        DropJointConnectionsFromNeighbours();
        StopEffect();
        transform.parent.GetComponent<BaseRoomBattle>().TerminateRoom();
        base.OnDestructibleDestroyed(appliedForce);
    }

    /// <summary>
    /// Neighbours are pruned before joints are made, so no joint ties this tile to a far-off tile.
    /// The joint step acts only on its first call for a tile. Recursion runs only northwards, so
    /// every tile above in the chain turns dynamic too, even at full health.
    /// </summary>
    public void TurnOnPhysics()
    {
        CheckNeighbours();
        TileJoint locJoint = gameObject.GetComponent<TileJoint>();
        if (locJoint != null)
        {
            locJoint.ConnectTileWithNeighbours();
        }
        GetComponent<Rigidbody2D>().isKinematic = false;
        if (neighbourTileNorth != null)
        {
            neighbourTileNorth.TurnOnPhysics();
        }
    }

    private bool IsProperDistanceBetweenTiles(BaseRoomTile other)
    {
       // Example: with RoomGridSize 1, a neighbour 1 unit away is kept and one 1.6 units away is
       // rejected. The limit is 1.5 grid sizes in any direction.
       float locDist = Vector3.Distance(other.transform.position, gameObject.transform.position);
        if (Mathf.Abs(locDist) > 1.5f*BaseRoom.RoomGridSize)
        {
            return false;
        }
        return true;
    }
    
    private void CheckNeighbours()
    {
        
        if (neighbourTileNorth != null && !IsProperDistanceBetweenTiles(neighbourTileNorth))
            neighbourTileNorth = null;
        if (neighbourTileSouth != null && !IsProperDistanceBetweenTiles(neighbourTileSouth))
            neighbourTileSouth = null;
        if (neighbourTileWest != null && !IsProperDistanceBetweenTiles(neighbourTileWest))
            neighbourTileWest = null;
        if (neighbourTileEast != null && !IsProperDistanceBetweenTiles(neighbourTileEast))
            neighbourTileEast = null;
    }

    private void ShatterSpriteAndApplyForce(Vector3 force)
    {
        // Children are walked from last to first because each is reparented to the shared destroy
        // cache, which removes it from this list; walking forwards would skip entries.
        for (int i = (transform.childCount-1); i >= 0; i--)
        {
            Transform locTransform = transform.GetChild(i);
            locTransform.parent = Singleton.CastleManager.destroyCache.transform;
            
            DecorControl decor = locTransform.GetComponent<DecorControl>();
            if (decor != null)
            {
                // Decor not yet activated takes a fixed 10 damage with no force, and DecorControl
                // decides whether it flies out or vanishes.
                if(!decor.IsActivated)
                    decor.ApplyDamageAndForce(10, default(Vector2));
            }
            else
            {
                Rigidbody2D locRigidbody = locTransform.GetComponent<Rigidbody2D>();
                // A part is thrown away if it is lighter than 0.1 or if the roll exceeds 0.7, so
                // about 30% of the heavier parts vanish. Children without a Rigidbody2D are only
                // reparented.
                if (locRigidbody != null && (locRigidbody.mass < MIN_RIGIDBODY_MASS_OF_PARTS || MathUtils.Random.Range(0.0f, 1.0f) > PARTS_RELEASE_PROBABILITY))
                {
                    DestroyObject(locTransform.gameObject);        
                }
                else if (locRigidbody != null)
                {
                    // Surviving parts get a smaller box collider, turn dynamic, take the hit's
                    // force as an impulse and spin at a random torque between -1 and 1.
                    MakeColliderSmaller(locTransform.gameObject);
                    locRigidbody.isKinematic = false;
                    locRigidbody.AddForce(force, ForceMode2D.Impulse);
                    locRigidbody.AddTorque(MathUtils.Random.Range(-1.0f, 1.0f));
                }            
            }
        }
    }

    /// <summary>
    /// Strips from each neighbour the corners that face this tile; for example, the north neighbour
    /// loses its south-east and south-west pieces.
    /// </summary>
    private void CutNeighboursBeforeDestroy()
    {
        if (neighbourTileNorth != null)
        {
            neighbourTileNorth.RemoveSouthBorderParts();
        }
        if (neighbourTileSouth != null)
        {
            neighbourTileSouth.RemoveNorthBorderParts();
        }
        if (neighbourTileWest != null)
        {
            neighbourTileWest.RemoveEastBorderParts();
        }
        if (neighbourTileEast != null)
        {
            neighbourTileEast.RemoveWestBorderParts();
        }
    }

    /// <summary>
    /// Expects every neighbour to carry a TileJoint. Nulls the neighbour's link back to this tile,
    /// then has its TileJoint handle each joint attached to this tile as a break.
    /// </summary>
    private void DropJointConnectionsFromNeighbours()
    {
        if (neighbourTileNorth != null)
        {
            neighbourTileNorth.neighbourTileSouth = null;
            neighbourTileNorth.GetComponent<TileJoint>().DestroyJointConnectionsToReferencedBody(this);
        }
        if (neighbourTileSouth != null)
        {
            neighbourTileSouth.neighbourTileNorth = null;
            neighbourTileSouth.GetComponent<TileJoint>().DestroyJointConnectionsToReferencedBody(this);
        }
        if (neighbourTileWest != null)
        {
            neighbourTileWest.neighbourTileEast = null;
            neighbourTileWest.GetComponent<TileJoint>().DestroyJointConnectionsToReferencedBody(this);
        }
        if (neighbourTileEast != null)
        {
            neighbourTileEast.neighbourTileWest = null;
            neighbourTileEast.GetComponent<TileJoint>().DestroyJointConnectionsToReferencedBody(this);
        }
    }

    public void RemoveNorthBorderParts()
    {
        DestroyObject(northEastBorderTiles);
        DestroyObject(northWestBorderTiles);
    }

    public void RemoveSouthBorderParts()
    {
        DestroyObject(southEastBorderTiles);
        DestroyObject(southWestBorderTiles);
    }

    public void RemoveWestBorderParts()
    {
        DestroyObject(northWestBorderTiles);
        DestroyObject(southWestBorderTiles);            
    }

    public void RemoveEastBorderParts()
    {
        DestroyObject(northEastBorderTiles);
        DestroyObject(southEastBorderTiles);            
    }

    /// <summary>
    /// Swaps a polygon collider for a box whose size at creation is halved. Parts with any other
    /// collider keep it unchanged.
    /// </summary>
    private void MakeColliderSmaller(GameObject objectWithCollider)
    {
        PolygonCollider2D locPolyCol = objectWithCollider.GetComponent<PolygonCollider2D>();
        if (locPolyCol != null)
        {
            Destroy(locPolyCol);
            BoxCollider2D locBoxCol = objectWithCollider.AddComponent<BoxCollider2D>();
            locBoxCol.size = locBoxCol.size*POSITION_OFFSET;
        }
        
    }

    public float GetHPLeft()
    {
        return _fHealthPoints;
    }

    public float GetMaxHP()
    {
        return MaxHealthPoints;
    }

    /// <summary>
    /// Restores full health only; physics and joints already enabled stay as they are.
    /// </summary>
    public void ResetHP()
    {
        _fHealthPoints = MaxHealthPoints;
    }

    /// <summary>
    /// Ends the previous effect before the swap, so only the newest effect is begun. The new one is
    /// parented at a random local offset of up to 0.5 in x and y, with a tiny negative z. The
    /// object must carry BaseRoomTileEffect.
    /// </summary>
    public void ApplyEffect(GameObject effect)
    {
        if (_RoomTileEffect != null)
        {
            _RoomTileEffect.GetComponent<BaseRoomTileEffect>().EndEffect(this);
        }
        _RoomTileEffect = effect;
        effect.transform.SetParent(transform);
        effect.transform.localPosition = new Vector3(MathUtils.Random.Range(-POSITION_OFFSET, POSITION_OFFSET), MathUtils.Random.Range(-POSITION_OFFSET, POSITION_OFFSET), -9.9e-06f);
        _RoomTileEffect.GetComponent<BaseRoomTileEffect>().BeginEffect(this);
    }

    public void StopEffect()
    {
        if (_RoomTileEffect != null)
        {
            _RoomTileEffect.GetComponent<BaseRoomTileEffect>().EndEffect(this);
        }
    }

    public BaseRoomTileEffect GetActualEffect()
    {
        if (_RoomTileEffect != null)
        {
            return _RoomTileEffect.GetComponent<BaseRoomTileEffect>();
        }
        return null;
    }

    /// <summary>
    /// The owner receives each damage amount through OnRoomDamage. With no owner, damage is only
    /// counted locally.
    /// </summary>
    public void SetOwner(BaseRoomBattle baseRoom)
    {
        _BaseRoomOwner = baseRoom;
    }

    public override void ApplyDamageAndForce(float damage, Vector2 force)
    {
        base.ApplyDamageAndForce(damage, force);
    }

}
