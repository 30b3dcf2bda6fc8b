using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clips child renderers to a rectangle, which may be rotated, by giving them copies of their
/// materials that use a clipping shader and pass the rectangle in.
/// </summary>
public class GUIClippingViewport : MonoBehaviour {
	
	public class EventAddGameObjectToViewport 
	{
		public GameObject objToAdd;
		public Shader shaderToUse;
		public EventAddGameObjectToViewport(GameObject gameObjectToAdd,Shader shadertoUse = null)
		{
			objToAdd = gameObjectToAdd;
			shaderToUse = shadertoUse;
		}
	}
	
	public class ClippingEvents
	{		
		public enum EventType
		{
			REFRESH,	
		}
	}
	
	public Vector2 localBottomLeft;
	public Vector2 localTopRight;
	public Texture2D maskTexture;
	public Shader shader;
	public Shader fontShader;
	
	Vector4 worldSpaceClippingRect;
	Vector4 worldSpaceOrientation;
	
	bool bDebugDraw = false;
	//list with both rendered objects and the temp clone object
	Dictionary< Material , System.WeakReference > _sharedMaterialPairs = new Dictionary< Material , System.WeakReference>();
	Dictionary< Material , System.WeakReference > _swappedMaterialPairs = new Dictionary< Material , System.WeakReference>();
	
	Transform topLeft;
	Transform topRight;
	Transform bottomLeft; 
	Transform bottomRight; 
	Transform helpers; 
	
	bool refreshValuesOnce = true;
	bool refreshNewPair = true;
	// Use this for initialization
	void Start () 
	{
		// Corner helpers are children of this transform, so their world positions already include
		// its rotation and scale.
		helpers = new GameObject("helpers").transform;
		topLeft = new GameObject("topLeft").transform;
		topRight = new GameObject("topRight").transform;
		bottomLeft = new GameObject("bottomLeft").transform;
		bottomRight = new GameObject("bottomRight").transform;
		
		helpers.parent = transform;
		helpers.localScale = Vector3.one;
		helpers.localPosition = Vector3.zero;
		
		topLeft.parent = helpers;
		topLeft.localScale = Vector3.one;
		topLeft.localPosition = Vector3.zero;
		
		topRight.parent = helpers;
		topRight.localScale = Vector3.one;
		topRight.localPosition = Vector3.zero;
		
		bottomLeft.parent = helpers;
		bottomLeft.localScale = Vector3.one;
		bottomLeft.localPosition = Vector3.zero;
		
		bottomRight.parent = helpers;
		bottomRight.localScale = Vector3.one;
		bottomRight.localPosition = Vector3.zero;
		
		Singleton.SiEventManager.RegisterEventHandler<EventAddGameObjectToViewport >(OnEventAddGameObjectToViewport);
		Singleton.SiEventManager.RegisterEventHandler<ClippingEvents.EventType>( OnEventRefresh );
		
		Refresh();
	}
	void OnDestroy()
	{
		// Singleton may already be gone during shutdown.
		if(Singleton.IsValid)
		{
			Singleton.SiEventManager.UnregisterEventHandler<EventAddGameObjectToViewport >(OnEventAddGameObjectToViewport);
			Singleton.SiEventManager.UnregisterEventHandler<ClippingEvents.EventType>( OnEventRefresh );
		}
	}
	
	public void ReInitVieport()
	{
		Refresh();
	}
	/// <summary>
	///  Method used to refresh everything related to clip viewport
	/// </summary>
	public void Refresh()
	{

		RefreshHierarchy();
		RefreshValues();
		RefreshMaterials();
	
	}
	
	void OnEventRefresh( ClippingEvents.EventType type )
	{
		RefreshValues();
		RefreshMaterials();
	}
	
	/// <summary>
	///   refresh render units
	/// </summary>
	void RefreshHierarchy()
	{
		ProcessGameObject( transform, null );
	}
	/// <summary>
	///  Method that calculate every clipping rect value 
	/// </summary>
	void RefreshValues()
	{
		//System nazywa się na odwrót wiec
		bottomLeft.localPosition = new Vector3(localBottomLeft.x, localBottomLeft.y,0f);
		bottomRight.localPosition = new Vector3(localTopRight.x, localBottomLeft.y,0f);
		topLeft.localPosition = new Vector3(localBottomLeft.x, localTopRight.y,0f);
		topRight.localPosition = new Vector3(localTopRight.x, localTopRight.y,0f);
		
		// The rect holds (origin x, origin y, width along x axis, height along y axis); the
		// orientation holds (unit x axis, unit y axis).
		worldSpaceClippingRect.x = bottomLeft.position.x;
		worldSpaceClippingRect.y = bottomLeft.position.y;
		
		Vector2 dir = topLeft.position - bottomLeft.position;
		// For a square 2 units on a side rotated 90°, w is 2 and the y axis is (-1,0).
		worldSpaceClippingRect.w = (topLeft.position - bottomLeft.position).magnitude;
		// A zero-height rect divides by zero here.
		dir /= worldSpaceClippingRect.w;	
		worldSpaceOrientation.z = dir.x;
		worldSpaceOrientation.w = dir.y;

		
		
		dir = bottomRight.position - bottomLeft.position;
		worldSpaceClippingRect.z = (bottomRight.position - bottomLeft.position).magnitude;
		dir /= worldSpaceClippingRect.z;
		worldSpaceOrientation.x = dir.x;
		worldSpaceOrientation.y = dir.y;
	}
	/// <summary>
	///  method that refresh every material
	/// </summary>
	void RefreshMaterials()
	{
		//look into ProcessRenderer for comments.
		foreach(KeyValuePair< Material , System.WeakReference > pair in _sharedMaterialPairs )
		{
			Material m = (Material)pair.Value.Target;
			
			if( m != null )
			{
				m.SetVector("_maskBounds",worldSpaceClippingRect);
				m.SetVector("_orientation",worldSpaceOrientation);
				m.SetTexture("_MaskTex",maskTexture);
			
				// Only copies that are still alive go into the swap dictionary, so dead weak
				// references are dropped by the swap below.
				_swappedMaterialPairs.Add(pair.Key , pair.Value);
			}
		}
		
		Dictionary< Material , System.WeakReference> _tempMaterialPairs = _sharedMaterialPairs;
		_sharedMaterialPairs = _swappedMaterialPairs;
		_swappedMaterialPairs =_tempMaterialPairs;
		
		_swappedMaterialPairs.Clear();
	}
	void OnEventAddGameObjectToViewport(EventAddGameObjectToViewport evt)
	{
		Transform tempTransform = evt.objToAdd.transform;
		
		// Walk up the parents; objects that are not under this viewport are ignored.
		while(tempTransform != null && tempTransform != transform )
			tempTransform = tempTransform.parent;
		
		if(tempTransform == null || tempTransform != transform)
			return;
		
		ProcessGameObject( evt.objToAdd.transform,evt.shaderToUse );
	}
	
	void Update () {
		
		// The values are computed again on the first Update, after the other Start calls may have
		// moved transforms.
		if( refreshValuesOnce )
		{
			refreshValuesOnce = false;
			RefreshValues();
		}
		
		if( refreshNewPair)
		{
			RefreshMaterials();
			refreshNewPair = false;
		}
		
		if(bDebugDraw)
			DebugDrawVieportRect();
	}
	
	void ProcessRenderer(Renderer r,Shader shToUse = null)
	{
		if(r == null)
			return;
		
		if( r.sharedMaterial == null)
			return;
		
		//szejder który uzyjemy 
		Shader shd = shader;
		if(shToUse != null)
			shd = shToUse;
	
		// TextMesh renderers need the font shader, which replaces even an explicitly passed
		// shader.
		if(r.gameObject.GetComponent<TextMesh>() != null)
		{
			if(fontShader != null )
				shd = fontShader;
			else
				DebugUtils.Log(r.name + " contains TextMesh but this Viewport " + name + " has not fontShader set");
		}
		
		//jesli istnieje juz taki szejder w materiale gdzie chcemy go dodac (był kilkukrotnie dodany)
		foreach(KeyValuePair< Material , System.WeakReference > pair in _sharedMaterialPairs )
		{
			//sprwadzamy czy jest to wein material ktory chcemy dodac i  czy to ten sam szejder
			if((Material)pair.Value.Target == r.sharedMaterial && ((Material)pair.Value.Target).shader == shd) 
				//to wychodzimy
				return;
		}
		
		
		
		
		
		
		Material mToAdd = null;
		bool bFound = false ;
		//jesli pre-dodany materiał jest w słowniku i jego wartośc ( target ) wciąż istnieje
		if(_sharedMaterialPairs.ContainsKey(r.sharedMaterial ))
		{
			//łapiemy target pre-existed materialu
			Material trg = _sharedMaterialPairs[r.sharedMaterial].Target as Material;
			// The target can be null once the copy has been collected; a new copy is then made and
			// replaces the stale entry.
			mToAdd = trg;
			
			bFound = true;
		}
		
		//to dodawanie nowego szejdera w materiale
		if(mToAdd == null)
		{
			//robimy kopię
			mToAdd = new Material(r.sharedMaterial);
			//przypisujemy mu szejder z ktorego będziemy korzystą(domyslna, font lub podany)
			mToAdd.shader = shd;
			//nazywamy ten obiekt dokładnie tak żeby był widoczny 
			
			mToAdd.name = "clipShader_" + r.sharedMaterial.name;
			
			//dodajemy do słownika parę 2 zmiennych ClassType oraz System/WeakReference
			//- pierwsza to materiał który przypisany jest do rendery - obiektu
			//- druga to referencja do wczeniej zrobionej kopii
			
			//jeśli był dodany to tworzymy nowy obiekt i przypisujemy do niego target oraz xKey
			//oraz ustawiamy flagę żeby wszystkie refresh'le materiałów na tym new bejssss
			if(!bFound)
			{
				
				_sharedMaterialPairs.Add(r.sharedMaterial,new System.WeakReference(mToAdd));
			
			}
			else
			{
				_sharedMaterialPairs[r.sharedMaterial] = new System.WeakReference(mToAdd);
			}
			
			// The new copy gets its shader values on the next Update.
			refreshNewPair = true;
		}
		
		//teraz pozostaje tylko zastąpienie istniejącego materialu tym nowym typa wow
		if (mToAdd != r.sharedMaterial)
		{
			r.sharedMaterial = mToAdd;
			// Only the first material slot is swapped.
			r.sharedMaterials[0] = mToAdd;
		}
	}
	
	/// <summary>
	/// Recursion covers the whole subtree, so every renderer under the object is clipped.
	/// </summary>
	void ProcessGameObject(Transform objectTransform ,Shader shaderToUse = null)
	{
		ProcessRenderer(objectTransform.GetComponent<Renderer>(),shaderToUse);
		
		for(int i=0; i<objectTransform.childCount; i++)
		{
			//pobieramy any dziecka i procesujemy go również 
			ProcessGameObject(objectTransform.GetChild(i),shaderToUse);
		}
	}
	
	/// <summary>
	/// Switches continuous drawing on or off, and draws once right away.
	/// </summary>
	public void ShowVieportRect()
	{
		bDebugDraw = !bDebugDraw;
		DebugDrawVieportRect();
	}
	public void DebugDrawVieportRect()
	{
		float testZ = gameObject.transform.position.z;
		Vector3 scale =  gameObject.transform.lossyScale;
		Vector3 objPos = gameObject.transform.position;
		
		// The drawn box sits at the object's centre, not at the corners, and ignores rotation.
		Vector2 rectScale = localTopRight - localBottomLeft;
		
		
		// Create rect of this..
		Vector3 p1 = new Vector3( objPos.x - (rectScale.x * scale.x) * 0.5f ,objPos.y - (rectScale.y * scale.y) * 0.5f ,  testZ);
		Vector3 p2 = new Vector3( objPos.x - (rectScale.x * scale.x) * 0.5f ,objPos.y + (rectScale.y * scale.y) * 0.5f ,  testZ);
		Vector3 p3 = new Vector3( objPos.x + (rectScale.x * scale.x) * 0.5f ,objPos.y + (rectScale.y * scale.y) * 0.5f  , testZ);
		Vector3 p4 = new Vector3( objPos.x + (rectScale.x * scale.x) * 0.5f ,objPos.y - (rectScale.y * scale.y) * 0.5f , testZ);
		
		Debug.DrawLine(p1,p2, Color.magenta);
		Debug.DrawLine(p2,p3, Color.magenta);
		Debug.DrawLine(p3,p4, Color.magenta);
		Debug.DrawLine(p4,p1, Color.magenta);
		

	}
}
