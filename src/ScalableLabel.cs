/*
 * Sizes speech-bubble backgrounds to fit a text label and can point a tail sprite at a speaker
 * transform. UpdateSizeAndPosition measures the current text, converts it to local units and
 * shifts the centre by the label's anchor. It then resizes every sliced background and the
 * BoxCollider around that box, and puts the optional tap-to-continue label at its bottom-right
 * corner. UpdateSpeakerPosition treats slicedBackgrounds[0] as the bubble. Setup is lazy: every
 * public method except GetSizeForCurrentText runs InitScalableLabel first, which does its work at
 * most once.
 */
using UnityEngine;

public class ScalableLabel : BaseControlContainer {
	public GameObject textLabel;
	public GameObject speakerTail;
	public GameObject tapToContinue;
	public GameObject[] slicedBackgrounds;
	/// <summary>
	/// When true the tail is re-aimed every frame, so it follows a moving speaker.
	/// </summary>
	public bool autoUpdateSpeakerPosition = false;
	public bool tapToContinueEnable = false;
	/// <summary>
	/// Lower bound applied to each axis of the measured text size.
	/// </summary>
	public Vector2 minSize = new Vector2(0, 0);
	private Transform tSpeaker;
	private bool bWasInitialized = false;
	private TextFieldExtension textExtension;
	/// <summary>
	/// Tail's original x scale, captured once; mirroring always starts from this value, so repeated
	/// updates don't compound the flips.
	/// </summary>
	private float fTailBaseScaleX = 1;
	private string sPreviousText = string.Empty;

	public ScalableLabel()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		InitScalableLabel();
	}

	private void InitScalableLabel()
	{
		if (bWasInitialized)
		{
			return;
		}
		textExtension = textLabel.GetComponent<TextFieldExtension>();
		if (speakerTail != null)
		{
			fTailBaseScaleX = speakerTail.GetComponent<tk2dSprite>().scale.x;
		}
		if (tapToContinue != null)
		{
			tapToContinue.GetComponent<TextFieldExtension>().maxWidth = textExtension.maxWidth;
		}
		bWasInitialized = true;
		UpdateSizeAndPosition();
	}

	protected override void Update()
	{
		base.Update();
		if (autoUpdateSpeakerPosition)
		{
			UpdateSpeakerPosition();
		}
		// In edit mode the text can change without SetText, so the tail is re-aimed whenever the
		// text differs from the last one seen; the backgrounds are not resized here.
		if (textExtension.isInEditMode && !textExtension.GetTextFromLabel().Equals(sPreviousText))
		{
			UpdateSpeakerPosition();
			sPreviousText = textExtension.GetTextFromLabel();
		}
	}

	public void SetText(string sText)
	{
		if (!bWasInitialized)
		{
			InitScalableLabel();
		}
		textExtension.SetTextOnLabel(sText, true, false, false, false);
		UpdateSizeAndPosition();
	}

	public void SetSpeaker(Transform tSpeakerTransform)
	{
		if (!bWasInitialized)
		{
			InitScalableLabel();
		}
		tSpeaker = tSpeakerTransform;
		UpdateSpeakerPosition();
	}

	public Vector2 GetSize()
	{
		if (!bWasInitialized)
		{
			InitScalableLabel();
		}
		// Size of the first background only, margin included if it has one; a null first
		// background gives zero.
		if (slicedBackgrounds[0] == null)
		{
			return Vector2.zero;
		}
		return slicedBackgrounds[0].GetComponent<tk2dSlicedSprite>().dimensions;
	}

	/// <summary>
	/// Predicts a size without applying it: mesh bounds for sText plus the first background's
	/// marginSize added once, then raised to minSize.
	/// </summary>
	public Vector2 GetSizeForText(string sText)
	{
		if (!bWasInitialized)
		{
			InitScalableLabel();
		}
		if (slicedBackgrounds[0] == null)
		{
			return Vector2.zero;
		}
		Vector2 size = textExtension.GetMeshBoundsForString(sText);
		ScalableBackgroundMargin margin = slicedBackgrounds[0].GetComponent<ScalableBackgroundMargin>();
		if (margin != null)
		{
			size += margin.marginSize;
		}
		if (size.x < minSize.x)
		{
			size.x = minSize.x;
		}
		if (size.y < minSize.y)
		{
			size.y = minSize.y;
		}
		return size;
	}

	/// <summary>
	/// Current mesh bounds raised to minSize, with no margin and without the lazy initialisation.
	/// </summary>
	public Vector2 GetSizeForCurrentText()
	{
		Vector2 size = textExtension.GetCurrentMeshBounds();
		if (size.x < minSize.x)
		{
			size.x = minSize.x;
		}
		if (size.y < minSize.y)
		{
			size.y = minSize.y;
		}
		return size;
	}

	public void UpdateSizeAndPosition()
	{
		if (!bWasInitialized)
		{
			InitScalableLabel();
		}
		Vector2 sizeForCurrentText = GetSizeForCurrentText();
		// Divides by the label's world scale relative to 0.01: at lossyScale.x 0.01 the width is
		// unchanged, at 0.02 a width of 40 becomes 20.
		sizeForCurrentText.x /= textLabel.transform.lossyScale.x / 0.01f;
		sizeForCurrentText.y /= textLabel.transform.lossyScale.y / 0.01f;
		Vector3 center = textLabel.transform.localPosition;
		// Height grows by two tap-label heights and the centre drops by one. With the anchor case
		// below, the box keeps the text's top and adds both heights beneath; e.g. middle anchor at
		// y0, text height h, label height 10 spans y0+h/2 down to y0-h/2-20.
		if (tapToContinue != null && tapToContinueEnable)
		{
			sizeForCurrentText.y += tapToContinue.GetComponent<TextFieldExtension>().GetTextLabelHeight() * 2;
			center.y -= tapToContinue.GetComponent<TextFieldExtension>().GetTextLabelHeight();
		}
		// A left-anchored label's position is its left edge, so the centre moves right by half the
		// width; right anchors move it left, centred ones leave it.
		switch (textLabel.GetComponent<TextFieldExtension>().GetAnchor())
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				center.x += sizeForCurrentText.x / 2;
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				center.x -= sizeForCurrentText.x / 2;
				break;
			default:
				break;
		}
		// Likewise a lower anchor sits on the bottom edge and an upper one on the top; the tap
		// correction here keeps the extra height below the text for these anchors too.
		switch (textExtension.GetAnchor())
		{
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				center.y += sizeForCurrentText.y / 2;
				if (tapToContinue != null && tapToContinueEnable)
				{
					center.y -= tapToContinue.GetComponent<TextFieldExtension>().GetTextLabelHeight();
				}
				break;
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				center.y -= sizeForCurrentText.y / 2;
				if (tapToContinue != null && tapToContinueEnable)
				{
					center.y += tapToContinue.GetComponent<TextFieldExtension>().GetTextLabelHeight();
				}
				break;
		}
		// Placed at the box's bottom-right corner whenever the object exists, even if
		// tapToContinueEnable is false.
		if (tapToContinue != null)
		{
			Vector3 tapToContinuePosition = new Vector3(center.x + sizeForCurrentText.x / 2, center.y - sizeForCurrentText.y / 2, 0);
			Usefull.SetLocalPosition(tapToContinue, tapToContinuePosition);
		}
		center.z = 0;
		// A background without a margin component matches the text box exactly; with one it grows
		// by marginSize on each side and is offset by marginCenter.
		for (int i = 0; i < slicedBackgrounds.Length; i++)
		{
			ScalableBackgroundMargin margin = slicedBackgrounds[i].GetComponent<ScalableBackgroundMargin>();
			if (margin == null)
			{
				slicedBackgrounds[i].GetComponent<tk2dSlicedSprite>().dimensions = sizeForCurrentText;
				Usefull.SetLocalPosition(slicedBackgrounds[i], center);
			}
			else
			{
				slicedBackgrounds[i].GetComponent<tk2dSlicedSprite>().dimensions = sizeForCurrentText + margin.marginSize * 2;
				Usefull.SetLocalPosition(slicedBackgrounds[i], center + new Vector3(margin.marginCenter.x, margin.marginCenter.y, 0));
			}
		}
		// The collider covers the text box without margins, centred on the same point and keeping
		// its own z.
		GetComponent<BoxCollider>().size = sizeForCurrentText;
		GetComponent<BoxCollider>().center = new Vector3(center.x, center.y, GetComponent<BoxCollider>().center.z);
	}

	/// <summary>
	/// The tail is first moved to the speaker's world position to get its offset from the bubble in
	/// local space, then snapped to the bubble edge that the offset points through.
	/// </summary>
	private void UpdateSpeakerPosition()
	{
		if (tSpeaker == null)
		{
			return;
		}
		if (speakerTail == null)
		{
			DebugUtils.LogWarning("Try to set speaker position without speaker tail sprite");
			return;
		}
		if (slicedBackgrounds[0] == null)
		{
			DebugUtils.LogWarning("Try to set speaker position without speach bubble sprite");
			return;
		}
		tk2dSprite tailSprite = speakerTail.GetComponent<tk2dSprite>();
		Vector2 tailSize = new Vector2(tailSprite.GetBounds().size.x, tailSprite.GetBounds().size.y);
		tk2dSlicedSprite bubbleSprite = slicedBackgrounds[0].GetComponent<tk2dSlicedSprite>();
		Vector3 bubblePosition = bubbleSprite.transform.localPosition;
		// Gap kept between the tail and a bubble corner: the slice's left border times the bubble
		// width, plus half the tail width.
		float cornerInset = bubbleSprite.borderLeft * bubbleSprite.GetBounds().size.x + tailSize.x / 2;
		Usefull.SetWorldPosition(speakerTail, new Vector3(tSpeaker.position.x, tSpeaker.position.y, 0f));
		Vector3 speakerLocalPosition = speakerTail.transform.localPosition;
		Vector3 speakerOffset = speakerLocalPosition - bubblePosition;
		bool isOnSideEdge = false;
		// A side edge is chosen when the offset's slope is flatter than the bubble's aspect ratio;
		// e.g. a 200x100 bubble (ratio 2) with offset (150, 50) gives 3 > 2, a side edge, while
		// offset (50, 100) gives 0.5, top or bottom.
		if (Mathf.Abs(speakerOffset.x / speakerOffset.y) > Mathf.Abs(bubbleSprite.dimensions.x / bubbleSprite.dimensions.y))
		{
			isOnSideEdge = true;
		}
		Vector2 tailPosition = Vector2.zero;
		float tailScaleX = fTailBaseScaleX;
		// Mirrored for speakers to the right; the edge branches below may flip it back.
		if (speakerOffset.x > 0)
		{
			tailScaleX *= -1;
		}
		if (!isOnSideEdge)
		{
			if (speakerOffset.y > 0)
			{
				speakerTail.transform.rotation = Quaternion.Euler(0f, 0f, 180f);
				// Sits outside the top edge by half the tail height, overlapping the bubble by 1
				// unit; the bottom case mirrors this.
				tailPosition.y = bubblePosition.y + (bubbleSprite.dimensions.y / 2 + tailSize.y / 2) - 1;
			}
			else
			{
				speakerTail.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
				tailPosition.y = bubblePosition.y - (bubbleSprite.dimensions.y / 2 + tailSize.y / 2) + 1;
			}
			// Slides along the edge toward the speaker but stays cornerInset away from either
			// corner.
			tailPosition.x = Mathf.Clamp(speakerOffset.x, -(bubbleSprite.dimensions.x / 2) + cornerInset, bubbleSprite.dimensions.x / 2 - cornerInset);
			tailPosition.x = bubblePosition.x + tailPosition.x;
			if (speakerOffset.y > 0)
			{
				tailScaleX *= -1;
			}
		}
		else
		{
			if (speakerOffset.x > 0)
			{
				speakerTail.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
				// On the side edges the tail is turned 90°, so its height (tailSize.y) is the
				// distance that reaches out from the bubble.
				tailPosition.x = bubblePosition.x + (bubbleSprite.dimensions.x / 2 + tailSize.y / 2) - 1;
			}
			else
			{
				speakerTail.transform.rotation = Quaternion.Euler(0f, 0f, 270f);
				tailPosition.x = bubblePosition.x - (bubbleSprite.dimensions.x / 2 + tailSize.y / 2) + 1;
			}
			tailPosition.y = Mathf.Clamp(speakerOffset.y, -(bubbleSprite.dimensions.y / 2) + cornerInset, bubbleSprite.dimensions.y / 2 - cornerInset);
			tailPosition.y = bubblePosition.y + tailPosition.y;
			if (speakerOffset.y < 0)
			{
				tailScaleX *= -1;
			}
		}
		tailSprite.scale = new Vector3(tailScaleX, tailSprite.scale.y, tailSprite.scale.z);
		Usefull.SetLocalPosition(speakerTail, new Vector3(tailPosition.x, tailPosition.y, 0f));
	}
}
