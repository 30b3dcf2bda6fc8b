using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;
using Object = UnityEngine.Object;

public class TutorialTests
{
	/// <summary>
	/// A tutorial saved at the name step starts again at its first dialog; a tap moves on to the
	/// name popup, a name breaking a rule is refused there, an accepted one is posted and the
	/// dialogs go on. Every step is posted.
	/// </summary>
	[Fact]
	public void StepsAdvanceAndPostProgressThroughTheDisplayName()
	{
		GameRun.Start();
		PlayerJSONProfile profile = Singleton.DataManager.ProfileManager.JSONData;
		// The state is kept so the finally block can restore it, because the test rewrites it here
		// and the server's copy moves on as steps are posted.
		int savedState = profile.currentTutorialState;
		profile.currentTutorialState = (int)TutorialManager.ETutorialState.LOGIN_WINDOW;
		PopupManager popups = UsernamePopups();
		GameObject root = Asleep("MainScene");
		MainLayout(root);
		TutorialManager tutorial = Go(root, "TutorialManager").AddComponent<TutorialManager>();
		tutorial.maskButton = Button(tutorial.gameObject, "mask");
		tutorial.dialogBox = DialogBox("dialogBox", tutorial.gameObject);
		tutorial.enemyDialogBox = DialogBox("enemyDialogBox", tutorial.gameObject);
		tutorial.arrowIco = Go(tutorial.gameObject, "arrow", typeof(UIScaler), typeof(TutorialArrowControl));
		tutorial.firstPlanNode = tutorial.secondPlanNode = Go(tutorial.gameObject, "plan");
		root.SetActive(true);
		// Only requests after this mark are counted, so the sign-in that GameRun.Start made does
		// not show up in Reached or PostedStates.
		int mark = GameRun.Mark();
		try
		{
			GameRun.Frames(1);
			tutorial.StartTutorialStateMachine();
			GameRun.Frames(2);
			Assert.Equal(Text("TUTORIALDIALOG_1"), DialogText(tutorial.dialogBox));
			Assert.Equal("magik", SpriteName(tutorial.dialogBox.GetComponent<TutorialDialogBox>().dialogCharacter));
			tutorial.maskButton.GetComponent<GUIWidgetInput>().OnClick();
			Assert.True(GameRun.RunUntil(() => popups.UsernamePopup != null && popups.UsernamePopup.IsShow()), "the name popup was not shown");
			GameRun.Frames(1);

			UsernamePopup namePopup = popups.UsernamePopup;
			// Each local rule refuses its name with its own message.
			Assert.Equal("MESSAGE_LOGIN_EMPTY_FIELD", TryName(namePopup, null));
			Assert.Equal("MESSAGE_LOGIN_STARTS_WITH_NON_LETTER", TryName(namePopup, "9lives"));
			Assert.Equal("MESSAGE_LOGIN_TO_SHORT", TryName(namePopup, "Ro"));
			Assert.Equal("MESSAGE_LOGIN_CONTAINS_SPACES", TryName(namePopup, "Robin Hood"));
			Assert.Equal("MESSAGE_LOGIN_SECOND_CHARACTER_MUST_BE_DIGIT_CHAR_OR_UNDERSCORE", TryName(namePopup, "R-bin"));
			Assert.Equal("MESSAGE_LOGIN_TWO_DOTS_NEXT_TO_EACH_OTHER", TryName(namePopup, "Ro..bin"));
			Assert.Equal("MESSAGE_LOGIN_MAY_CONTAIN_LETTERS_AND_NUMBERS_ONLY", TryName(namePopup, "Rob#n"));
			Assert.Equal("MESSAGE_USERNAME_TOO_LONG", TryName(namePopup, new string('r', 33)));
			// None of the refused names above may have reached the server; each was stopped by a
			// local rule.
			Assert.False(GameRun.Reached(mark, "/v4/postDisplayName"));
			// The longest name the rules allow is taken by the server too.
			string name = "Robin_of_Locksley_and_Sherwood_1";
			TryName(namePopup, name);
			Assert.True(GameRun.RunUntil(() => DialogText(tutorial.dialogBox) == Text("TUTORIALDIALOG_2")), "the dialogs did not go on after the name");
			Assert.Equal(name, profile.username);
			Assert.Equal(name, GameRun.Server.Profile(profile.userId)["username"].GetValue<string>());

			tutorial.maskButton.GetComponent<GUIWidgetInput>().OnClick();
			Assert.Equal(Text("TUTORIALDIALOG_3"), DialogText(tutorial.dialogBox));
			// The result of the wait is not checked; the Equal below fails instead if fewer
			// states, or other ones, were posted.
			GameRun.RunUntil(() => PostedStates(mark).Length >= 4);
			Assert.Equal(new[] { 3, 4, 5, 6 }, PostedStates(mark));
			Assert.Equal((int)TutorialManager.ETutorialState.DIALOG_BOX_3, profile.currentTutorialState);
		}
		finally
		{
			// Cleanup runs even when an assertion fails, so later tests start from the restored
			// profile with no popups left up.
			Object.Destroy(root);
			GameRun.Frames(1);
			HidePopups();
			profile.currentTutorialState = savedState;
			Usefull.Request.PostTutorialProgress(savedState);
			GameRun.Frames(5);
		}
	}

	/// <summary>
	/// Types the name into the popup's field (none: no edit) and presses start; gives the key of
	/// the message shown, or null when the name went to the server.
	/// </summary>
	static string TryName(UsernamePopup popup, string name)
	{
		// A null name leaves the field untouched, so the start button is pressed with whatever the
		// field already holds, which is empty on the first call.
		if (name != null)
		{
			popup.enterYourName.GetComponent<GUIWidgetInput>().OnClick();
			TouchScreenKeyboard.TypeText(name);
			GameRun.Frames(1);
			TouchScreenKeyboard.Submit();
			GameRun.Frames(1);
		}
		int mark = GameRun.Mark();
		popup.buttonStart.GetComponent<GUIWidgetInput>().OnClick();
		// Either the name was posted or no message came up; both count as accepted. Five frames
		// give the reply time to arrive.
		if (GameRun.Reached(mark, "/v4/postDisplayName") || !popup.messageText.activeSelf)
		{
			GameRun.Frames(5);
			return null;
		}
		string shown = popup.messageText.GetComponent<TextFieldExtension>().realText;
		// Reverse lookup from shown text to its key; the first entry with equal text wins. If no
		// entry matches, the raw text is returned.
		foreach (KeyValuePair<string, string> entry in Singleton.TextManager._lockitDict)
		{
			if (entry.Value == shown)
			{
				return entry.Key;
			}
		}
		return shown;
	}

	static int[] PostedStates(int mark)
	{
		// Keeps only TutorialProgress requests carrying a numeric tutorialState, in the order they
		// were made.
		return GameRun.Requests(mark).Select(r => Regex.Match(r, "/v4/TutorialProgress .*\"tutorialState\":(\\d+)")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	static string Text(string key)
	{
		return Singleton.TextManager.GetText(key);
	}

	static string DialogText(GameObject dialogBox)
	{
		return dialogBox.GetComponent<TutorialDialogBox>().dialogLabel.GetComponent<TextFieldExtension>().realText;
	}

	static GameObject DialogBox(string name, GameObject parent)
	{
		GameObject go = Go(parent, name);
		TutorialDialogBox box = go.AddComponent<TutorialDialogBox>();
		box.dialogLabel = Label(go, "dialogLabel").gameObject;
		// The collection lists the characters a dialog may switch to; the test expects "magik" for
		// the first dialog.
		box.dialogCharacter = Sprite(go, "dialogCharacter", "magik", "boss", "babeczka", "budowlaniec", "blacksmith").gameObject;
		return go;
	}

	/// <summary>The host's popup manager, with the name popup's prefab it loads: its name field, start button and message.</summary>
	static PopupManager UsernamePopups()
	{
		RegisterPrefab("Prefabs/GUI/Popups/_keyboardMask", typeof(BaseControl));
		PopupPrefab<UsernamePopup>(PopupManager.EPopupType.USERNAME_POPUP, (go, popup) =>
		{
			popup.buttonStart = Button(go, "buttonStart");
			popup.enterYourName = Button(go, "createUserName");
			Label(popup.enterYourName, "editLabel", 40);
			popup.messageText = Label(go, "messageText").gameObject;
			popup.myButtons = new[] { popup.buttonStart, popup.enterYourName };
		});
		return Singleton.GuiManager.Popups;
	}

	/// <summary>The castle scene's layout, which the tutorial switches to its own look: every part a button.</summary>
	static void MainLayout(GameObject parent)
	{
		MainSceneLayout layout = Go(parent, "MainSceneLayout", typeof(MainSceneLayout)).GetComponent<MainSceneLayout>();
		GameObject go = layout.gameObject;
		// Every public GameObject field declared on the layout gets its own child, named after the
		// field, with a BaseButton. The lines below add parts to some of these children and
		// reassign others.
		foreach (FieldInfo field in typeof(MainSceneLayout).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
		{
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(layout, Go(go, field.Name, typeof(BaseButton)));
			}
		}
		Label(layout.ProfileButton, "playerNameLabel");
		Label(layout.ProfileButton, "playerTitleLabel");
		Go(layout.ShopButton, "notificationControl", typeof(BaseControl));
		// This replaces the button object that the loop assigned to this field with a label. The
		// loop's object stays as an unused child.
		layout.BuildersCountLabel = Label(go, "BuildersCountLabel").gameObject;
		layout.TrophiesCountLabel = Label(go, "TrophiesCountLabel").gameObject;
		layout.GoldButton = Go(go, "GoldButton", typeof(ResourceControl));
		layout.ManaButton = Go(go, "ManaButton", typeof(ResourceControl));
		layout.RubyButton = Go(go, "RubyButton", typeof(ResourceControl));
		layout.PlayerPagon = Pagon(go);
	}
}
