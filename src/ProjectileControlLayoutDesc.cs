/*
 * Spawns a grid of ProjectileControl prefabs under this object's parent, positioned from this
 * object's local position. Each control is registered with its container, initialized and given
 * the configured mode, and all of them are returned through the ref array.
 */
using UnityEngine;


public class ProjectileControlLayoutDesc : MonoBehaviour 
{

    public int controlsCount = 1;
    public int columnsCount = 1;
    public int countInColumn = 5;


    public float horizontalSpacing = 220f;
    public float verticalSpacing = 220f;
    public float controlScale = 1.0f;


    public ProjectileControl.ProjectileControlMode projectilesControlType = ProjectileControl.ProjectileControlMode.AMMO_STORAGE;

    // Use this for initialization
	void Start () 
    {
	
	}
	

	public void InstantiateProjectileControls( ref GameObject[] ProjectilesTab )
    {
        // A new array sized by controlsCount replaces whatever array the caller passed in.
        ProjectilesTab = new GameObject[controlsCount];

        for (int i = 0; i < controlsCount; i++)
        {
            GameObject spawnedProjectileControl =  Instantiate(Resources.Load("Prefabs/GUI/Controls/ProjectileControl")) as GameObject;
            spawnedProjectileControl.transform.parent = transform.parent;

            spawnedProjectileControl.transform.localScale = new Vector3(controlScale, controlScale, 1); 

            spawnedProjectileControl.name = "ProjectileControl" + i;
            BaseControlContainer.StaticAddControlToParent(spawnedProjectileControl.GetComponent<BaseControl>());
            spawnedProjectileControl.GetComponent<BaseControl>().InitControl();
            spawnedProjectileControl.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
            // The mode is assigned after InitControl. Since the control has no projectile data
            // yet, InitControl only runs its base part, and the mode takes effect when
            // SetProjectileData is called later.
            spawnedProjectileControl.GetComponent<ProjectileControl>().ControlMode = projectilesControlType;


            // Controls fill rows left to right: the column is i % columnsCount and the row is i /
            // columnsCount. With 3 columns, control 4 lands at column 1, row 1, which is +220,
            // -220 from this object.
            float XPos = transform.localPosition.x + horizontalSpacing * (i % columnsCount);
            float YPos = transform.localPosition.y - verticalSpacing * (Mathf.Floor(i / columnsCount));

            Usefull.SetLocalPosition(spawnedProjectileControl, XPos, YPos);

            ProjectilesTab[i] = spawnedProjectileControl;

        }
    }
}
