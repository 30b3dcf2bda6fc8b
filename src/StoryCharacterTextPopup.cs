/*
 * Shows one line of localized story text, spoken by a character, in a dialog box on the left or
 * the right. ShowWindow unpacks the character, side and lockit ID from its params.
 * ShowWindowInternal then activates the chosen box, deactivates the other and stores the active
 * one in MessageVariant. The dialog helpers write the text and the character sprite into named
 * children of that stored box. Start places bottomAnchor at the bottom of the scene, and an
 * ExitClick button hides the popup through the shared short-call helper.
 */
using UnityEngine;

public class StoryCharacterTextPopup : BasePopup
{	
	public enum StoryCharacter
	{
		SHIELDMAIDEN_GRAZYNKA,
		MUSTAGE_JANUSZ,
		GRANDALF_ANDRZEJ,
		BUDOWNICZY_SEBA,
		KOWAL_JUZEK,
		ZLY_KROL
	}

	public enum CharacterSide
	{
		LEFT,
		RIGHT
	}

	public class StoryCharacterTextPopupParams : PopupParams
	{
		public StoryCharacter CharacterType;
		public CharacterSide Side;
		public string LockitID;

		public StoryCharacterTextPopupParams(StoryCharacter character, CharacterSide side, string lockitid, float fadeTime = 0.2f) : base(fadeTime)
		{
			CharacterType = character;
			Side = side;
			LockitID = lockitid;
		}
	}
	
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	
	public GameObject bottomAnchor;
	
	
	protected override void Start()
	{
		base.Start();

		Vector2 sceneSize = Usefull.Sprite.GetSceneSize();

		if (bottomAnchor != null)
		{
			// Moves the anchor half the scene height below the parent's origin, so a scene 10
			// units tall gives y = -5; x is reset to 0 and z is kept.
			bottomAnchor.transform.localPosition = new Vector3(0, -sceneSize.y / 2, bottomAnchor.transform.localPosition.z);
		}
	}
	
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	
	public override void ShowWindow(PopupParams showParams)
	{
		base.ShowWindow(showParams);
		
		ShowWindowInternal(
			((StoryCharacterTextPopupParams)showParams).CharacterType, 
			((StoryCharacterTextPopupParams)showParams).Side,
			((StoryCharacterTextPopupParams)showParams).LockitID, 
			showParams.fFadingTime);
	}
	
	
	/// <summary>
	/// Exactly one of the two boxes is active after ShowWindowInternal, chosen by the requested
	/// side.
	/// </summary>
	public GameObject leftDialogBox;
	
	public GameObject rightDialogBox;
	
	
	protected void ShowWindowInternal(StoryCharacter character, CharacterSide side, string lockitid, float fadingTime)
	{
		base.ShowWindowInternal(fadingTime);

		if (side == CharacterSide.RIGHT)
		{
			rightDialogBox.GetComponent<BaseControl>().Activate(true);
			leftDialogBox.GetComponent<BaseControl>().Activate(false);

			// MessageVariant must be set before ShowTutotrialDialog runs, because both the text
			// lookup and the sprite lookup search its children by name.
			MessageVariant = rightDialogBox;
		}
		else
		{
			rightDialogBox.GetComponent<BaseControl>().Activate(false);
			leftDialogBox.GetComponent<BaseControl>().Activate(true);

			MessageVariant = leftDialogBox;
		}
		
		// The lockit ID is resolved to display text through TextManager here, so the dialog
		// helpers only ever receive final text.
		ShowTutotrialDialog(character, Singleton.TextManager.GetText(lockitid));
	}
	
	
	private void ShowTutotrialDialog(StoryCharacter character, string text)
	{
		SetProperCharacterToDialog(character);

		MessageVariant.transform.Find("dialogTextLabel").GetComponent<TextFieldExtension>().SetTextOnLabel(text, true, false, false, false);
	}
	
	
	private void SetProperCharacterToDialog(StoryCharacter character)
	{
		string spriteName = string.Empty;
		
		switch (character)
		{
		// Every enum value has a case, so spriteName is never left empty for a defined character.
		case StoryCharacter.GRANDALF_ANDRZEJ: spriteName = "magik"; break;
		case StoryCharacter.MUSTAGE_JANUSZ: spriteName = "boss"; break;
		case StoryCharacter.SHIELDMAIDEN_GRAZYNKA: spriteName = "babeczka"; break;
		case StoryCharacter.BUDOWNICZY_SEBA: spriteName = "budowlaniec"; break;
		case StoryCharacter.KOWAL_JUZEK: spriteName = "blacksmith"; break;
		// ZLY_KROL reuses the same "boss" sprite as MUSTAGE_JANUSZ.
		case StoryCharacter.ZLY_KROL: spriteName = "boss"; break;
		}
		
		// The active box must have a child named dialogCharacter, and the sprite is swapped on
		// that child only.
		Usefull.Sprite.ChangeSprite(MessageVariant.transform.Find("dialogCharacter").gameObject, spriteName, string.Empty);
	}
	
	
	private GameObject MessageVariant;
	
	
	protected override void OnWindowButtonClick(GameObject button)
	{
		base.OnWindowButtonClick(button);

		switch (button.name)
		{
		// Hides through the popup manager by type, not through this instance's own Hide.
		case "ExitClick": Usefull.ShortCalls.HidePopup(PopupManager.EPopupType.STORY_CHARACTER_TEXT_POPUP, 0.2f); break;
		default: break;
		}
	}
}
