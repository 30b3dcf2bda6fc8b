/*
 * Removes a construction board shortly after construction ends. SpawnEndContructionParticles plays
 * the end particles and starts a timer, and Update destroys the board once more than one second of
 * real time, read from TimeMachine, has passed.
 */
using UnityEngine;

public class ConstructionBoard : MonoBehaviour
{
    public GameObject partcilesEndConstruction;

    private bool isDestroying = false;

    private const float destroyBoardsDelay = 1.0f;
    private float fDestroyingTime;

    void Start()
    {
	
    }
	
    void Update()
    {
        if(isDestroying)
        {
            fDestroyingTime = fDestroyingTime + Singleton.TimeMachine.deltaTimeReal;
            if(fDestroyingTime > destroyBoardsDelay)
                Destroy(gameObject);
        }
    }

    public void SpawnEndContructionParticles()
    {
        isDestroying = true;
        fDestroyingTime = 0.0f;
        if (partcilesEndConstruction != null && partcilesEndConstruction.GetComponent<ParticleControl>() != null)
        {
            // The particles move to the board's parent first, so destroying the board does not
            // take them with it.
            partcilesEndConstruction.transform.parent = gameObject.transform.parent;
            partcilesEndConstruction.GetComponent<ParticleControl>().Play(1,false);
        }
    }

       
}
