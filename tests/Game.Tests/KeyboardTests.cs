/*
 * Tests text editing through the keyboard manager's touch keyboard and the PC keyboard on labels
 * built in the running game, and counts the copies a label's shadow and outline make. Each edit
 * test types text, runs a frame so the keyboard is read, then submits or cancels and checks both
 * the label's text and the result the keyboard reports. The finally blocks remove the handlers,
 * end any edit and destroy the built objects, so nothing is left for the tests that follow.
 */
using UnityEngine;
using Xunit;
using static SceneKit;
using static UiKit;

public class KeyboardTests
{
	[Fact]
	public void TouchKeyboardTypesIntoLabelAndCancelKeepsOldText()
	{
		GameRun.Start();
		TextFieldExtension label = Label(Go(null, "keyboardTest"), "editLabel", 8);
		// The keyboard's mask popup is registered, with only a BaseControl, before any edit opens
		// the keyboard.
		RegisterPrefab("Prefabs/GUI/Popups/_keyboardMask", typeof(BaseControl));
		KeyboardManager keyboard = Singleton.InputHandler.Keyboard;
		IKeyboard.EditLabelResult last = default(IKeyboard.EditLabelResult);
		int results = 0;
		IKeyboard.OnEditFinished onDone = r => { last = r; results++; };
		// The handler records each finished edit, and the count shows how many arrived; it is
		// removed in the finally block so later edits are not counted here.
		keyboard.GetImplementation().OnEditComplete += onDone;
		try
		{
			keyboard.EditText(label, true);
			Assert.True(label.isInEditMode);
			// While a label is being edited, the slide gesture is off; finishing the edit turns it
			// back on.
			Assert.False(Singleton.InputHandler.SlideGesture.Enable);
			// A character outside the Basic Multilingual Plane, typed as a surrogate pair, reaches
			// the label as a single U+FFFD character.
			TouchScreenKeyboard.TypeText("Rob\uD83D\uDE00");
			GameRun.Frames(1);
			Assert.Equal("Rob\uFFFD", label.realText);
			// A 15-character text is refused: the label keeps its text and the keyboard's own text
			// is set back to it.
			TouchScreenKeyboard.TypeText("Robin of Loxley");
			GameRun.Frames(1);
			Assert.Equal("Rob\uFFFD", TouchScreenKeyboard.lastOpened.text);
			TouchScreenKeyboard.TypeText("Robin");
			GameRun.Frames(1);
			TouchScreenKeyboard.Submit();
			GameRun.Frames(1);
			Assert.True(last.bChanged);
			Assert.Equal("Robin", last.sLabelText);
			Assert.Equal("Robin", label.realText);
			Assert.False(label.isInEditMode);
			Assert.True(Singleton.InputHandler.SlideGesture.Enable);

			keyboard.EditText(label, true);
			Assert.Equal("Robin", TouchScreenKeyboard.lastOpened.text);
			TouchScreenKeyboard.TypeText("Marian");
			GameRun.Frames(1);
			Assert.Equal("Marian", label.realText);
			TouchScreenKeyboard.Cancel();
			GameRun.Frames(1);
			// There are two results, one from the submit and one from the cancel; the cancel
			// reports no change and puts back "Robin", even though "Marian" was shown while
			// typing.
			Assert.Equal(2, results);
			Assert.False(last.bChanged);
			Assert.Equal("Robin", label.realText);
		}
		finally
		{
			keyboard.GetImplementation().OnEditComplete -= onDone;
			// Ends an edit that a failed assertion may have left open, so the next test does not
			// find the keyboard busy.
			keyboard.ForceEndEditText();
			Object.Destroy(label.transform.parent.gameObject);
		}
	}

	[Fact]
	public void PcKeyboardBuildsTextFromKeysAndEscapeRestores()
	{
		GameRun.Start();
		TextFieldExtension label = Label(Go(null, "keyboardPcTest"), "editLabel");
		// Trace: "Old" plus the typed "ab" gives "Oldab"; the backspace character removes the "b",
		// leaving "Olda".
		label.SetTextOnLabel("Old", false);
		KeyboardPC pc = new KeyboardPC();
		string result = null;
		pc.OnEditComplete += r => result = r.bChanged ? r.sLabelText : null;
		try
		{
			pc.EditText(label, true);
			Press(pc, KeyCode.A, "ab");
			Press(pc, KeyCode.Backspace, "\b");
			Assert.Equal("Olda", label.realText);
			Press(pc, KeyCode.Return, "");
			Assert.Equal("Olda", result);

			pc.EditText(label, true);
			Press(pc, KeyCode.X, "x");
			Assert.Equal("Oldax", label.realText);
			// Escape ends the edit with no change reported, so the handler sets the result to
			// null, and the label goes back to the text it had when the edit began.
			Press(pc, KeyCode.Escape, "");
			Assert.Null(result);
			Assert.Equal("Olda", label.realText);
			Assert.True(Singleton.InputHandler.SlideGesture.Enable);
		}
		finally
		{
			Object.Destroy(label.transform.parent.gameObject);
		}
	}

	/// <summary>
	/// A label with a shadow and an outline gets one shadow copy and eight outline copies, none of
	/// which makes copies of its own (each outline copy carries a copy of the shadow beneath it, as
	/// the label is copied with its children).
	/// </summary>
	[Fact]
	public void ALabelsShadowAndOutlineCopiesMakeNoCopiesOfTheirOwn()
	{
		GameRun.Start();
		GameObject container = Asleep("labelCopies", typeof(BaseControlContainer));
		TextFieldExtension label = Label(container, "title");
		label.gameObject.AddComponent<ComponentRenderPriorityOffset>();
		container.GetComponent<BaseControlContainer>().AddControl(label.GetComponent<BaseControl>());
		// Both flags are set while the container is still inactive, and the copies are counted
		// only after it is activated.
		label.shadowEnable = label.outlineEnable = true;
		container.SetActive(true);
		// 18 = the label, its shadow copy, and eight outline copies that each carry a copy of the
		// shadow.
		Assert.Equal(1 + 1 + 8 * 2, container.GetComponentsInChildren<TextFieldExtension>(true).Length);
		Object.Destroy(container);
	}

	/// <summary>A key held for one frame with the text it types; the PC keyboard is read after the frame.</summary>
	static void Press(KeyboardPC pc, KeyCode key, string typed)
	{
		Input.SetKey(key, true);
		Input.TypeString(typed);
		GameRun.Frames(1);
		// The keyboard is read once with the key held; it is then released and read again, so no
		// key stays down for the next press.
		pc.Update();
		Input.SetKey(key, false);
		GameRun.Frames(1);
		pc.Update();
	}
}
