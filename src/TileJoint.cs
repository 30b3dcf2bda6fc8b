/*
 * Holds a tile to its neighbours with physics joints and cuts sides as those joints break.
 * ConnectTileWithNeighbours adds, once per tile, two crossed DistanceJoint2D per neighbour. When
 * Unity breaks one, or DestroyJointConnectionsToReferencedBody forces a break, OnJointBreak2D cuts
 * that side: it removes the border parts, marks the side as sliced, and destroys the pair along
 * with the neighbour's joints back to this tile. Once no side holds joints, the tile is destroyed
 * through BaseRoomTile.
 */
using UnityEngine;

public class TileJoint : MonoBehaviour
{
    /// <summary>
    /// Break force for each joint this tile creates; joints a neighbour creates use that
    /// neighbour's value.
    /// </summary>
    public float BreakForce = 100.0f;
    /// <summary>
    /// Set once joints to the neighbours exist. For a neighbour whose flag is still false, this
    /// tile's break handler removes that neighbour's facing border itself.
    /// </summary>
    private bool _bIsConnected;
    private DistanceJoint2D northJoint1, northJoint2, southJoint1, southJoint2, westJoint1, westJoint2, eastJoint1, eastJoint2;

    /// <summary>
    /// Side flags stop a side from being cut twice, for example when the second joint of a pair
    /// breaks as well.
    /// </summary>
    private bool _bWasNorthSliced, _bWasSouthSliced, _bWasWestSliced, _bWasEastSliced;

    private enum JointDirection
    {
        NORTH, SOUTH, WEST, EAST
    }

    /// <summary>
    /// Unity sends this when a joint on this object exceeds its break force, and it is also called
    /// directly for joints to a destroyed tile. It first clears joints whose connected body is
    /// gone.
    /// </summary>
    void OnJointBreak2D(Joint2D brokenJoint)
    {
        CheckJointConnections();
        if (brokenJoint.connectedBody == null)
            return;

        // A neighbour under the same parent belongs to the same room, so the room is told about an
        // inner break.
        if (IsThisInnerJoint(brokenJoint.connectedBody))
        {
            transform.parent.GetComponent<BaseRoomBattle>().OnInnerJointBreak(GetComponent<BaseRoomTile>());
        }
        


        Singleton.ParticleManager.SpawnParticleControl("Puff_03", this.transform.position, 50, 1.0f, true);

        if (!_bWasNorthSliced && (brokenJoint == northJoint1 || brokenJoint == northJoint2))
        {
            // The far tile's facing corners are removed here only if that tile never created
            // joints of its own.
            if (!brokenJoint.connectedBody.GetComponent<TileJoint>()._bIsConnected)
            {
                brokenJoint.connectedBody.GetComponent<BaseRoomTile>().RemoveSouthBorderParts();
            }
            GetComponent<BaseRoomTile>().RemoveNorthBorderParts();            
            _bWasNorthSliced = true;
            DestroyJointsAndItsMirrors(northJoint1,northJoint2);
            northJoint1 = northJoint2 = null;
        }
        else if (!_bWasSouthSliced && (brokenJoint == southJoint1 || brokenJoint == southJoint2))
        {
            if (!brokenJoint.connectedBody.GetComponent<TileJoint>()._bIsConnected)
            {
                brokenJoint.connectedBody.GetComponent<BaseRoomTile>().RemoveNorthBorderParts();
            }
            GetComponent<BaseRoomTile>().RemoveSouthBorderParts();
            _bWasSouthSliced = true;
            DestroyJointsAndItsMirrors(southJoint1, southJoint2);
            southJoint1 = southJoint2 = null;
        }
        else if (!_bWasEastSliced && (brokenJoint == eastJoint1 || brokenJoint == eastJoint2))
        {
            if (!brokenJoint.connectedBody.GetComponent<TileJoint>()._bIsConnected)
            {
                brokenJoint.connectedBody.GetComponent<BaseRoomTile>().RemoveWestBorderParts();
            }
            GetComponent<BaseRoomTile>().RemoveEastBorderParts();
            _bWasEastSliced = true;
            DestroyJointsAndItsMirrors(eastJoint1, eastJoint2);
            eastJoint1 = eastJoint2 = null;
        }
        else if (!_bWasWestSliced && (brokenJoint == westJoint1 || brokenJoint == westJoint2))
        {
            if (!brokenJoint.connectedBody.GetComponent<TileJoint>()._bIsConnected)
            {
                brokenJoint.connectedBody.GetComponent<BaseRoomTile>().RemoveEastBorderParts();
            }
            GetComponent<BaseRoomTile>().RemoveWestBorderParts();
            _bWasWestSliced = true;
            DestroyJointsAndItsMirrors(westJoint1, westJoint2);
            westJoint1 = westJoint2 = null;
        }
        else
        {
            // No side was cut by this call (its pair went already), so the tile was checked then.
            return;
        }
        // Example: a tile with only a north neighbour has only its north fields set, so cutting
        // north leaves all eight null and the tile is destroyed with zero force.
        if (northJoint1 == null && northJoint2 == null && southJoint1 == null && southJoint2 == null && westJoint1 == null && westJoint2 == null && eastJoint1 == null && eastJoint2 == null)
        {
            GetComponent<BaseRoomTile>().OnDestructibleDestroyed(Vector3.zero);
        }
    }

    /// <summary>
    /// Both joints of a pair share one connected body, so checking the first is enough. Walking the
    /// neighbour's joints backwards destroys every one of them that points back at this object.
    /// </summary>
    private void DestroyJointsAndItsMirrors(Joint2D Joint1, Joint2D Joint2)
    {
        if (Joint1.connectedBody != null)
        {
            Joint2D[] neighbourJoints = Joint1.connectedBody.GetComponents<Joint2D>();
            for (int i = neighbourJoints.Length - 1; i >= 0; i--)
            {
                if (neighbourJoints[i].connectedBody != null && neighbourJoints[i].connectedBody.gameObject == gameObject)
                {
                    Destroy(neighbourJoints[i]);
                }
            }
        }
        Destroy(Joint1); Destroy(Joint2);
        Joint2 = null;
        Joint1 = null;
    }

    /// <summary>
    /// The pair's anchors sit on opposite edges and cross. For north and south, the first joint
    /// runs from local (-1,0) to the neighbour's (1,0) and the second from (1,0) to (-1,0); west
    /// and east use the same pattern along y.
    /// </summary>
    private void SetConnectedTileJointsPosition(DistanceJoint2D joint1, DistanceJoint2D joint2, JointDirection direction)
    {
        Vector2 joint1Anchor, joint2Anchor;
        joint1Anchor = new Vector2();
        joint2Anchor = new Vector2();
        Vector2 joint1ConnectedAnchor, joint2ConnectedAnchor;
        joint1ConnectedAnchor = new Vector2();
        joint2ConnectedAnchor = new Vector2();
        switch (direction)
        {
            case JointDirection.NORTH:
            case JointDirection.SOUTH:
                joint1Anchor = new Vector2(-1f, 0f);
                joint2Anchor = new Vector2(1f, 0f);
                joint1ConnectedAnchor = new Vector2(1f, 0f);
                joint2ConnectedAnchor = new Vector2(-1f, 0f);
                break;
            case JointDirection.WEST:
            case JointDirection.EAST:
                joint1Anchor = new Vector2(0f, -1f);
                joint2Anchor = new Vector2(0f, 1f);
                joint1ConnectedAnchor = new Vector2(0f, 1f);
                joint2ConnectedAnchor = new Vector2(0f, -1f);
                break;
        }
        joint1.anchor = joint1Anchor;
        joint1.connectedAnchor = joint1ConnectedAnchor;
        joint2.anchor = joint2Anchor;
        joint2.connectedAnchor = joint2ConnectedAnchor;
    }

    /// <summary>
    /// Both joints collide with the connected body and break at BreakForce. Their rest length is
    /// fixed at 1.41 grid sizes rather than measured from the current gap, because
    /// autoConfigureDistance is off.
    /// </summary>
    private void AddPhysicalJoint(BaseRoomTile tileToConnect, JointDirection direction)
    {
        DistanceJoint2D locJoint = gameObject.AddComponent<DistanceJoint2D>();
        DistanceJoint2D locJointMirror = gameObject.AddComponent<DistanceJoint2D>();

        locJointMirror.enableCollision = locJoint.enableCollision = true;
        
        locJointMirror.connectedBody = locJoint.connectedBody = tileToConnect.GetComponent<Rigidbody2D>();
        
        locJointMirror.breakForce = locJoint.breakForce = BreakForce;
        
        locJointMirror.autoConfigureDistance = locJoint.autoConfigureDistance = false;
        
        locJointMirror.distance = locJoint.distance = 1.41f * BaseRoom.RoomGridSize;

        SetConnectedTileJointsPosition(locJoint, locJointMirror,direction);

        switch (direction)
        {
            case JointDirection.NORTH:
                northJoint1 = locJoint;
                northJoint2 = locJointMirror;
                break;
            case JointDirection.SOUTH:
                southJoint1 = locJoint;
                southJoint2 = locJointMirror;
                break;
            case JointDirection.EAST:
                eastJoint1 = locJoint;
                eastJoint2 = locJointMirror;
                break;
            case JointDirection.WEST:
                westJoint1 = locJoint;
                westJoint2 = locJointMirror;
                break;
        }

    }

    /// <summary>
    /// Acts once per tile, and only for neighbour links set at that moment. Without a BaseRoomTile
    /// on the object it does nothing.
    /// </summary>
    public void ConnectTileWithNeighbours()
    {
        BaseRoomTile locTile = gameObject.GetComponent<BaseRoomTile>();
        if (locTile != null && !_bIsConnected)
        {
            if (locTile.neighbourTileNorth != null)
            {
                AddPhysicalJoint(locTile.neighbourTileNorth,JointDirection.NORTH);
            }
            if (locTile.neighbourTileSouth != null)
            {
                AddPhysicalJoint(locTile.neighbourTileSouth, JointDirection.SOUTH);
            }
            if (locTile.neighbourTileEast != null)
            {
                AddPhysicalJoint(locTile.neighbourTileEast, JointDirection.EAST);
            }
            if (locTile.neighbourTileWest != null)
            {
                AddPhysicalJoint(locTile.neighbourTileWest, JointDirection.WEST);
            }
            _bIsConnected = true;
        }
    }

    /// <summary>
    /// Destroys joints whose connected body has been destroyed, iterating the array fetched before
    /// the loop.
    /// </summary>
    public void CheckJointConnections()
    {
        DistanceJoint2D[] locDistJoints = GetComponents<DistanceJoint2D>();
        for (int i = locDistJoints.Length - 1; i >= 0; i--)
        {
            if (locDistJoints[i].connectedBody == null)
            {
                Destroy(locDistJoints[i]);
            }
        }
    }

    /// <summary>
    /// Treats each joint to the given tile as broken, running the full side cut, and then destroys
    /// it. The given tile calls this as it is destroyed.
    /// </summary>
    public void DestroyJointConnectionsToReferencedBody(BaseRoomTile referencedBody)
    {
        DistanceJoint2D[] locDistJoints = GetComponents<DistanceJoint2D>();
        for (int i = locDistJoints.Length - 1; i >= 0; i--)
        {
            if (locDistJoints[i].connectedBody == referencedBody.GetComponent<Rigidbody2D>())
            {
                OnJointBreak2D(locDistJoints[i]);
                Destroy(locDistJoints[i]);
            }
        }
    }

    /// <summary>
    /// Tiles of one room share a parent transform, so a body under another parent belongs to a
    /// different room.
    /// </summary>
    private bool IsThisInnerJoint(Rigidbody2D connectedBody)
    {
        if (connectedBody.transform.parent == transform.parent)
        {
            return true;
        }
        return false;
    }


}
