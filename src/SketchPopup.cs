/*
 * Popup whose parameters carry one float, which ShowWindow unpacks and passes to
 * ShowWindowInternal; that method only runs the base fade-in and leaves the float unused. A button
 * named testButton hides the popup over 0.2 seconds.
 */
using UnityEngine;

public class SketchPopup : BasePopup 
{	
	public class SketchPopupParams : PopupParams
	{
		public float fSketchData;

		public SketchPopupParams(float fSketchDataParam, float fadeTime = 0.2f) : base(fadeTime)
		{
			fSketchData = fSketchDataParam;
		}
	}
	
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	
	protected override void OnDestroy()
	{
		if (Singleton.IsValid)
		{
			
		}
		
		base.OnDestroy();
	}
	
	
	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		
		// The cast throws InvalidCastException unless the caller passed a SketchPopupParams.
		ShowWindowInternal(((SketchPopupParams)showParams).fSketchData, showParams.fFadingTime);
	}

	
	protected void ShowWindowInternal(float fSketchData, float fFadeTime)
	{
		base.ShowWindowInternal(fFadeTime);
	}

	
	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);
		
		switch (button.name)
		{
		case "testButton": Hide(0.2f); break;
		}
	}
}
