/*
 * Drives a text label rendered through either a Unity TextMesh or a RichTextMesh, both wrapped by
 * the nested CommonTextMesh, which is created on first access. Awake localizes the initial and
 * placeholder text, records the label's x/y scale ratio and sends the first text through
 * SetTextOnLabel. That method truncates, swaps in the placeholder, masks, scrolls for a cursor and
 * hands the result to CommonTextMesh.SetText. For a TextMesh, that call word-wraps through
 * FormatText, measuring each line against GetMaxWidth. Shadow and outline are flagged clones of
 * this object, parented beneath it and given the current text after every set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Extensions for the text label
/// </summary>
public class TextFieldExtension : MonoBehaviour 
{
	public bool shadowEnable;
	public bool outlineEnable;
	public string initialText = string.Empty;
	public string baseText = string.Empty;
	/// <summary>
	/// Width limit for wrapping, in the same units as GetTextLabelWidth; GetMaxWidth scales it by
	/// the parent's scale before use.
	/// </summary>
	public int maxWidth = 200;
    public int maxLines = 1;
    public int maxChars = 9999;
    /// <summary>
    /// Lowest x/y scale ratio FormatText may still shrink from; below it, overflowing text is cut
    /// and ends in "...".
    /// </summary>
    public float minScaleX = 0.74f;
	
	[HideInInspector]
	public Color baseColor = Color.black;
	public Color shadowTextCopyColor = Color.black;
	public Color OutlineColor = Color.black;
	private GameObject[] _outlineTextCopyRef;
	private GameObject _shadowTextCopyRef;
	[HideInInspector]
	public bool bShadowInstance = false;
	[HideInInspector]
	public bool bOutlineInstance = false;
	
	private bool _bShowBaseTextEnable = true;
    private float _fBaseLabelAspectRatio = 1.0f;

    /// <summary>
    /// Built lazily so any member used before Awake still finds the TextMesh or RichTextMesh on
    /// this object.
    /// </summary>
    private CommonTextMesh myTextMesh
    {
		get
		{
			if ( _myTextMesh == null )
				_myTextMesh = new CommonTextMesh(this.gameObject);
			
			return _myTextMesh;		
		}	
	}
	
	private CommonTextMesh _myTextMesh;
	private bool _bTextExtensionInited = false;
	
	#region Unity
	/// <summary>
	/// Reads the color before any text is set, so baseColor is the authored color that
	/// SetTextOnLabel restores once text becomes non-empty.
	/// </summary>
	public void Awake()
	{
		//make initial copy of default text color for the priority gui text
		baseColor = myTextMesh.GetColor();	
		
		//set initial text
		isInEditMode = false;
		realText = string.Empty;
        // Stored so FormatText can undo earlier horizontal shrinking; for example, a local scale
        // of (0.02, 0.01) gives 2.
        _fBaseLabelAspectRatio = gameObject.transform.localScale.x / gameObject.transform.localScale.y;

		// Falls back to the text already on the mesh when no initialText is authored; any
		// non-empty result is passed through the text manager.
		string s = initialText;
		if(s.Length == 0)
		{
			s = myTextMesh.GetText();
		}
		
		if(s.Length > 0)
		{
			s = Singleton.TextManager.GetText(s);	
		}
		else
		{
			s = string.Empty;
		}		
		
		if(baseText.Length > 0)
		{
			baseText = Singleton.TextManager.GetText(baseText);	
		}
		
		// Set before the first SetTextOnLabel so that GetBaseLabelAspectRatio, used while
		// wrapping, returns the stored ratio rather than the default 1.
		_bTextExtensionInited = true;
		
		//don't call text set for instances of shadow / outline
		if ( !bShadowInstance && !bOutlineInstance)
		{
			SetTextOnLabel(s, false, false, false);
		}
		
		else
		{
			//label text set elsewhere when instancing shadow, set shadow text then disable
			if(bShadowInstance == true)
			{
				SetShadowText();
				shadowEnable = false;
				outlineEnable = false;
			}
			
			//label text set elsewhere when instancing outline, set outline text then disable
			if(bOutlineInstance == true)
			{
				SetOulineText();
				outlineEnable = false;
				shadowEnable = false;
			}
		}
		
		if(shadowEnable)
		{
			CreateTextShadow();
		}
		
		if(outlineEnable)
		{
			CreateOutline();
		}
	}
	#endregion
    #region Methods and properties
    /// <summary>
    /// Text last accepted by SetTextOnLabel after lookup and truncation, before the placeholder,
    /// masking or the cursor are applied.
    /// </summary>
    public string realText { get; private set; }
    public bool isInEditMode
    {
        get;
        set;
    }
    /// <summary>
    /// Is text control empty (without neither placeholders nor text set by user)
    /// </summary>
    /// <returns></returns>
    public bool IsEmpty()
    {
        if (realText == null)
            return true;

        if (realText.Length == 0)
            return true;

        if (realText == this.baseText)
            return true;

        return false;
    }
	
	/// <summary>
	/// Re-sets empty text so the placeholder appears or disappears at once; this also clears
	/// realText.
	/// </summary>
	public void EnableShowBaseText(bool bEnable)
	{
		_bShowBaseTextEnable = bEnable;
		SetTextOnLabel(string.Empty, false, false,false);
	}
		
	public string GetValidText()
	{
		return realText;
	}
	
	public int GetMaxChars()
	{
		return this.myTextMesh.GetMaxChars();
	}
	
	/// <summary>
	/// Sets the text on the label, optionally reading it through Singleton.TextManager.GetText
	/// </summary>
    public void SetTextOnLabel(string text, bool bReadFromLockit = true, bool bShowCursor = false, bool bBlinkCursor = false, bool bSecurity = false)
	{	
		bool bWasEmpty = IsEmpty();

		string s = text;
		if(bReadFromLockit)
		{
			s = Singleton.TextManager.GetText(s);
		}
		// GetMaxChars is maxChars, or 0 when the object has no text component, in which case every
		// string becomes empty.
		if (s.Length > myTextMesh.GetMaxChars())
        {
			s = s.Substring(0, Mathf.Min(this.myTextMesh.GetMaxChars(), s.Length));
        }

		this.realText = s;
		
		if(bWasEmpty && !string.IsNullOrEmpty(s))
		{
			this.gameObject.GetComponent<BaseGraphicControl>().SetColor(this.baseColor, false, true, false);
		}
		else if(_bShowBaseTextEnable && !bShowCursor &&  string.IsNullOrEmpty(this.realText))
		{
			s = this.baseText;
			
			Color baseEmptyLabelTextColor = Singleton.GuiManager.baseEmptyLabelTextColor;
			baseEmptyLabelTextColor.a = this.myTextMesh.GetColor().a;
			this.myTextMesh.SetColor(baseEmptyLabelTextColor);
		}

		// Masks with one '*' per character of the passed text, not of the looked-up or truncated
		// string.
		if(bSecurity)
        {
			if (!string.IsNullOrEmpty(this.realText))
            {
				s = string.Empty;
				for (int iChar = 0; iChar < text.Length; ++iChar)
				{
					s = s + "*";
				}
			}
        }

		// Appends three dots as room for the cursor, then drops text from the front until SetText
		// reports a fit, jumping to the mesh's first line break when one exists, so the end of
		// long input stays visible. The reserved dots are removed afterwards.
		if(bShowCursor)
		{
			s = s + "...";
			while(! this.myTextMesh.SetText(s))
			{
				int iIndex = this.myTextMesh.GetText().IndexOf("\n");
				if(iIndex >= 0)
				{
					s = s.Remove(0, iIndex);
					continue;
				}
			
				s = s.Remove(0, 1);
			}
			s = s.Remove(s.Length-3, 3);
		}
		
		// A final SetText lays out the chosen string; with bBlinkCursor the mesh gets a trailing
		// "|", which GetTextFromLabel strips in edit mode.
		this.myTextMesh.SetText(s, bBlinkCursor);
		SetShadowText();
		SetOulineText();
	}
	
	#region Texttype functions
	/// <summary>
	/// Values below iMaxNormalValue print in full; only larger ones are abbreviated. With
	/// iMaxNormalValue 1000: 2500 gives "2.5k", 25000 gives "25k", 2500000 gives "2.5kk" and
	/// 25000000 gives "25kk". Values from 1000000000 up give "1kkk+".
	/// </summary>
	public void SetNumber(int iNumber, int iMaxNormalValue = 100000000)
	{
        if (iNumber < 0)
		{
			DebugUtils.LogWarning ("TextFieldExtension:SetNumber - number lower than 0. Clamp to 0");
			iNumber = 0;
		}
		
		string sTextValue;
		if(iNumber < iMaxNormalValue)
		{
			sTextValue = iNumber.ToString();
		}
		
		//1k+
		else if(iNumber < 10000)
		{
			sTextValue = (iNumber * 1.0f / 1000.0f).ToString("0.0")	+ "k";
		}
		
		//int
		else if(iNumber < 1000000)
		{
			sTextValue = (iNumber / 1000).ToString() + "k";
		}
		
		//1kk
		else if(iNumber < 10000000)
		{
			sTextValue = (iNumber * 1.0f/ 1000000.0f).ToString("0.0") + "kk";
		}
		
		//kk
		else if(iNumber < 1000000000)
		{
			sTextValue = (iNumber / 1000000).ToString() + "kk";
		}
		
		else
		{
			sTextValue = "1kkk+";
		}
		
		this.SetTextOnLabel(sTextValue, false, false, false);
	}

    public string GetTextFromLabel()
    {
        if (isInEditMode)
        {
            string tempText = myTextMesh.GetText();
            if (tempText.EndsWith("|"))
                return tempText.Remove(tempText.Length - 1, 1);
        }

        return myTextMesh.GetText();
    }

	/// <summary>
	/// Returns 1 until Awake has stored the real ratio, with a warning naming the object.
	/// </summary>
	public float GetBaseLabelAspectRatio()
	{
		if(! _bTextExtensionInited)
		{
            Debug.LogWarning("Label: " + gameObject.name + " wasn't inited, and someone is trying to use it, return default value");
			return 1.0f;
        }
		return _fBaseLabelAspectRatio;
	}
	
	/// <summary>
	/// Sets the label scale.
	/// </summary>
	public void SetScale(Vector2 scale)
	{
		myTextMesh.SetScale(scale);		
	}
	public Vector2 GetScale()
	{
		return myTextMesh.GetScale();
	}
	
	/// <summary>
	/// Gets the label text color.
	/// </summary>
	/// <returns>
	/// The color.
	/// </returns>
	public Color GetColor()
	{
		return myTextMesh.GetColor();
	}
	
	/// <summary>
	/// On shadow or outline clones only the alpha of newColor is used; the copy keeps its own
	/// shadow or outline color.
	/// </summary>
	public void SetColor(Color newColor, bool changeBaseColor = true)
	{
		if(bShadowInstance == true)
		{
			SetShadowAlpha(newColor.a);
		}		
		else if (bOutlineInstance == true)
		{
			SetOutlineAlpha(newColor.a);
		}
		else
		{
			myTextMesh.SetColor(newColor);
			if(changeBaseColor)
				baseColor = newColor;
		}
	}
	
	public void SetColor(Color newColor, Color newBaseColor)
	{
		if(bShadowInstance == true)
		{
			SetShadowAlpha(newColor.a);
		}		
		else if (bOutlineInstance == true)
		{
			SetOutlineAlpha(newColor.a);
		}
		else
		{
			myTextMesh.SetColor(newColor);
			baseColor = newBaseColor;
		}
	}
	
	public TextAnchor GetAnchor()
	{
		return myTextMesh.GetAnchor();
	}
	
	/// <summary>
	/// Counts '\n' characters plus one; a CRLF break written by FormatText still holds exactly one
	/// '\n'.
	/// </summary>
	public int GetLinesCount()
	{
		int iLines = 1;
		String s = myTextMesh.GetText();
		for(int iCharIndex = 0; iCharIndex < s.Length; ++iCharIndex)
		{
			int iChar = s[iCharIndex];
			if(iChar == 10)
			{
				++iLines;
			}
		}
		return iLines;
	}
	
	/// <summary>
	/// The parent's x scale is compared with 0.01: a parent scale of 0.02 doubles maxWidth, so 200
	/// becomes 400.
	/// </summary>
	public float GetMaxWidth()
	{
		float fMax = maxWidth;
		if(transform.parent != null)
		{
			fMax *= transform.parent.lossyScale.x / 0.01f;
		}
		return fMax;
	}
	
	public float GetTextLabelWidth()
	{
		return myTextMesh.GetTextLabelWidth();
	}
	
	public float GetTextLabelHeight()
	{
		return myTextMesh.GetTextLabelHeight();
	}
	
	public Vector2 GetCurrentMeshBounds()
	{
		return myTextMesh.GetTextMeshBounds();
	}
	
	public Vector2 GetMeshBoundsForString(string sText)
	{
		return myTextMesh.GetTextMeshBoundsForString(sText);
	}
	
	/// <summary>
	/// Sets the text and adjust object pointed by sizebleObject (has BaseControlExtension) to new size based on 
	/// label text + margins (in pixels). Object must be normal page element, without any parent.
	/// </summary>
	public void SetTextAndUpdateControlWidth(string sText, float fMargin, GameObject sizebleObject)
	{
		this.SetTextOnLabel(sText, true, false, false);
		
		//update control size
		BaseControlExtension bctrExt = sizebleObject.GetComponent<BaseControlExtension>();
		if(bctrExt != null)
		{
			// Converts the measured width plus a margin on each side back into control units; a
			// width of 150 with margin 10 at scale 0.01 gives (150 + 20) / 0.01 * 0.01 = 170.
			float fWidth = (this.GetTextLabelWidth() + fMargin*2.0f) / gameObject.transform.lossyScale.x * 0.01f;
			bctrExt.controlSize = new Vector2(fWidth, bctrExt.controlSize.y);
		}
	}
	
	/// <summary>
	/// Sets the text and adjust object pointed by sizebleObject (has BaseControlExtension) to new size based on 
	/// label text + margins (in pixels).
	/// </summary>
	public void SetTextAndUpdateControlHeight(string sText, float fMargin, GameObject sizebleObject)
	{
		this.SetTextOnLabel(sText, true, false,false);
		
		//update control size
		BaseControlExtension bctrExt = sizebleObject.GetComponent<BaseControlExtension>();
		if(bctrExt != null)
		{
			float fHeight = (this.GetTextLabelHeight() + fMargin*2.0f) / gameObject.transform.lossyScale.y * 0.01f;
			bctrExt.controlSize = new Vector2(bctrExt.controlSize.x, fHeight);
		}
	}
	
	public void SetTextAndUpdateSlicedSize(string sText, bool readFromLockit, float fMargin, tk2dSlicedSprite slicedObject)
	{
		SetTextOnLabel(sText, readFromLockit, false, false);
		
		if(slicedObject != null)
		{
			// The margin is scaled by the label's own scale before being added on both sides. The
			// sum is then divided by the sprite's world scale and by its sprite scale relative to
			// 0.01, giving the sliced sprite's own dimension units.
			Vector2 dimensions = new Vector2(this.GetTextLabelWidth() + fMargin * (gameObject.transform.lossyScale.x / 0.01f) * 2.0f, slicedObject.dimensions.y);

			dimensions.x = dimensions.x / slicedObject.transform.lossyScale.x / (slicedObject.scale.x / 0.01f);
			dimensions.y = slicedObject.dimensions.y;

			slicedObject.dimensions = dimensions;
		}
	}

	#region outline&shadow
	
	/// <summary>
	/// Makes eight copies once and places them at the eight compass offsets around the text. For
	/// example, characterSize 1 and fontSize 40 give an offset of 40 * 0.0075 = 0.3.
	/// </summary>
	void CreateOutline()
	{
		if(outlineEnable == false)
		{
			return;			
		}
		
		if(_outlineTextCopyRef == null)
		{
			// Raised only while instantiating, so each clone's Awake treats itself as an outline
			// copy and skips its own text setup.
			this.bOutlineInstance = true;
			_outlineTextCopyRef = new GameObject[8];
			
			for(int ii=0; ii<_outlineTextCopyRef.Length; ii++)
			{
				_outlineTextCopyRef[ii] = GameObject.Instantiate(gameObject);
			}
			this.bOutlineInstance = false;
			
			for(int ii=0; ii<_outlineTextCopyRef.Length; ii++)
			{
				_outlineTextCopyRef[ii].transform.parent = transform;
				_outlineTextCopyRef[ii].transform.localScale = Vector3.one;
			}
		}			
		
		float outlineOffset = myTextMesh.GetCalculatedFontSize() * 0.0075f;
		_outlineTextCopyRef[0].transform.localPosition = new Vector3(0f, outlineOffset, 0f);
		_outlineTextCopyRef[1].transform.localPosition = new Vector3(outlineOffset, outlineOffset, 0f);
		_outlineTextCopyRef[2].transform.localPosition = new Vector3(outlineOffset, 0f, 0f);
		_outlineTextCopyRef[3].transform.localPosition = new Vector3(outlineOffset, -outlineOffset, 0);
		_outlineTextCopyRef[4].transform.localPosition = new Vector3(0f, -outlineOffset, 0);
		_outlineTextCopyRef[5].transform.localPosition = new Vector3(-outlineOffset, -outlineOffset, 0);
		_outlineTextCopyRef[6].transform.localPosition = new Vector3(-outlineOffset, 0f, 0);
		_outlineTextCopyRef[7].transform.localPosition = new Vector3(-outlineOffset, outlineOffset, 0);
		
		for(int ii=0; ii<_outlineTextCopyRef.Length; ii++)
		{
			// An offset of -1 draws each copy behind the original text, and AddControl registers
			// it with the same owner.
			_outlineTextCopyRef[ii].GetComponent<ComponentRenderPriorityOffset>().offset = -1;
			_outlineTextCopyRef[ii].GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
			
			GetComponent<BaseControl>().owner.AddControl(_outlineTextCopyRef[ii].GetComponent<BaseControl>());
			TextFieldExtension textEx = _outlineTextCopyRef[ii].GetComponent<TextFieldExtension>();
			if( textEx != null )
			{
				// Reaches SetOutlineAlpha on the clone, whose flag is still true, so the stored
				// alpha becomes the cube of OutlineColor's alpha.
				textEx.SetColor(OutlineColor, true);
			}		
		}		
	}
	
	/// <summary>
	/// Called after every SetTextOnLabel so copies follow the formatted text and character size; it
	/// stops at the first copy without a TextMesh.
	/// </summary>
	void SetOulineText()
	{
		if(_outlineTextCopyRef == null)
			return;
		
		if(_outlineTextCopyRef.Length == 0)
			return;
		
		for(int ii=0; ii<_outlineTextCopyRef.Length; ii++)
		{
			if(_outlineTextCopyRef[ii].GetComponent<TextMesh>() == null)
				return;
			
			_outlineTextCopyRef[ii].GetComponent<TextMesh>().characterSize = gameObject.GetComponent<TextMesh>().characterSize;
			_outlineTextCopyRef[ii].GetComponent<TextMesh>().text = this.myTextMesh.GetText();
		}			
	}
	
	void SetOutlineAlpha(float fAlpha)
	{
		Color col = OutlineColor;
		// Cubing makes outlines fade faster than the text; an alpha of 0.5 becomes 0.125.
		col.a = fAlpha*fAlpha*fAlpha;
		this.myTextMesh.SetColor(col);
	}

	
	void CreateTextShadow()
	{
		if(shadowEnable == false)
		{
			return;			
		}
		
		if(_shadowTextCopyRef == null)
		{
			this.bShadowInstance = true;
			_shadowTextCopyRef = GameObject.Instantiate(gameObject);
			this.bShadowInstance = false;
		}
		
		// Offsets scale with the font: characterSize 1 and fontSize 40 put the shadow 0.16 right
		// and 0.4 down.
		Vector2 offset = Vector2.zero;
		offset.x = myTextMesh.GetCalculatedFontSize() * 0.004f;
		offset.y =  myTextMesh.GetCalculatedFontSize() * -0.01f;
		
		_shadowTextCopyRef.transform.parent = transform;
		_shadowTextCopyRef.transform.localPosition = new Vector3(offset.x, offset.y, 0);
		_shadowTextCopyRef.transform.localScale = Vector3.one;
		
		//make the game object and mesh behind the root text
		_shadowTextCopyRef.GetComponent<ComponentRenderPriorityOffset>().offset = -1;
		_shadowTextCopyRef.GetComponent<ComponentRenderPriorityOffset>().SetRenderQueueValue();
		
		GetComponent<BaseControl>().owner.AddControl(_shadowTextCopyRef.GetComponent<BaseControl>());
		
		TextFieldExtension textEx = _shadowTextCopyRef.GetComponent<TextFieldExtension>();
		if( textEx != null )
		{	
			textEx.SetColor(shadowTextCopyColor, true);
		}		
	}

	void SetShadowText()
	{
		if(_shadowTextCopyRef == null)
			return;
		
		if(_shadowTextCopyRef.GetComponent<TextMesh>() == null)
			return;
		
		_shadowTextCopyRef.GetComponent<TextMesh>().characterSize = gameObject.GetComponent<TextMesh>().characterSize;
		_shadowTextCopyRef.GetComponent<TextMesh>().text = this.myTextMesh.GetText();
	}

	void SetShadowAlpha(float fAlpha)
	{
		Color col = shadowTextCopyColor;
		col.a = fAlpha;
		this.myTextMesh.SetColor(col);
	}
	#endregion
	#endregion
	#endregion
	#region Helper text components
	[Serializable]
	public class CommonTextMesh
	{
		private TextMesh unityMesh;
		private RichTextMesh richUnityTextMesh;
		private TextFieldExtension _extension;
       
		#region Fake inheritence
		
		/// <summary>
		/// Gets the text of the underlying mesh.
		/// </summary>
		/// <returns>The text.</returns>
		public string GetText()
		{
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				return unityMesh.text;
			}
			else if(richUnityTextMesh != null)
			{	
				return richUnityTextMesh.text;
			}
			else
			{
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Sets text without any sort of formatting (like adding cursor | or creating line breaks)
		/// </summary>
		/// <param name="sUnformattedText">Text.</param>
		public void SetTextUnformatted(string sUnformattedText)
		{
			if(unityMesh != null)
			{	
				unityMesh.text = sUnformattedText;
			}
			else if(richUnityTextMesh != null)
			{	
				richUnityTextMesh.text = sUnformattedText;
			}
		}
		
		/// <summary>
		/// Sets the formatted text, optionally followed by a cursor.
		/// </summary>
		/// <returns><c>true</c>, if all the text fitted.</returns>
		public bool SetText(string sText, bool bBlinkCursor = false)
		{
			bool bResult = true;
			if(unityMesh != null)
			{	
				bResult = FormatText(ref sText, false);
				if(bBlinkCursor)
				{
					sText = sText + "|";						
				}
				
				unityMesh.text = sText;
			}
			else if(richUnityTextMesh != null)
			{	
				richUnityTextMesh.labelInstance.GetComponent<TextFieldExtension>().SetTextOnLabel(sText, false,false, false);
				string sFormattedText = richUnityTextMesh.labelInstance.GetComponent<TextFieldExtension>().GetTextFromLabel();
				richUnityTextMesh.labelInstance.GetComponent<TextFieldExtension>().SetTextOnLabel(string.Empty, false,false, false);
				richUnityTextMesh.text = sFormattedText;
			}
			
			return bResult;
		}
		
		#region Math related utils for text
		/// <summary>
		/// Formats the text, put it in the new lines so that no text is moved outside the text space
		/// </summary>
		/// <returns><c>true</c>, if all the text fitted, <c>false</c> otherwise.</returns>
		public bool FormatText(ref string sTextToFormat, bool bKeepOrginalText )
		{
			//setting for this oject is passed to the labelInstance
			TextMesh unityMesh = null;
			if(this.unityMesh != null)
			{	
				unityMesh =  this.unityMesh;
			}
			//setting for this oject is passed to the labelInstance
			else if(this.richUnityTextMesh != null)
			{	
				unityMesh = this.richUnityTextMesh.labelInstance;
			}
			else
			{
				return false;
			}
			
			string sOrginalText = string.Empty;
			if(bKeepOrginalText)
			{
				sOrginalText = GetText();
			}
			
			sTextToFormat = sTextToFormat.Replace(Environment.NewLine, " niuLajn ");
			sTextToFormat = sTextToFormat.Replace("\n", " niuLajn ");
			string[] words = sTextToFormat.Split();
			
			Vector3 scale = unityMesh.gameObject.transform.localScale ;
			unityMesh.gameObject.transform.localScale = new Vector3(scale.y * _extension.GetBaseLabelAspectRatio(), scale.y, scale.z);

			bool allFitted;
			string newText;
			bool bRescaled;
			//reiterate the whole label if scale fitting is triggered
			do
			{
				bRescaled = false;
				allFitted = true;
				newText = string.Empty;
				int wordIndex = 0;
				int lines = 1;
				
				for( ;; )
				{
					bool lineFull = false;
					int word_count = 0;
					
					string sWord = string.Empty;
					string newLine  = string.Empty;

					// Each line is built by growing sWord one word at a time and measuring it on
					// the mesh; newLine keeps the last version that fitted, trailing space
					// included.
					unityMesh.text = newLine;
					
					for(;;)
					{
						newLine = sWord;
						if (wordIndex >= words.Length) 
						{
							break;
						}
						
						// A newline token ends the current line when it holds words; on an empty
						// line it is skipped, so blank lines are dropped.
						if(words[wordIndex].Equals("niuLajn"))
						{
							wordIndex ++;
							if(word_count > 0)
							{
								break;
							}
							else //emty line
							{
								continue;
							}
						}
						
						sWord = sWord + words[wordIndex] ;//+ local space word
						unityMesh.text = sWord;
						if (GetTextLabelWidth() <= _extension.GetMaxWidth()) 
						{
							sWord = sWord + " ";
							wordIndex ++;
							word_count ++;
						} 
						else 
						{
							lineFull = true;
							break;
						}			 
					}
					
					//LINE OVERFLOWED
					if(lineFull && lines >= _extension.maxLines)
					{
						scale = unityMesh.gameObject.transform.localScale;

						if(scale.x / scale.y >= _extension.minScaleX)
						{//scale down label
							unityMesh.gameObject.transform.localScale = new Vector3(scale.x - scale.y*0.05f, scale.y, scale.z);
							
							bRescaled = true;
							break;
						}
						else 
						{
							newLine = newLine + "...";
							// An offset of 4 makes RemoveUntilFit trim just before the three dots,
							// keeping them at the end.
							newLine = RemoveUntilFit(newLine, unityMesh, 4);
							newText = newText + newLine;
							allFitted = false;
							
							break;
						}
						
					}	
					
					if(word_count > 0)
					{
						//Next is a word break so that removing newline isn't necessary
						newLine = newLine.Remove(newLine.Length - 1, 1);
						newText = newText + newLine;
					}
					else
					{
						// A single word wider than the line is split: the fitting prefix is found,
						// a space inserted after it and the words rebuilt, then the same line is
						// retried. A one-character word that cannot fit turns the whole result
						// into "...".
						string wordPart = words[wordIndex];
						if(wordPart.Length <= 1)
						{
							DebugUtils.LogWarning("Couldn't fit one letter in a line - probably max label length is too small");
							newText = "...";
							allFitted = false;
							break;
						}
						wordPart = RemoveUntilFit(wordPart, unityMesh, 1);
						
						words[wordIndex] = words[wordIndex].Insert(wordPart.Length, " ");
						sTextToFormat = words[0];
						for(int ii=1; ii<words.Length; ii++)
						{
							sTextToFormat = sTextToFormat + " " + words[ii];
						}
						words = sTextToFormat.Split();
						continue;
					}
					
					if (wordIndex >= words.Length) 
					{
						break;
					}
					newText = newText + Environment.NewLine;
					lines += 1;
					
				}
			} while(bRescaled);
			
			if(bKeepOrginalText)
			{

				// Measuring writes candidate lines into the mesh, so its previous text is put back
				// when the caller asks.
				unityMesh.text = sOrginalText;
			}
			sTextToFormat = newText;
			return allFitted;
		}
		
		/// <summary>
		/// Trims sText until the mesh fits, always keeping its last iStartFromEndOffset - 1
		/// characters. A first proportional cut uses the width on entry: 20 characters at width 300
		/// with a limit of 240 remove floor(20 * 60 / 300) = 4 characters, then single characters
		/// go until it fits.
		/// </summary>
		private string RemoveUntilFit(string sText, TextMesh label, int iStartFromEndOffset)
		{
			string sTextFormatted = sText;
			float textsize = GetTextLabelWidth();
			float maxwidth = _extension.GetMaxWidth();
			
			if(textsize > maxwidth)
			{
				int iRemovalLengthTry = Mathf.FloorToInt(sText.Length *  ((textsize- maxwidth) / textsize));
				if(iRemovalLengthTry > sText.Length - iStartFromEndOffset)
				{
					iRemovalLengthTry = sText.Length - iStartFromEndOffset;
				}
				sText = sText.Remove(sText.Length - (iStartFromEndOffset - 1) - iRemovalLengthTry, iRemovalLengthTry);
				label.text = sText;
			}
			while(GetTextLabelWidth() > maxwidth)
			{	
				if(sText.Length > iStartFromEndOffset)
				{
					sText = sText.Remove(sText.Length - iStartFromEndOffset, 1);
					label.text = sText;
				}
				else
				{
					DebugUtils.LogWarning("Couldn't split the word: |" + sTextFormatted + "| label object path = " + DebugUtils.GetFullPathForObject(_extension.gameObject.transform, "->"));
					break;
				}
			}
			return sText;
		}
		#endregion
		
		/// <summary>
		/// Gets the text color.
		/// </summary>
		/// <returns>
		/// The color.
		/// </returns>
		public Color GetColor()
		{
			
			if(unityMesh != null)
			{	
				return unityMesh.color;	
			}
			else if(richUnityTextMesh != null)
			{	
				return richUnityTextMesh.Color;
			}
			else
			{
				// Magenta is returned when neither text component exists.
				return Color.magenta;
			}
		}
		
		public void SetColor(Color col)
		{
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				unityMesh.color = col;
			}		
			else if(richUnityTextMesh != null)
			{	
				richUnityTextMesh.SetColor(col);
			}
		}

		public void SetScale(Vector2 scale)
		{	
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				unityMesh.characterSize = scale.x;
			}
			//setting for this oject is passed to the labelInstance
			else if(richUnityTextMesh != null)
			{	
				richUnityTextMesh.CharacterSize = scale.x;
			}
		}
		
		public Vector2 GetScale()
		{
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				return new Vector2(unityMesh.characterSize, unityMesh.characterSize);
			}
			//setting for this oject is passed to the labelInstance
			else if(richUnityTextMesh != null)
			{	
				return new Vector2(richUnityTextMesh.CharacterSize, richUnityTextMesh.CharacterSize);
			}
			else
			{
				return Vector2.one;
			}
		}
		
		public int GetMaxChars()
		{
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				return _extension.maxChars;
			}
			
			//setting for this oject is passed to the labelInstance
			else if(richUnityTextMesh != null)
			{	
				return _extension.maxChars;
			}
			return 0;
		}
		
		public int GetLinesCount()
		{
			string sText = string.Empty;
			//setting for this oject is passed to the labelInstance
			if(unityMesh != null)
			{	
				sText = unityMesh.text;
			}
			else if(richUnityTextMesh != null)
			{	
				sText = richUnityTextMesh.text;
			}
			
			int iLines = 1;
			for(int iCharIndex = 0; iCharIndex < sText.Length; ++iCharIndex)
			{
				int iChar = sText[iCharIndex];
				if(iChar == 10)
				{
					++iLines;
				}
			}
			
			return iLines;
		}

		public float GetTextLabelWidth()
		{
			if(unityMesh != null)
			{                   
                // When the popup manager exists it supplies the bounds; otherwise the renderer's
                // world width is divided by 0.01, the same unit GetMaxWidth uses.
                if (Singleton.GuiManager.Popups != null)
                    return Singleton.GuiManager.Popups.GetLabelBounds(unityMesh, _extension, null).x;
                else
				    return unityMesh.GetComponent<Renderer>().bounds.size.x / 0.01f;
			}
			else if(richUnityTextMesh != null)
			{	
				// Rich text width is divided by its parent's world scale rather than by 0.01.
				return richUnityTextMesh.bounds.size.x / richUnityTextMesh.gameObject.transform.parent.lossyScale.x;	
			}
			
			return 0;
		}
		
		public float GetTextLabelHeight()
		{	
			if(unityMesh != null)
			{
                if (Singleton.GuiManager.Popups != null)
                    return Singleton.GuiManager.Popups.GetLabelBounds(unityMesh, _extension, null).y;
                else
				    return unityMesh.GetComponent<Renderer>().bounds.size.y / 0.01f;
			}
			else if(richUnityTextMesh != null)
			{	
				return richUnityTextMesh.bounds.size.y / richUnityTextMesh.gameObject.transform.parent.lossyScale.y;	
			}
			
			return 0;
		}
		
		/// <summary>
		/// Returns bounds of mesh it may be modified with gui on some platform so dont count on normal Unity bounds attribute of the text mesh.
		/// </summary>
		/// <returns>The text mesh bounds.</returns>
		public Vector2 GetTextMeshBounds()
		{
			Vector3 v3 = Vector3.zero;
			if(unityMesh != null)
			{
                if (Singleton.GuiManager.Popups != null)
                    return Singleton.GuiManager.Popups.GetLabelBounds(unityMesh, _extension, null);
                else
				    return unityMesh.GetComponent<Renderer>().bounds.size / 0.01f;
			}
			else if(richUnityTextMesh != null)
			{	
				v3 = richUnityTextMesh.bounds.size;
			}
			return new Vector2(v3.x, v3.y);
		}
		/// <summary>
		/// Returns bounds of mesh (like GetTextMeshBounds) but for custom / other text
		/// </summary>
		/// <returns>The text mesh bounds for string.</returns>
		/// <param name="sText">S text.</param>
		public Vector2 GetTextMeshBoundsForString(string sText)
		{
			if(unityMesh != null)
			{
				if(Singleton.GuiManager.Popups != null)	
					return Singleton.GuiManager.Popups.GetLabelBounds(unityMesh, _extension, sText);
			}
			else if(richUnityTextMesh != null)
			{	
				// The rich mesh is measured by swapping in sText and restoring the original
				// afterwards; a TextMesh without the popup manager yields zero.
				string sOrginalText = richUnityTextMesh.text;
				richUnityTextMesh.text = sText;
				Vector3 v3 = richUnityTextMesh.bounds.size;
				richUnityTextMesh.text = sOrginalText;
				return v3;
			}
			return Vector3.zero;
		}
		
		public TextAnchor GetAnchor()
		{
			if(unityMesh != null)
			{	
				return unityMesh.anchor;	
			}
			else if(richUnityTextMesh != null)
			{	
				return richUnityTextMesh.anchor;
			}
			else
			{
				return TextAnchor.MiddleCenter;
			}
		}
		
		/// <summary>
		/// Product of characterSize and fontSize, used to scale shadow and outline offsets; 1
		/// without a TextMesh.
		/// </summary>
		public float GetCalculatedFontSize()
		{
			if(unityMesh != null)
			{
				return unityMesh.characterSize * unityMesh.fontSize;
			}
			return 1.0f;
		}

		#endregion

		public CommonTextMesh(GameObject labelObject)
		{
			_extension = labelObject.GetComponent<TextFieldExtension>();
			unityMesh = labelObject.GetComponent<TextMesh>();
			richUnityTextMesh = labelObject.GetComponent<RichTextMesh>();
			
			// A renderer with no material gets the font's material, so the text can be drawn.
			if(unityMesh != null && unityMesh.GetComponent<Renderer>().sharedMaterial == null)
			{
				unityMesh.GetComponent<Renderer>().sharedMaterial = unityMesh.font.material;
			}
		}
		
		/// <summary>
		/// Debug overlay: draws the allowed width in red and the measured width in green and black
		/// below it. It is skipped when a shown popup mask lies at a lower z than the label.
		/// </summary>
		public void Update()
		{
			if(Singleton.GuiManager.Popups == null || 
                Singleton.GuiManager.Popups.backgroundMask == null ||
                _extension == null )
				return;
			
			if(Singleton.GuiManager.Popups.backgroundMask.GetComponent<BaseControl>().IsShow())
			{
			
				if(Singleton.GuiManager.Popups.backgroundMask.transform.position.z < _extension.transform.position.z)
		 			return;
			}
			
			if(unityMesh != null)
			{	
				float lengthA = _extension.GetMaxWidth() * 0.01f;
				DebugDrawLength(lengthA, Color.red, 0.0f);
				float lengthB = Singleton.GuiManager.Popups.GetLabelBounds(unityMesh, _extension, null).x * 0.01f;
				DebugDrawLength(lengthB, Color.green, -0.1f);
				DebugDrawLength(lengthB, Color.black, -0.15f);
				
			}
		}
		
		private void DebugDrawLength(float fLength, Color col, float fOffsetY)
		{
			Vector3 v3A = Vector3.zero;
			Vector3 v3B = Vector3.zero;
			// The segment is centered on, starts at or ends at the label position to match the
			// anchor's horizontal alignment, then is shifted down by fOffsetY.
			if(unityMesh.anchor == TextAnchor.LowerCenter || unityMesh.anchor == TextAnchor.MiddleCenter || unityMesh.anchor ==  TextAnchor.UpperCenter)
			{
				v3A = unityMesh.transform.position - new Vector3(fLength / 2.0f, 0f,0f);
				v3B = unityMesh.transform.position + new Vector3(fLength / 2.0f, 0f,0f);
			}
			else if(unityMesh.anchor == TextAnchor.LowerLeft || unityMesh.anchor == TextAnchor.MiddleLeft || unityMesh.anchor == TextAnchor.UpperLeft)
			{
				v3A = unityMesh.transform.position;
				v3B = unityMesh.transform.position + new Vector3(fLength, 0f,0f);
			}
			else if(unityMesh.anchor == TextAnchor.LowerRight || unityMesh.anchor == TextAnchor.MiddleRight || unityMesh.anchor == TextAnchor.UpperRight)
			{
				v3A = unityMesh.transform.position -new Vector3(fLength, 0f,0f);
				v3B = unityMesh.transform.position;
			}
			v3A.y += fOffsetY;
			v3B.y += fOffsetY;
			Debug.DrawLine(v3A, v3B, col);	
			
			
		}
	}
	#endregion
}
