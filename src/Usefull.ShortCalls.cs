using System.Collections;
using UnityEngine;

public static partial class Usefull
{
	/// <summary>
	/// Short forms for showing popups, messages and curtains through the popup manager and the
	/// message manager of the current scene. Where the scene has none of them the call is dropped.
	/// </summary>
	public static class ShortCalls
	{
		/// <summary>
		/// With ignoreQueue a popup that has to wait pushes aside the foremost popup of its level
		/// or lower (PopupManager.ShowPopup, bForce). With hideOtherPopups the popups shown (all but
		/// the bars) are hidden first; a popup opening another over itself passes false.
		/// </summary>
		public static void ShowPopup(PopupManager.EPopupType popupType, BasePopup.PopupParams popupParams = null, bool ignoreQueue = false, bool hideOtherPopups = false)
		{
			if (Singleton.GuiManager.Popups == null)
			{
				DebugUtils.LogWarning("ShowPopup - no popup manager in this scene: " + popupType);
				return;
			}
			if (hideOtherPopups)
			{
				Singleton.GuiManager.Popups.HideAllPopupsExceptBars(BaseControl.DEFAULT_FADE_TIME);
			}
			Singleton.GuiManager.Popups.ShowPopup(popupType, popupParams, ignoreQueue);
		}

		/// <summary>
		/// The delay runs in game time on the Singleton, so it outlives the caller's scene objects.
		/// </summary>
		public static void ShowPopupWithDelay(PopupManager.EPopupType popupType, BasePopup.PopupParams popupParams, float fDelay, bool ignoreQueue = false)
		{
			Singleton.Instance.StartCoroutine(ShowPopupAfter(popupType, popupParams, fDelay, ignoreQueue));
		}

		private static IEnumerator ShowPopupAfter(PopupManager.EPopupType popupType, BasePopup.PopupParams popupParams, float fDelay, bool ignoreQueue)
		{
			yield return new WaitForSeconds(fDelay);
			ShowPopup(popupType, popupParams, ignoreQueue);
		}

		public static void HidePopup(PopupManager.EPopupType popupType, float fFadeTime = BaseControl.DEFAULT_FADE_TIME)
		{
			if (Singleton.GuiManager.Popups == null)
			{
				return;
			}
			Singleton.GuiManager.Popups.HidePopupIfExists(popupType, fFadeTime);
		}

		/// <summary>
		/// A short line of text over the scene that hides itself after a while.
		/// </summary>
		public static MessageTextControl ShowSimpleMessageText(string text, UnityEngine.Color color)
		{
			if (Singleton.GuiManager.Messages == null)
			{
				DebugUtils.Log("ShowSimpleMessageText - no message manager in this scene: " + text);
				return null;
			}
			return Singleton.GuiManager.Messages.AddMessage(text, color);
		}

		/// <summary>
		/// A message popup with the given title and text, already translated, and one button to
		/// close it; the answer reaches MessagePopup.OnYesNoChoosen.
		/// </summary>
		public static void ShowCustomMessage(string title, string message)
		{
			ShowPopup(PopupManager.EPopupType.MESSAGE_POPUP, new MessagePopup.MessageParams(MessagePopup.EMenuMassage.MESSAGE_CUSTOM, MessagePopup.EMessegeType.MESSAGE_INFO, title, message, BaseControl.DEFAULT_FADE_TIME));
		}

		public static void ShowCurtain(BlockCurtain.ECurtainType curtainType)
		{
			ShowPopup(PopupManager.EPopupType.BLOCK_CURTAIN, new BlockCurtain.BlockCurtainParams(curtainType));
		}

		public static void HideCurtain(BlockCurtain.ECurtainType curtainType)
		{
			if (Singleton.GuiManager.Popups == null)
			{
				return;
			}
			Singleton.GuiManager.Popups.HideCurtain(curtainType);
		}
	}
}
