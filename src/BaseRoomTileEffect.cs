using UnityEngine;

public class BaseRoomTileEffect : MonoBehaviour {

    #region Overridable (virtual) methods
    // Use this for initialization
    public virtual void Start()
    { }

    // Update is called once per frame
    public virtual void Update()
    {}

    public virtual void BeginEffect(BaseRoomTile owner)
    {
		// Every effect resets its local rotation to identity when it starts.
		transform.localRotation = Quaternion.identity;
    }

    public virtual void EndEffect(BaseRoomTile owner)
    {
    }


    #endregion

 
}
