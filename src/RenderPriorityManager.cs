/*
 * Maps render layers onto one contiguous range of integer priority values. The static layers array
 * fixes each layer's capacity and position. The constructor lays the layers out back to back and
 * caches each one's first and last absolute value, so the array order, not the LayerID enum order,
 * decides the ranges. Components registered per LayerID in componentRenderPriorityList get an
 * offset inside their layer: managed layers append after the furthest occupied offset, and
 * single-value layers give every member the layer's start. CheckForTroubles warns once per message
 * about transforms that would break z ordering, and Initialize hooks the level-end handlers that
 * clear all of this state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RenderPriorityManager
{
	/// <summary>
	/// Setting LayerID re-clamps the stored offset into the new layer's capacity, or zeroes it if
	/// the ID is not in layers, such as None. For example, offset 150 with LayerID set to Bullets
	/// (capacity 5) becomes 4. The Offset setter itself does not clamp, so an offset set after
	/// LayerID is kept as given. Width is only stored.
	/// </summary>
	public struct RenderPriorityData
	{
		private Layer.LayerID layerID;
		public Layer.LayerID LayerID
		{
			get
			{
				return layerID;
			}
			set
			{
				layerID = value;
				Layer layer = Layer.GetLayer(layerID);
				if (layer != null)
				{
					offset = layer.ClampOffset(offset);
				}
				else
				{
					offset = 0;
				}
			}
		}

		private int offset;
		public int Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}

		private int width;
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}
	}


	/// <summary>
	/// Capacities sum to 163574, below layersCapacity. Laid out in this order, Backmost takes 0,
	/// ParallaxSkybox takes 1, ParallaxBack takes 2 to 31, ParallaxGround takes 32, and DecorCubes
	/// starts at 33.
	/// </summary>
	public static Layer[] layers =
	{
		new LayerSingleValue(Layer.LayerID.Backmost, 1),

		new LayerSingleValue(Layer.LayerID.ParallaxSkybox, 1),
		new LayerUnmanaged(Layer.LayerID.ParallaxBack, 30),
		new LayerSingleValue(Layer.LayerID.ParallaxGround, 1),

		new LayerManaged(Layer.LayerID.DecorCubes, 40000),

		new LayerUnmanaged(Layer.LayerID.TiledTerrain, 15),

		new LayerManaged(Layer.LayerID.ItemBack, 40000),

		new LayerUnmanaged(Layer.LayerID.MovingSaw, 3),

		new LayerManaged(Layer.LayerID.ItemMiddle, 40000),

		new LayerSingleValue(Layer.LayerID.Character, 100),

		new LayerUnmanaged(Layer.LayerID.Bullets, 5),

		new LayerUnmanaged(Layer.LayerID.BoosterFront, 10),

		new LayerManaged(Layer.LayerID.ItemForemost, 40000),

		new LayerUnmanaged(Layer.LayerID.CollectedForemost, 100),

		new LayerUnmanaged(Layer.LayerID.ParallaxFront, 5),

		new LayerSingleValue(Layer.LayerID.WorldBorder, 1),

		new LayerManaged(Layer.LayerID.FX, 500),

		new LayerManaged(Layer.LayerID.TutorialItem, 200),
		new LayerManaged(Layer.LayerID.TutorialItemArrows, 200),

		new LayerSingleValue(Layer.LayerID.GUI, 2000),

		new LayerManaged(Layer.LayerID.TutorialScreenArrows, 200),

		new LayerManaged(Layer.LayerID.Debug, 200),

		new LayerSingleValue(Layer.LayerID.Foremost, 1),

		new LayerSingleValue(Layer.LayerID.ReallyForemost, 1),

	};

	/// <summary>
	/// By default a component's absolute value is the layer start plus its CurrentOffset, and a
	/// requested offset is accepted unchanged. cachedStart and cachedEnd stay at -1 until a
	/// RenderPriorityManager has been constructed.
	/// </summary>
	public abstract class Layer
	{
		public enum LayerID
		{
			None = 0,
			Backmost,

			ParallaxSkybox,
			ParallaxBack,
			ParallaxGround,
			ParallaxFront,

			TiledTerrain,

			ItemBack,
			ItemMiddle,

			ItemForemost,

			WorldBorder,

			FX,

			GUI,

			Foremost,

			TutorialItem,
			TutorialItemArrows,

			Debug,

			TutorialScreenArrows,

			ReallyForemost,

			Character,

			MovingSaw,

			Bullets,

			BoosterFront,

			DecorCubes,

			CollectedForemost
		}

		public struct LayerDefinition
		{
			public LayerID layerID;
			public int capacity;

			public int cachedStart;
			public int cachedEnd;
		}

		public LayerDefinition layerDefinition;

		protected Layer(LayerID layerID, int capacity)
		{
			layerDefinition.layerID = layerID;
			layerDefinition.capacity = capacity;
			layerDefinition.cachedStart = -1;
			layerDefinition.cachedEnd = -1;
		}

		/// <summary>
		/// This is a linear search that returns the first match, or null for None or any ID not
		/// listed in layers.
		/// </summary>
		static public Layer GetLayer(LayerID layerID)
		{
			foreach (Layer layer in layers)
			{
				if (layer.layerDefinition.layerID == layerID)
				{
					return layer;
				}
			}
			return null;
		}


		public virtual int GetAbsoluteOffsetValue(ComponentRenderPriority crp)
		{
			return layerDefinition.cachedStart + crp.CurrentOffset;
		}

		/// <summary>
		/// int.MinValue lies below every layer range, since all cached starts are zero or greater.
		/// </summary>
		public static int GetImpossibleOffsetValue()
		{
			return int.MinValue;
		}

		public virtual int AssignOffset(RenderPriorityData renderPriorityData)
		{
			return renderPriorityData.Offset;
		}

		/// <summary>
		/// CheckOffset works in layer-relative terms, while CheckAbsoluteOffset tests the absolute
		/// range with both ends inclusive.
		/// </summary>
		public virtual bool CheckOffset(int offset)
		{
			if (offset >= 0 && offset < layerDefinition.capacity)
			{
				return true;
			}
			return false;
		}

		public virtual bool CheckAbsoluteOffset(int priorityValue)
		{
			if (priorityValue >= layerDefinition.cachedStart && priorityValue <= layerDefinition.cachedEnd)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// With capacity 5, for example, -3 becomes 0 and 7 becomes 4.
		/// </summary>
		public virtual int ClampOffset(int offset)
		{
			if (offset < 0)
			{
				return 0;
			}
			if (offset >= layerDefinition.capacity)
			{
				return layerDefinition.capacity - 1;
			}
			return offset;
		}


		/// <summary>
		/// Returns null when no component has been registered under this layer's ID yet.
		/// </summary>
		protected List<ComponentRenderPriority> GetComponentRenderPrioritiesFromThisLayer()
		{
			Dictionary<Layer.LayerID, List<ComponentRenderPriority>> componentRenderPriorityList = Singleton.RenderPriorityManager.componentRenderPriorityList;
			List<ComponentRenderPriority> retValue;
			if (componentRenderPriorityList.TryGetValue(layerDefinition.layerID, out retValue))
			{
				return retValue;
			}
			else
			{
				return null;
			}
		}
	}


	public class LayerManaged : Layer
	{
		public LayerManaged(LayerID layerID, int capacity) : base(layerID, capacity)
		{
		}

		/// <summary>
		/// Appends past the highest occupied end, ignoring the requested offset. For example,
		/// components at offset 0 width 3 and offset 5 width 2 give 7; gaps are not reused. A
		/// missing list or an empty list gives 0.
		/// </summary>
		public override int AssignOffset(RenderPriorityData renderPriorityData)
		{
			List<ComponentRenderPriority> cps = GetComponentRenderPrioritiesFromThisLayer();
			if (cps == null)
			{
				return 0;
			}

			int offset = 0;
			for (int i = 0; i < cps.Count; i++)
			{
				if (cps[i].CurrentOffset + cps[i].CurrentWidth > offset)
				{
					offset = cps[i].CurrentOffset + cps[i].CurrentWidth;
				}
			}
			return offset;
		}
	}


	/// <summary>
	/// Unmanaged layers keep whatever offset the caller requests.
	/// </summary>
	public class LayerUnmanaged : Layer
	{
		public LayerUnmanaged(LayerID layerID, int capacity) : base(layerID, capacity)
		{
		}
	}


	/// <summary>
	/// Every component in this layer shares the layer's first absolute value, whatever its offset.
	/// </summary>
	public class LayerSingleValue : Layer
	{
		public LayerSingleValue(LayerID layerID, int capacity) : base(layerID, capacity)
		{
		}

		public override int GetAbsoluteOffsetValue(ComponentRenderPriority crp)
		{
			return layerDefinition.cachedStart;
		}
	}

	public const float checkTreshold = 0.001f;
	public const float layersCapacity = 200000.0f;

	public const float cameraGlobalNear = 0.101f;
	public const float cameraGlobalFar = 0.299f;
	/// <summary>
	/// The denominator simplifies to far minus near, 0.198, so divider is about 1,010,101 and
	/// minOffset is about 0.00000099.
	/// </summary>
	public const float divider = (layersCapacity / (1.0f - cameraGlobalNear - 1.0f + cameraGlobalFar));
	public const float minOffset = 1.0f / divider;

	/// <summary>
	/// Keyed by the GameObject's hash code, this holds the last z value handed out for that object.
	/// </summary>
	public Hashtable troubleChecker;
	public HashSet<string> troubleMessageChecker;

	public Dictionary<Layer.LayerID, List<ComponentRenderPriority>> componentRenderPriorityList;

	public RenderPriorityManager()
	{
		componentRenderPriorityList = new Dictionary<Layer.LayerID, List<ComponentRenderPriority>>();
		troubleChecker = new Hashtable();
		troubleMessageChecker = new HashSet<string>();

		int offset = 0;
		for (int i = 0; i < layers.Length; i++)
		{
			// Starts and ends accumulate over the static array, so every manager constructed
			// computes the same ranges.
			layers[i].layerDefinition.cachedStart = offset;
			offset += layers[i].layerDefinition.capacity;
			layers[i].layerDefinition.cachedEnd = offset - 1;
		}
	}

	public bool CheckForTroubles(GameObject gameObject, Vector3 pos, float newZValue)
	{
		bool loggedNewWarning = false;
		string message;

		// Any z scale outside 1 plus or minus Mathf.Epsilon is reported.
		if (gameObject.transform.localScale.z > 1.0f + Mathf.Epsilon ||
			gameObject.transform.localScale.z < 1.0f - Mathf.Epsilon)
		{
			message = "GameObject " + gameObject.name + " has Z-scale different than 1.0 which is bad for your health. Warning, only first occurrence is logged.";
			if (!troubleMessageChecker.Contains(message))
			{
				DebugUtils.LogWarning(message + " SCALE=" + gameObject.transform.localScale);
				troubleMessageChecker.Add(message);
				loggedNewWarning = true;
			}
		}

		// eulerAngles range from 0 to 360, so a slight negative tilt reads as nearly 360 and is
		// reported too.
		if (Mathf.Abs(gameObject.transform.rotation.eulerAngles.x) > checkTreshold ||
			Mathf.Abs(gameObject.transform.rotation.eulerAngles.y) > checkTreshold)
		{
			message = "GameObject " + gameObject.name + " has X or Y rotation different than 0.0 which is can cause nausea. Warning, only first occurrence is logged.";
			if (!troubleMessageChecker.Contains(message))
			{
				DebugUtils.LogWarning(message + " ROTATION=" + gameObject.transform.rotation.eulerAngles);
				troubleMessageChecker.Add(message);
				loggedNewWarning = true;
			}
		}

		// On first sight the z is only recorded. Afterwards, a current z that differs from the
		// last assigned value by more than minOffset/10 means something else moved the object. The
		// new value is stored either way.
		if (troubleChecker.ContainsKey(gameObject.GetHashCode()))
		{
			if ((float)troubleChecker[gameObject.GetHashCode()] != pos.z &&
				Mathf.Abs(pos.z - (float)troubleChecker[gameObject.GetHashCode()]) > (minOffset / 10))
			{
				// Because the message includes the object's name, each warning is logged once per
				// object name until the caches are cleared.
				message = "GameObject " + gameObject.name + " changed z value by itself. How filthy! Warning, only first ocurrence is logged.";
				if (!troubleMessageChecker.Contains(message))
				{
					DebugUtils.LogWarning(message + " EXPECTEDVALUE=" + (float)troubleChecker[gameObject.GetHashCode()] + " CURRENTVALUE=" + pos.z);
					troubleMessageChecker.Add(message);
					loggedNewWarning = true;
				}
			}
			troubleChecker[gameObject.GetHashCode()] = newZValue;
		}
		else
		{
			troubleChecker.Add(gameObject.GetHashCode(), newZValue);
		}
		return loggedNewWarning;
	}

	private void OnLevelStaticManagersDebug(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			troubleMessageChecker.Clear();
			troubleChecker.Clear();
		}
	}

	public void Initialize()
	{
		// Both handlers run at each level phase, and on END they empty the registrations and the
		// warning caches.
		Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagers;
		Singleton.ScenesManager.OnLevelStaticManagers += OnLevelStaticManagersDebug;
	}

	private void OnLevelStaticManagers(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		if (phase == ScenesManager.LevelStatePhase.END)
		{
			componentRenderPriorityList.Clear();
		}
	}
}
