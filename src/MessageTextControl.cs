/*
 * A single message whose labels get their text set, which can hide itself after a fixed delay and
 * slides upward when asked.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageTextControl : MonoBehaviour
{
    private static float _hideAfterSeconds = 3;

    public List<TextFieldExtension> TextLabel;
    private Vector3 target;
    private bool move = false;

    public void SetMessageText(string txt, Color mainTextColor, bool timerHiding)
    {
        foreach (var label in TextLabel)
        {
            BaseControlContainer.StaticAddControlToParent(label.GetComponent<BaseControl>());
            label.SetTextOnLabel(txt, true, false, false, false);
        }
        TextLabel[0].GetComponent<BaseGraphicControl>().SetColor(mainTextColor, true, true, false);

        // The target starts at the current position, so MoveUp steps from here.
        target = transform.position;

        if (timerHiding)
        {
            // The three-second delay is static, so it is shared by every message.
            Invoke("HideAndDeleteTextMessage", _hideAfterSeconds);
        }
	}

	private void Start()
	{
		
	}

	private void Update()
	{
		if(move)
		{
			transform.position = Vector3.MoveTowards(transform.position, target, 0.1f);
			
			// Vector3.MoveTowards lands exactly on the target, so the exact y comparison ends the
			// slide. At 0.1 a frame, one unit takes ten frames.
			if(transform.position.y == target.y)
			{
				move = false;
			}
		}
	}
	
	public void HideAndDeleteTextMessage()
    {
		// The object is destroyed only after the hide animation completes, through DeleteMessage.
		GetComponent<BaseControl>().Hide(0.2f);
		GetComponent<BaseControl>().OnHideCompleteEvent += DeleteMessage;
	}
	
	public void DeleteMessage()
	{
		GetComponent<BaseControl>().OnHideCompleteEvent -= DeleteMessage;
		
		Singleton.GuiManager.Messages.RemoveMessageFromList(gameObject.GetComponent<MessageTextControl>());
		GameObject.Destroy(gameObject);
	}
	
	public void MoveUp()
	{
		// The step builds on the previous target rather than the current position, so calls during
		// a slide add up. From y=0, two quick calls make the target 2.
		target = new Vector3(transform.position.x,target.y + 1, transform.position.z);
		move = true;
	}
}
