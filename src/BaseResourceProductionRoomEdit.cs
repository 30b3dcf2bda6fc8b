using System;
using UnityEngine;
using static DataManager.CastleDataManager;

/// <summary>
/// A room that produces a resource over time (tax collector, alchemical workshop). CastleManager
/// keeps how much it holds and collects from it; the flying text shows what was collected.
/// </summary>
public class BaseResourceProductionRoomEdit : BaseRoomEdit
{
	/// <summary>
	/// CastleManager passes the room's stock every frame; the room itself shows nothing of it.
	/// </summary>
	public void UpdateProduction(int quantity)
	{
	}

	public void CollectButtonHandler()
	{
		Singleton.CastleManager.CollectResourcesFromProductionRoom(_roomName, this);
	}

	/// <summary>
	/// The resource this room's data says it produces; NOT_SET while the room has no production
	/// data (e.g. the temporary room being placed).
	/// </summary>
	public override ResourceManager.ResourceType GetTypeOfResourceFromThisRoom()
	{
		CastleData.ProductionRoomData roomData = Singleton.DataManager.CastleManager.Viewer.GetRoomByName(_roomName) as CastleData.ProductionRoomData;
		if (roomData == null || roomData.ResourceToCollect == null)
		{
			return ResourceManager.ResourceType.NOT_SET;
		}

		return (ResourceManager.ResourceType)Enum.Parse(typeof(ResourceManager.ResourceType), roomData.ResourceToCollect.ResourceType);
	}

	/// <summary>
	/// The collected amount rises from the room on the main scene's layout. The text is only an
	/// effect: without the layout or the particle prefab nothing is shown.
	/// </summary>
	public void SpawnFlyParticleText(string textToShow, ResourceManager.ResourceType resType)
	{
		MainSceneLayout mainSceneLayout = FindObjectOfType<MainSceneLayout>();
		if (mainSceneLayout == null)
		{
			return;
		}

		GameObject flyParticle = (GameObject)(Instantiate(Resources.Load("Prefabs/GUI/Controls/TextParticle")));
		TextParticle textParticle = flyParticle.GetComponent<TextParticle>();
		if (textParticle == null)
		{
			GameObject.Destroy(flyParticle);
			return;
		}

		flyParticle.transform.parent = mainSceneLayout.transform;
		flyParticle.transform.position = MathUtils.CameraUtils.WorldPositionToGuiScreenPosition(gameObject.transform.position);
		textParticle.StartFlyEffect(textToShow, resType, gameObject);
	}
}
