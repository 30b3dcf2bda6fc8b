/*
 * Shows one tutorial dialog step. ShowTutotrialDialog activates this object's BaseControl, plays
 * the dialog sound, and maps the given tutorial state to a speaking character and a localization
 * key for the label. SetProperCharacterToDialog turns that character into a sprite name and swaps
 * the sprite on dialogCharacter. Nothing is kept between calls: each recognized state overwrites
 * the label and portrait set before.
 */
using UnityEngine;

public class TutorialDialogBox : BaseControlContainer
{
	/// <summary>
	/// Needs a TextFieldExtension component; each recognized state sets its text from a
	/// localization key.
	/// </summary>
	public GameObject dialogLabel;
	/// <summary>
	/// Passed to Usefull.Sprite.ChangeSprite, and its sprite is replaced for every recognized
	/// state.
	/// </summary>
	public GameObject dialogCharacter;

	/// <summary>
	/// Speakers the dialog can show; SetProperCharacterToDialog maps each member to one sprite
	/// name.
	/// </summary>
	public enum TutorialDialogCharacterType
	{
		SHIELDMAIDEN_GRAZYNKA			= 0,
		MUSTAGE_JANUSZ					= 1,
		GRANDALF_ANDRZEJ				= 2,
		BUDOWNICZY_SEBA					= 3, 
		KOWAL_JUZEK						= 4,
	}

	/// <summary>
	/// Activation and the sound happen before the switch. A state not listed below still shows the
	/// box and plays the sound, but leaves the previous text and portrait in place.
	/// </summary>
	public void ShowTutotrialDialog(TutorialManager.ETutorialState tutorialControlState)
	{
		// The BaseControl is looked up on this object itself, so the box's own GameObject must
		// carry one.
		gameObject.GetComponent<BaseControl>().Activate(true);
		SoundManager.PlaySFX("fxTutorialDialogPopup", false, false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
		switch (tutorialControlState) 
		{
		// DIALOG_BOX_1 through DIALOG_BOX_7 use the key with the same number as the state.
		case TutorialManager.ETutorialState.DIALOG_BOX_1:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.GRANDALF_ANDRZEJ);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_1", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_2:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.GRANDALF_ANDRZEJ);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_2", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_3:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_3", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_4:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.MUSTAGE_JANUSZ);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_4", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_5:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.MUSTAGE_JANUSZ);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_5", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_6:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_6", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_7:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_7", true);
			break;
		// From here the key numbers do not follow the state numbers. DIALOG_BOX_8 shows
		// TUTORIALDIALOG_20, and DIALOG_BOX_9 through DIALOG_BOX_20 show the key one lower, for
		// example DIALOG_BOX_15 shows TUTORIALDIALOG_14.
		case TutorialManager.ETutorialState.DIALOG_BOX_8:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_20", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_9:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_8", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_10:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.MUSTAGE_JANUSZ);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_9", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_11:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.BUDOWNICZY_SEBA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_10", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_12:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_11", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_13:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_12", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_14:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_13", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_15:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.KOWAL_JUZEK);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_14", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_16:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_15", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_17:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_16", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_18:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_17", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_19:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_18", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_20:
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_19", true);
			break;
		// From DIALOG_BOX_21 on, the state and key numbers match again.
		case TutorialManager.ETutorialState.DIALOG_BOX_21:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_21", true);
			break;
		case TutorialManager.ETutorialState.DIALOG_BOX_22:				
			SetProperCharacterToDialog(TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA);
			dialogLabel.GetComponent<TextFieldExtension>().SetTextOnLabel("TUTORIALDIALOG_22", true);
			break;
		default: break;
		}
	}

	/// <summary>
	/// Each character has a fixed sprite name. The sprite is changed after the switch, so a value
	/// without a case keeps spriteName empty and still reaches ChangeSprite.
	/// </summary>
	private void SetProperCharacterToDialog(TutorialDialogCharacterType character)
	{
		string spriteName = string.Empty;
		switch (character) 
		{
		case TutorialDialogCharacterType.GRANDALF_ANDRZEJ:
			spriteName = "magik";
			break;
		case TutorialDialogCharacterType.MUSTAGE_JANUSZ:
			spriteName = "boss";
			break;
		case TutorialDialogCharacterType.SHIELDMAIDEN_GRAZYNKA:
			spriteName = "babeczka";
			break;
		case TutorialDialogCharacterType.BUDOWNICZY_SEBA:
			spriteName = "budowlaniec";
			break;
		case TutorialDialogCharacterType.KOWAL_JUZEK:
			spriteName = "blacksmith";
			break;
		default: 
			break;
		}
		Usefull.Sprite.ChangeSprite(dialogCharacter, spriteName, string.Empty);
	}
}
