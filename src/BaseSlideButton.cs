/*
 * Base for buttons made of several child buttons: Start subscribes each object in myButtons to
 * OnInternalButtonClick_BaseButton and OnDestroy unsubscribes them. While
 * ignoreNexReleaseButtonEvent is set, clicks are not forwarded to the overridable handlers.
 */
using UnityEngine;

public class BaseSlideButton : BaseButton
{
	public int ID { 
		get {
			return _iButtonID;
		} 
		set {
			// SetButtonID runs on every assignment, with true only when the value differs; since
			// _iButtonID starts at -1, the first assignment of any other id counts as a change.
			if (_iButtonID != value) {
				_iButtonID = value;
				this.SetButtonID(_iButtonID,true);
			}else{
				this.SetButtonID(_iButtonID,false);
			}
		} 
	}

	public GameObject[] myButtons;
	/// <summary>
	/// set the ignore flag : so when the user release - the button event not fired
	/// </summary>
	/// <value>
	/// true/false
	/// </value>
	public bool ignoreNexReleaseButtonEvent { get; set; }

    protected override void Start()
    {
        base.Start();
		this.ignoreNexReleaseButtonEvent = false;
		for(int i=0;i<myButtons.Length;i++){
			// Each entry must carry a GUIWidgetInput, since it is used here without a check.
			myButtons[i].GetComponent<GUIWidgetInput>().onClick += OnInternalButtonClick_BaseButton;
		}
    }

    protected override void OnDestroy()
    {
		for(int i=0;i<myButtons.Length;i++){
			// Entries may already be destroyed at teardown, hence the null checks before
			// unsubscribing.
			if (myButtons [i] != null) {
				GUIWidgetInput input = myButtons[i].GetComponent<GUIWidgetInput>();
				if(input != null){
					input.onClick -= OnInternalButtonClick_BaseButton;
				}
			}
		}
        base.OnDestroy();
    }

	protected int _iButtonID = -1;

	virtual protected void SetButtonID(int iButton,bool bValuChanged)
	{}

	virtual protected void onButtonClickAction(GameObject go) 
	{
		if (this.ignoreNexReleaseButtonEvent == false) {
			OnButtonClickAction_FromBaseButton(go);
		}
	}

	virtual protected void OnButtonClickAction_FromBaseButton(GameObject go) 
	{}

	// override this
	virtual protected void OnInternalButtonClick_BaseButton(GameObject button) 
	{
		if (this.ignoreNexReleaseButtonEvent == false) {
			OnInternalButtonClick (button);
		}
	}
	virtual protected void OnInternalButtonClick(GameObject button) 
	{
		
	}
}
