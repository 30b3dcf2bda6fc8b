/*
 * Keeps a stack of on-screen text messages. AddMessage pushes the existing ones up, spawns a new
 * one from the prefab under this object, and records it. Closing a scene hides and removes every
 * message, and RemoveMessageFromList unlinks a message from both the list and the control
 * container.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageManager : MonoBehaviour
{
	public List<MessageTextControl> allMessages;

	public GameObject MessagePrefab;
	
	private void Start()
	{
		Singleton.ScenesManager.OnSceneClose += OnSceneClose;
		Singleton.GuiManager.Messages = this;

		allMessages = new List<MessageTextControl>();
	}
	
	private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
	{
		// The loop runs backwards because each pass removes an item. With 3 messages it visits
		// indexes 2, 1 and 0, and no unvisited entry shifts.
		for( int i = allMessages.Count ; i > 0 ; i-- )
		{
			allMessages[i-1].HideAndDeleteTextMessage();
			RemoveMessageFromList(allMessages[i-1]);
		}
	}
	
	public MessageTextControl AddMessage(string txt, Color color, bool timerHiding = true)
	{
		if(allMessages.Count >= 1)
		{
			for (int i = allMessages.Count; i > 0; i--)
			{
				// Each message already shown moves up one unit before the new one appears at the
				// prefab position.
				allMessages[i - 1].MoveUp();
			}
		}

		GameObject messInstance = Instantiate(MessagePrefab);
		messInstance.transform.parent = transform;
		
		BaseControlContainer.StaticAddControlToParent(messInstance.GetComponent<BaseControl>());
		
		messInstance.transform.localScale = new Vector3(1, 1, 1);
		
		MessageTextControl messageControl = messInstance.GetComponent<MessageTextControl>();
		messageControl.SetMessageText(txt, color, timerHiding);

		allMessages.Add(messageControl);

		return messageControl;
	}
	
	public void RemoveMessageFromList(MessageTextControl msg)
	{
		allMessages.Remove(msg);
		gameObject.GetComponent<BaseControlContainer>().RemoveControl(msg.gameObject.GetComponent<BaseControl>());
	}
}
