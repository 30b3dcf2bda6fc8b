/*
 * Container control that, on start, runs the base start and then calls InitCloud on each entry of
 * its clouds array; other overrides only defer to the base.
 */
using UnityEngine;

public class CloudContainer :  BaseControlContainer
{
    public MapCloud[] clouds;
	public float leftOffset, TopOffset;
	public int columnsCount;

    protected override void Start()
    {
        base.Start();
        foreach (MapCloud cloud in clouds)
        {
            cloud.InitCloud();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void Update()
    {
        base.Update();
    }
}
