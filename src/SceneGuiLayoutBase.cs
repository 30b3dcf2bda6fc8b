/*
 * Base for the scene overlays. On Start it hooks each button in myButtons to the overridable click
 * and greyed-out click handlers, and pins up to eight anchor objects to the scene's edges and
 * corners. On OnDestroy it unhooks the buttons again. Derived layouts override OnPageButtonClick
 * and branch on the name of the clicked object.
 */
using UnityEngine;
using static Usefull;

public class SceneGuiLayoutBase : BaseControlContainer
{
	/// <summary>
	/// Entries without a BaseButton component are skipped when the handlers are hooked.
	/// </summary>
	public GameObject[] myButtons;

	public GameObject topLeftAnchor;

	public GameObject topRightAnchor;

	public GameObject bottomLefAnchor;

	public GameObject bottomRightAnchor;

	public GameObject topAnchor;

	public GameObject bottomAnchor;

	public GameObject leftAnchor;

	public GameObject rightAnchor;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		foreach (GameObject button in myButtons)
		{
			BaseButton baseButton = button.GetComponent<BaseButton>();
			if (baseButton != null)
			{
				baseButton.OnClickAction += OnPageButtonClick;
				baseButton.OnGreyedOutClickAction += OnPageGreyedOutButtonClick;
			}
		}
		// Each anchor is placed half the scene size away from the centre and keeps its own z. For
		// a 1024 by 768 scene, topLeftAnchor goes to (-512, 384) and rightAnchor to (512, 0).
		// Anchors left unset are skipped.
		Vector2 sceneSize = Usefull.Sprite.GetSceneSize();
		if (topLeftAnchor != null)
		{
			topLeftAnchor.transform.localPosition = new Vector3(0f - sceneSize.x / 2f, sceneSize.y / 2f, topLeftAnchor.transform.localPosition.z);
		}
		if (topRightAnchor != null)
		{
			topRightAnchor.transform.localPosition = new Vector3(sceneSize.x / 2f, sceneSize.y / 2f, topRightAnchor.transform.localPosition.z);
		}
		if (bottomLefAnchor != null)
		{
			bottomLefAnchor.transform.localPosition = new Vector3(0f - sceneSize.x / 2f, 0f - sceneSize.y / 2f, bottomLefAnchor.transform.localPosition.z);
		}
		if (bottomRightAnchor != null)
		{
			bottomRightAnchor.transform.localPosition = new Vector3(sceneSize.x / 2f, 0f - sceneSize.y / 2f, bottomRightAnchor.transform.localPosition.z);
		}
		if (topAnchor != null)
		{
			topAnchor.transform.localPosition = new Vector3(0f, sceneSize.y / 2f, topAnchor.transform.localPosition.z);
		}
		if (bottomAnchor != null)
		{
			bottomAnchor.transform.localPosition = new Vector3(0f, 0f - sceneSize.y / 2f, bottomAnchor.transform.localPosition.z);
		}
		if (leftAnchor != null)
		{
			leftAnchor.transform.localPosition = new Vector3(0f - sceneSize.x / 2f, 0f, leftAnchor.transform.localPosition.z);
		}
		if (rightAnchor != null)
		{
			rightAnchor.transform.localPosition = new Vector3(sceneSize.x / 2f, 0f, rightAnchor.transform.localPosition.z);
		}
	}

	protected override void OnDestroy()
	{
		foreach (GameObject button in myButtons)
		{
			// Buttons that were already destroyed are skipped, since Unity's null comparison is
			// true for destroyed objects.
			if (button != null)
			{
				BaseButton baseButton = button.GetComponent<BaseButton>();
				if (baseButton != null)
				{
					baseButton.OnClickAction -= OnPageButtonClick;
					baseButton.OnGreyedOutClickAction -= OnPageGreyedOutButtonClick;
				}
			}
		}
		base.OnDestroy();
	}

	protected override void OnShowCompleted()
	{
		base.OnShowCompleted();
	}

	protected override void ShowInternal(float fadingTime)
	{
		base.ShowInternal(fadingTime);
	}

	protected override void HideInternal(float fadingTime)
	{
		base.HideInternal(fadingTime);
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Empty by default; derived layouts call it through base before running their own switch on
	/// the button name.
	/// </summary>
	protected virtual void OnPageButtonClick(GameObject button)
	{
	}

	protected virtual void OnPageGreyedOutButtonClick(GameObject button)
	{
	}
}
