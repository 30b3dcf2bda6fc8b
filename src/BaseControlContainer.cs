/*
 * Groups child controls under one parent control. In Awake it registers each direct child that
 * carries a BaseControl, and from then on it forwards activate, enable, show, hide and gray-out
 * calls to every registered child. Switching a state on runs the container's own base step before
 * its children; switching it off runs the children first and the container last. After activation
 * it lays out alignedControls along one axis chosen by allignType. It can also scale itself by a
 * per-device factor picked by object name, and nested containers multiply these factors through
 * the owner chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseControlContainer : BaseControl
{
#region MonoBehaviour

	protected override void Awake()
	{
		base.Awake();
		// Only direct children are scanned, not deeper descendants; they are registered in
		// hierarchy order, which is the order GetControl(index) returns.
		for(int i = 0; i < transform.childCount; ++i)
		{
			BaseControl control = transform.GetChild(i).GetComponent<BaseControl>();
			if(control != null)
			{
				AddControl(control);
			}
		}
	}
	
	protected override void Start()
	{
		base.Start();
		// Multiplying localScale scales the whole subtree through the transform hierarchy.
		if(applySceleMultiplier)
			gameObject.transform.localScale *= GetControlScaleMultiplier();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	#endregion MonoBehaviour

	protected override void ActivateInternal(bool active) {
		if (active) {
			// prevState is read before the base call, so children are activated only when the
			// container goes from inactive to active; activating an already active container
			// leaves its children as they are.
			bool prevState = IsActive();
			base.ActivateInternal(active);
			
			if (!prevState)
			{
				foreach (BaseControl control in controls) {
					control.Activate(active);
				}
			}
		} else {
			// On deactivation the children are switched off first and the container last, the
			// reverse of the activation order.
			foreach (BaseControl control in controls) {
				control.Activate(active);
			}
			base.ActivateInternal(active);
		}
		
		// Layout is redone on every activation, because AlignControls counts only the controls
		// that are active at that moment.
		if( active )
			AlignControls();
	}
	
	protected override void EnableInternal(bool bEnable) {
		if (bEnable) {
			base.EnableInternal(bEnable);
			
			foreach (BaseControl control in controls) {
				control.Enable(bEnable);
			}
		} else {
			foreach (BaseControl control in controls) {
				control.Enable(bEnable);
			}
			base.EnableInternal(bEnable);
		}
	}

	protected override void ShowInternal(float fadingTime) {
		
		base.ShowInternal(fadingTime);
		
		foreach (BaseControl control in controls) {
			control.Show(fadingTime);
		}
	}
	
	protected override void HideInternal(float fadingTime) {
		
		// Children start hiding before the container's own hide, the reverse of ShowInternal.
		foreach (BaseControl control in controls) {
			control.Hide(fadingTime);
		}
		
		base.HideInternal(fadingTime);
	}
	
	public override void SetGrayedOut(bool bGrayOut) {
		
		if (bGrayOut) {
			base.SetGrayedOut(bGrayOut);
			
			foreach (BaseControl control in controls) {
				control.SetGrayedOut(bGrayOut);
			}
		} else {
			foreach (BaseControl control in controls) {
				control.SetGrayedOut(bGrayOut);
			}
			base.SetGrayedOut(bGrayOut);
		}
	}
	
	public void AddControl(BaseControl control) {
		// Setting owner lets the child reach this container, which
		// GetCurrentDeviceGlobalScaleMultiplier walks up through; adding the same control twice
		// lists it twice, so each forwarded call would reach it twice.
		control.owner = this;
		controls.Add(control);
	}
	
	/// <summary>
	/// Places alignedControls one after another along the allignType axis and returns their total
	/// size on that axis, or 0 for NONE. Only active controls count unless bDebugForce is set; that
	/// flag includes inactive ones but still skips any marked temporaryDisabled. Objects without a
	/// BaseControlExtension are neither measured nor moved, and every entry must carry a
	/// BaseControl because it is read without a null check.
	/// </summary>
	public float AlignControls( bool bDebugForce = false )
	{
		float fSumSize = 0;
		
		if( allignType != EAllignType.NONE )
		{
			// The first pass only sums sizes. CENTER_HORIZONTAL subtracts widths, so half the
			// negative sum becomes the left edge; CENTER_VERTICAL adds heights, so half the sum
			// becomes the top edge.
			float fStartPosition = 0;
			foreach( GameObject go in alignedControls )
			{
				if( bDebugForce && go.GetComponent<BaseControl>().temporaryDisabled )
					continue;
				
				if( go.GetComponent<BaseControl>().IsActive() || bDebugForce )
				{
					BaseControlExtension extension = go.GetComponent<BaseControlExtension>();
					if( extension != null )
					{
						if( allignType == EAllignType.CENTER_HORIZONTAL )
						{
							fSumSize -= extension.controlSize.x;
						}
						else if( allignType == EAllignType.CENTER_VERTICAL )
						{
							fSumSize += extension.controlSize.y;
						}
						else if (allignType == EAllignType.LEFT_TO_RIGHT || allignType == EAllignType.RIGHT_TO_LEFT)
						{
							fSumSize += extension.controlSize.x;
						}
						else if( allignType == EAllignType.TOP_TO_BOTTOM || allignType == EAllignType.BOTTOM_TO_TOP )
						{
							fSumSize += extension.controlSize.y;
						}
					}
				}
			}
			
			if (allignType == EAllignType.CENTER_HORIZONTAL || allignType == EAllignType.CENTER_VERTICAL)
			{
				// Example: widths 10 and 20 with zero controlCenter give fSumSize -30 and a start
				// of -15. The first control is placed at -10 and the second at 5, so the row spans
				// -15 to 15.
				fStartPosition = fSumSize / 2f;
			}
			
			// Non-centred types start at the container origin. LEFT_TO_RIGHT and BOTTOM_TO_TOP
			// grow in the positive direction; RIGHT_TO_LEFT and TOP_TO_BOTTOM grow in the negative
			// one.
			for( int i = 0; i < alignedControls.Length; ++i )
			{
				if( bDebugForce && alignedControls[i].GetComponent<BaseControl>().temporaryDisabled )
					continue;
				
				if( alignedControls[i].GetComponent<BaseControl>().IsActive() || bDebugForce )
				{
					BaseControlExtension extension = alignedControls[i].GetComponent<BaseControlExtension>();
					if( extension != null )
					{
						if( allignType == EAllignType.CENTER_HORIZONTAL || allignType == EAllignType.LEFT_TO_RIGHT)
						{
							// The cursor moves by half the size minus controlCenter before placing
							// and by half the size plus controlCenter after. It therefore advances
							// by exactly the full size, and the point at position plus
							// controlCenter lands in the middle of the slot.
							fStartPosition += extension.controlSize.x / 2f - extension.controlCenter.x;
							Usefull.SetLocalPosition(alignedControls[i].transform,
							                      new Vector3(fStartPosition, alignedControls[i].transform.localPosition.y));
							fStartPosition += extension.controlSize.x / 2f + extension.controlCenter.x;
						}
                        else if (allignType == EAllignType.RIGHT_TO_LEFT)
                        {
                            fStartPosition -= extension.controlSize.x / 2f + extension.controlCenter.x;
                            Usefull.SetLocalPosition(alignedControls[i].transform,
                                                  new Vector3(fStartPosition, alignedControls[i].transform.localPosition.y));
                            fStartPosition -= extension.controlSize.x / 2f - extension.controlCenter.x;
                        }
						else if( allignType == EAllignType.CENTER_VERTICAL || allignType == EAllignType.TOP_TO_BOTTOM )
						{
							fStartPosition -= extension.controlSize.y / 2f + extension.controlCenter.y;
							Usefull.SetLocalPosition(alignedControls[i].transform,
							                      new Vector3(alignedControls[i].transform.localPosition.x, fStartPosition));
							fStartPosition -= extension.controlSize.y / 2f - extension.controlCenter.y;
						}
						else if( allignType == EAllignType.BOTTOM_TO_TOP )
						{
							fStartPosition += extension.controlSize.y / 2f - extension.controlCenter.y;
							Usefull.SetLocalPosition(alignedControls[i].transform,
							                      new Vector3(alignedControls[i].transform.localPosition.x, fStartPosition));
							fStartPosition += extension.controlSize.y / 2f + extension.controlCenter.y;
						}
					}
				}
			}
			
			// The centred horizontal sum is negative, so the absolute value keeps the returned
			// size positive for every type.
			fSumSize = Mathf.Abs(fSumSize);
		}
		
		return fSumSize;
	}

	/// <summary>
	/// Looks up the container on the control's transform parent, not on this instance, so that
	/// parent must exist and carry a BaseControlContainer.
	/// </summary>
	public void AddControlToParent(BaseControl control) {
		BaseControlContainer parentContainer = control.transform.parent.GetComponent<BaseControlContainer>();
		parentContainer.AddControl(control);
	}
	
	public static void StaticAddControlToParent(BaseControl control) {
		BaseControlContainer parentContainer = control.transform.parent.GetComponent<BaseControlContainer>();
		parentContainer.AddControl(control);
	}
	
	public void RemoveControl(BaseControl control) {
		// List.Remove drops only the first occurrence and does nothing for an unregistered
		// control.
		controls.Remove(control);
		control.owner = null;
	}
	
	public void RemoveControlFromParent(BaseControl control) {
		BaseControlContainer parentContainer = control.transform.parent.GetComponent<BaseControlContainer>();
		parentContainer.RemoveControl(control);
	}
	
	public BaseControl GetControl(int index) {
		return controls[index];
	}

	public int GetLenght() {
		return controls.Count;
	}
	
	/// <summary>
	/// Multiplies this container's factor by each ancestor container's factor up the owner chain.
	/// It stops when the owner is missing or isn't a container; for example, 1.2 here under an
	/// owner with 1.5 gives 1.8.
	/// </summary>
	public float GetCurrentDeviceGlobalScaleMultiplier() {
		float localScale = GetControlScaleMultiplier();
		if (owner != null && owner.GetComponent<BaseControlContainer>() != null) {
			return localScale * owner.GetComponent<BaseControlContainer>().GetCurrentDeviceGlobalScaleMultiplier();
		} else {
			return localScale;
		}
	}
	
	public GameObject GetChildByName(string sChildName)
	{
		return GetChildByName(gameObject, sChildName);
	}
	
	/// <summary>
	/// Depth-first: each child is compared before its subtree is searched, so the first match in
	/// hierarchy order wins. The starting object itself is never compared, and null is returned
	/// when nothing matches.
	/// </summary>
	private GameObject GetChildByName(GameObject Parent, string sChildName)
	{
		for(int i = 0; i < Parent.transform.childCount; ++i)
		{
			if(Parent.transform.GetChild(i).gameObject.name == sChildName)
			{
				return Parent.transform.GetChild(i).gameObject;
			}
			GameObject ChildObject = GetChildByName(Parent.transform.GetChild(i).gameObject, sChildName);
			if(ChildObject != null)
			{
				return ChildObject;
			}
		}
		return null;
	}

    private float GetControlScaleMultiplier()
    {
		if( applySceleMultiplier == false )
			return 1.0f;
		
        // Only one object name has a configured factor; any other name logs a warning and falls
        // back to 1.
        switch (gameObject.name)
        {
			case "projectileButtonsContainer" : return Singleton.DataManager.DeviceConfigManager.Data.ProjectileButtonsContainerScale;
            default:
                DebugUtils.LogWarning("Can't find scale multiplier for object: " + gameObject.name);
                return 1.0f;
        }
    }
	
	public enum EAllignType
	{
		NONE,
		CENTER_HORIZONTAL,
		CENTER_VERTICAL,
		
		TOP_TO_BOTTOM,
		BOTTOM_TO_TOP,
		
		LEFT_TO_RIGHT,
		RIGHT_TO_LEFT
	}
	
	public EAllignType	allignType;
	public GameObject[]	alignedControls;
	public bool			applySceleMultiplier;
	
	/// <summary>
	/// Registered children, filled in Awake and by AddControl; every forwarding method iterates
	/// them in registration order.
	/// </summary>
	protected List<BaseControl> controls = new List<BaseControl>();
}
