/*
 * Drives colour, alpha, scale and a grayed-out look for whichever renderable sits on the same
 * object: a text field, a tk2d sprite, a BaseMesh or a Spine skeleton. Awake caches these
 * components and records the starting colour and scale, and later calls work relative to those
 * saved values. Show and hide fades go through ShowProgress, which sets alpha as a fraction of the
 * saved base alpha. When several renderables are present, text takes precedence over the sprite,
 * and the sprite over the BaseMesh.
 */
using UnityEngine;
using Spine;

public class BaseGraphicControl : BaseControl
{
	#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();
		
		_meshRenderer = GetComponent<MeshRenderer>();
		// The material present at Awake is remembered so that ungraying can restore it after a
		// grayscale material was swapped in.
		_defaultMaterial = _meshRenderer.material;
		
		_textMesh = GetComponent<TextFieldExtension>();
		_sprite = GetComponent<tk2dBaseSprite>();
		_baseMesh = GetComponent<BaseMesh>();
		_animationMesh = GetComponent<SkeletonAnimation>();
		
		// Read after the components are cached, since GetColor and GetScale depend on them; these
		// values become the reference for relative alpha and scale multipliers.
		_baseColor = GetColor();
		_v3BaseScale = GetScale();
	}

	#endregion MonoBehaviour

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
	}
	
	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void OnHideCompleted()
	{
		base.OnHideCompleted();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnGrayedOut(bool bGrayOut)
	{
		base.OnGrayedOut(bGrayOut);
		
		if(bGrayOut)
		{
			if (_textMesh != null && allowChangeColor)
			{
				// Text is grayed by averaging the base colour's channels, so (0.9, 0.6, 0.3) gives
				// 0.6 gray; the new Color gets alpha 1.
				float value = (_baseColor.r + _baseColor.g + _baseColor.b) / 3;
				Color grayscaleColor = new Color(value, value, value);
				
				_textMesh.GetComponent<TextFieldExtension>().SetColor(grayscaleColor, false);
			} else {
				// Other renderables get a grayscale material looked up by the default material's
				// texture name. If the shared scene isn't initialized or no such material exists,
				// the look stays unchanged.
				if (Singleton.SharedSceneManager.IsInitialized()) {
					Material grayscaleMaterial = Singleton.SharedSceneManager.sharedSceneContainer.materialContainer.GetGreyscaleMaterialForAtlas(_defaultMaterial.mainTexture.name);
					if (grayscaleMaterial != null) {
						_meshRenderer.material = grayscaleMaterial;
					}
				}
			}
		}
		else
		{
			if (_textMesh != null && allowChangeColor)
			{
				_textMesh.GetComponent<TextFieldExtension>().SetColor(_baseColor, true);
			} else {
				// Restoring _defaultMaterial undoes the swap made while graying out.
				_meshRenderer.material = _defaultMaterial;
			}
		}
	}

#region update

	protected override void Update()
	{
		base.Update();
	}

#endregion

	protected override void ShowProgress(float fShowProgress)
	{
		base.ShowProgress(fShowProgress);
		// Fade progress becomes alpha relative to the base colour, so 0.5 with a base alpha of 0.8
		// gives 0.4.
		SetRelativeAlpha(fShowProgress);
	}

	public void SetColor256(int iRed, int iGreen, int iBlue)
	{
		// 255, 128, 0 becomes (1, about 0.502, 0). The colour is saved, but only its RGB is
		// applied and the current alpha is kept.
		Color newColor = new Color(iRed/255f, iGreen/255f, iBlue/255f, 1.0f);
		SetColor(newColor, true, true, false);
	}
	
	/// <summary>
	/// save stores the whole newColor, alpha included, even when alpha isn't applied. applyColor
	/// false keeps the current RGB and applyAlpha false keeps the current alpha; with both false
	/// nothing is drawn. A skeleton is not coloured here.
	/// </summary>
	public void SetColor(Color newColor, bool save = true, bool applyColor = true, bool applyAlpha = false)
	{
		if(!allowChangeColor) return;
		Color originalColor = newColor;
		
		if (save)
        {
            _baseColor = newColor;
        }
		
		if( applyAlpha || applyColor )
		{
			if( applyColor == false )
			{
				Color oldColor = GetColor();
				newColor.r = oldColor.r;
				newColor.g = oldColor.g;
				newColor.b = oldColor.b;
			}
			
			if( applyAlpha == false )
				newColor.a = GetColor().a;

			if( _textMesh != null )
			{
				_textMesh.SetColor(newColor, originalColor);
			}
			else if( _sprite != null )
			{
				_sprite.color = newColor;
			}
			else if( _baseMesh != null )
			{
				_baseMesh.SetColor(newColor);
			}
			
			// While fully shown, alpha is reset to the saved base alpha, which overrides any alpha
			// just applied that differs from _baseColor.
			if (_visibilityState == VisibilityState.SHOW)
			{
				SetRelativeAlpha(1f);
			}
		}
	}
	
	public void RestoreTK2DDefaultColor(bool restoreAlpha = true)
	{
		if(!IsActive() || !allowChangeColor) {
			return;
		}
		
		// Reapplies the saved colour without re-saving it; restoreAlpha decides whether its alpha
		// is applied too.
		SetColor(_baseColor, false, true, restoreAlpha);
	}
	
	public Color GetTK2DDefaultColor()
	{
		return _baseColor;
	}
	
	public void SetTK2DScaleMultiplier(float scaleX, float scaleY)
	{
		// Always computed from the scale captured in Awake, so repeated calls don't compound. z
		// stays unchanged, and a BaseMesh or skeleton is not scaled.
		Vector3 scale = new Vector3(_v3BaseScale.x * scaleX, _v3BaseScale.y * scaleY, _v3BaseScale.z);
		if( _textMesh != null )
		{
			_textMesh.SetScale(scale);
		}
		else if( _sprite != null )
		{
			_sprite.scale = scale;
		}
	}
	
	public void RestoreDefaultTK2DScale()
	{
		SetTK2DScaleMultiplier(1f, 1f);
	}
	
	public Color GetColor()
	{
		if( _textMesh != null ) {
			return _textMesh.GetColor();
		}
		if( _sprite != null ) {
			return _sprite.color;
		}
		if( _baseMesh != null ) {
			return _baseMesh.GetColor();
		}
		return Color.black;
	}
	
	public Vector3 GetScale()
	{
		if( _textMesh != null ) {
			return (Vector3)_textMesh.GetScale();
		}
		if( _sprite != null ) {
			return _sprite.scale;
		}
		return new Vector3(1,1,1);
	}
	
	public float GetRelativeAlpha()
	{
		float relativeAlpha = 0.0f;
		
		if( _textMesh != null ) {
			// The result is current alpha over base alpha. For a skeleton only the first slot is
			// read, and 0 is returned when there is no renderable or no slot.
			relativeAlpha = _textMesh.GetColor().a / _baseColor.a;
		}
		else if( _sprite != null ) {
			relativeAlpha = _sprite.color.a / _baseColor.a;
		}
		else if( _baseMesh != null ) {
			relativeAlpha = _baseMesh.GetColor().a / _baseColor.a;
		}
		else if (_animationMesh != null) {
			foreach (Slot slot in _animationMesh.skeleton.slots) {
				relativeAlpha = slot.A / _baseColor.a;
				break;
			}
		}
		
		return relativeAlpha;
	}
	
	protected void SetRelativeAlpha(float fAlpha)
	{
		Color color;
		if( _textMesh != null )
		{
			color = _textMesh.GetColor();
			color.a = fAlpha * _baseColor.a;
			_textMesh.SetColor(color, false);
		}
		else if( _sprite != null )
		{
			color = _sprite.color;
			color.a = fAlpha * _baseColor.a;
			_sprite.color = color;
		}
		else if( _baseMesh != null )
		{
			color = _baseMesh.GetColor();
			color.a = fAlpha * _baseColor.a;
			_baseMesh.SetColor(color);
		}
		else if (_animationMesh != null)
		{
            // Logs and returns without any change when the skeleton or its slots are absent.
            if (_animationMesh.skeleton == null)
            {
                Debug.Log("skeleton is null");
                return;
            }
            if (_animationMesh.skeleton.slots == null)
            {
                Debug.Log("slots is null");
                return;
            }
			foreach (Slot slot in _animationMesh.skeleton.slots) {
				slot.A = fAlpha * _baseColor.a;
			}
		}
	}
	
	// This method is helpfull for situations when material of game object is changed in runtime
	public void RefreshDefaultMaterial() {
    	// Skips the grayscale shader so that a grayed-out state is never stored as the default
    	// material.
    	if (_meshRenderer.material.shader.name != "VALVATIX/Grayscale") {
    		_defaultMaterial = _meshRenderer.material;
		}
	}
	
	public bool allowChangeColor = true;
	
	protected TextFieldExtension _textMesh;
	protected tk2dBaseSprite _sprite;
	protected BaseMesh _baseMesh;
	protected SkeletonAnimation _animationMesh;
	
	protected Color _baseColor;
	protected Vector3 _v3BaseScale;
	
	private Material _defaultMaterial;
	private MeshRenderer _meshRenderer;
}
