using System.Linq;
using Xunit;
using static SceneKit;

/// <summary>A video ad asked for; none available is reported to the player.</summary>
public class AdsTests
{
	[Fact]
	public void AskingForAVideoAdWithNoneAvailableTellsThePlayer()
	{
		GameRun.Start();
		// The debug menu's ad button, as the debug build's prefab holds it.
		DebugPopup popup = Asleep("DebugPopup", typeof(DebugPopup)).GetComponent<DebugPopup>();
		popup.popupType = PopupManager.EPopupType.DEBUG_POPUP;
		popup.myButtons = new[] { Button(popup.gameObject, "VideoAdButton") };
		popup.gameObject.SetActive(true);
		GameRun.Frames(1);

		popup.myButtons[0].GetComponent<GUIWidgetInput>().OnClick();
		MessageTextControl shown = Singleton.GuiManager.Messages.allMessages.Last();
		Assert.Equal("No video is available right now. Please try again later.", shown.TextLabel[0].GetValidText());
		UnityEngine.Object.Destroy(popup.gameObject);
	}
}
