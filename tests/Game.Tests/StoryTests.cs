/*
 * Checks that the story manager counts battles against regular players for one story event. Once
 * the count allows it, the hint shows after the scene is left and loaded again. The event's
 * progress and the tutorial state are set in the shared profile beforehand. Afterwards the
 * tutorial state is restored and popups are hidden. DialogBox builds the hint popup's dialog boxes
 * through the popup prefab callback.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using Object = UnityEngine.Object;

public class StoryTests
{
	/// <summary>
	/// The fifth won battle against a regular enemy allows the "claim this land back" hint: it shows
	/// when the castle scene loads, and only once.
	/// </summary>
	[Fact]
	public void HintShowsOnceWhenItsCounterAllows()
	{
		GameRun.Start();
		PlayerJSONProfile profile = Singleton.DataManager.ProfileManager.JSONData;
		// Kept so it can be restored in finally, since the test moves the tutorial to its end.
		int tutorialState = profile.currentTutorialState;
		string eventId = StoryManager.StoryEvent.WE_CLAIM_THIS_LAND_BACK.ToString();
		// The profile lists its story events as the server keeps them.
		PlayerJSONProfile.CastleData.StoryProgressData progress = profile.castle.storyProgressList.Find(p => p.eventId == eventId);
		Assert.NotNull(progress);
		// The counter and the occured flag are reset, so the count starts from zero however
		// earlier tests left it.
		progress.eventCounter = 0;
		progress.occured = false;
		profile.currentTutorialState = (int)TutorialManager.ETutorialState.TUTORIAL_END;

		PopupPrefab<StoryCharacterTextPopup>(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, (go, popup) =>
		{
			popup.leftDialogBox = DialogBox("left", go);
			popup.rightDialogBox = DialogBox("right", go);
		});
		PopupManager popups = Singleton.GuiManager.Popups;
		try
		{
			BasicEnemyUserData enemy = new BasicEnemyUserData();
			// PLAYER marks the enemy as a regular one.
			enemy.profileType = "PLAYER";
			int mark = GameRun.Mark();
			// Four battles leave the counter below what the hint needs, so leaving the scene shows
			// nothing.
			for (int i = 0; i < 4; i++)
			{
				Singleton.StoryManager.BattleEnded(enemy, 2);
			}
			Assert.True(Scenes.Leave());
			Assert.Null(popups.GetPopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP));

			// The fifth battle lets the hint show on the next scene load.
			Singleton.StoryManager.BattleEnded(enemy, 1);
			Assert.True(Scenes.Leave());
			Assert.True(GameRun.RunUntil(() => Shown(popups)), "the hint was not shown");
			StoryCharacterTextPopup hint = popups.StoryCharacterTextPopup;
			Assert.Equal(Singleton.TextManager.GetText("HINT_TEXT8"), hint.leftDialogBox.transform.Find("dialogTextLabel").GetComponent<TextFieldExtension>().realText);
			Assert.Equal("magik", SpriteName(hint.leftDialogBox.transform.Find("dialogCharacter").gameObject));
			Assert.False(hint.rightDialogBox.activeSelf);
			// One progress post per battle, five in all.
			Assert.True(GameRun.RunUntil(() => GameRun.Requests(mark).Count(r => r.Contains("/v4/StoryProgress") && r.Contains(eventId)) == 5), "the story progress was not posted");

			hint.Hide(0f);
			Assert.True(Scenes.Leave());
			// After the hint is hidden, another scene change must not bring it back within 30.
			Assert.False(GameRun.RunUntil(() => Shown(popups), 30), "the hint was shown twice");
		}
		finally
		{
			profile.currentTutorialState = tutorialState;
			HidePopups();
		}
	}

	static bool Shown(PopupManager popups)
	{
		// Counts as shown only if the popup exists and ShownAfterOthers holds for it.
		return popups.StoryCharacterTextPopup != null && ShownAfterOthers(popups.StoryCharacterTextPopup);
	}

	static GameObject DialogBox(string name, GameObject parent)
	{
		GameObject box = Go(parent, name, typeof(BaseControlContainer));
		Label(box, "dialogTextLabel");
		// The character sprite can take any of these names; the hint must pick "magik".
		Sprite(box, "dialogCharacter", "magik", "boss", "babeczka", "budowlaniec", "blacksmith");
		return box;
	}
}
