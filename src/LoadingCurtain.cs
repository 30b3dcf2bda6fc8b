/*
 * Builds the loading curtain: a full-screen background, a bold label and a logo, each placed from
 * fixed normalized sizes and offsets, plus tip image and tip text geometry taken from the screen
 * ratio and device config. Initialize creates the foreground and background containers, builds the
 * label, logo and background children from the size, offset and descriptor helpers, and only then
 * calls base.Initialize. Tip selection returns the first entry of tipTextureArray once, then
 * random entries, retrying a limited number of times to avoid repeating the last pick. SetTip
 * decodes the chosen tip's image from raw bytes into the tipImage material and refreshes tipText.
 * OnUpdate drives each element and ties its UV scaling to its progress.
 */
using UnityEngine;
using static MathUtils;

public class LoadingCurtain : BaseCurtain
{

	/// <summary>
	/// Text element for the tip caption; Initialize does not create it, so it has to be assigned
	/// before SetTip runs, which dereferences it.
	/// </summary>
	public CurtainTextElement	    tipText;

    /// <summary>
    /// SetTip writes each decoded tip texture into this element's renderer shared material, so it
    /// has to be assigned before SetTip runs.
    /// </summary>
    public CurtainImageElement      tipImage;


    /// <summary>
    /// Name of the tip currently shown; null until the first SetTip. It lets SetTip skip reloading
    /// the same tip and keeps the material's starting texture from being destroyed.
    /// </summary>
    string                          oldTip = null;

    private int             _RandomTexturelID     = -1;    //last picked texture id
    private int             _RandomLoopCounter    = 0;     //keep tracks of random loop tries
    private const int       RANDOM_LOOP_LIMIT     = 10;    //how many times to re-generate new random id

    //show first tip, then go random
    private int             _shownTipCounter      = -1;
    /// <summary>
    /// With a value of 1, only index 0 is returned in order; every later call picks at random.
    /// </summary>
    private const int CONSECUTIVE_TIPS = 1;
    
    //variable that contains all lockit ids
    private string[]        tipTextureArray = {
            "LOADINGTIP_01",
            "LOADINGTIP_02",
            "LOADINGTIP_03",
            "LOADINGTIP_04",
            "LOADINGTIP_05",
            "LOADINGTIP_06",
            "LOADINGTIP_07",
            "LOADINGTIP_08",
            "LOADINGTIP_09",
            "LOADINGTIP_10",
            "LOADINGTIP_11",
            "LOADINGTIP_12",
            "LOADINGTIP_14",
            "LOADINGTIP_15",
            "LOADINGTIP_16",
            "LOADINGTIP_17",
            "LOADINGTIP_18",
            "LOADINGTIP_19",
            "LOADINGTIP_20",
            "LOADINGTIP_21",
            "LOADINGTIP_23",
            "LOADINGTIP_24",
            "LOADINGTIP_25",
            "LOADINGTIP_27",
            "LOADINGTIP_28",
            "LOADINGTIP_29",
            "LOADINGTIP_30",
            "LOADINGTIP_31",
            "LOADINGTIP_32",
            "LOADINGTIP_33",
            "LOADINGTIP_34",
            "LOADINGTIP_36",
            "LOADINGTIP_38",
            "LOADINGTIP_39",
            "LOADINGTIP_40",
            "LOADINGTIP_41",
            "LOADINGTIP_42",
            "LOADINGTIP_43",
            "LOADINGTIP_44",
            "LOADINGTIP_45",
            "LOADINGTIP_46",
            "LOADINGTIP_47",
            "LOADINGTIP_48",
            "LOADINGTIP_49",
            "LOADINGTIP_50",
            "LOADINGTIP_51",
            "LOADINGTIP_52",
            "LOADINGTIP_53",
            "LOADINGTIP_54",
            "LOADINGTIP_56",
            "LOADINGTIP_57",
            "LOADINGTIP_58",
            "LOADINGTIP_59",
    };

    /// <summary>
    /// Full-screen background: the dynamic background material at size 2x2 with no offset and the
    /// full-screen coverage flag set.
    /// </summary>
    public CurainElementInitDesc GetCurtainBackgroundDesc()
    {
        CurainElementInitDesc   descriptor      = new CurainElementInitDesc(
                                                    GetBackgroundMaterial(), // mat
                                                    new Vector2(2.0f, 2.0f),     // aspects
                                                    Vector2.zero,                // offset
                                                    true,                        // add full screen coverage flag
                                                    false);                      // clamp non-fitted image if needed

        return descriptor;
    }

    /// <summary>
    /// Resources.Load returns null when nothing exists at the path, and the as-cast yields null for
    /// a non-Material asset, so callers can receive null.
    /// </summary>
    public Material GetBackgroundMaterial()
    {
        Material    material = Resources.Load("Materials/LoadingCurtainDynamic") as Material;
        return material;
    }

    /// <summary>
    /// Pairs the label material with the size and offset from GetLabelSize and GetLabelOffset, the
    /// same values Initialize gives the label text.
    /// </summary>
    public CurainElementInitDesc GetCurtainLabelDesc()
    {
        CurainElementInitDesc   descriptor  = new CurainElementInitDesc(
                                                GetLabelMaterial(), //mat
                                                GetLabelSize(),
                                                GetLabelOffset(),
                                                true,
                                                false);
        return descriptor;
    }

    public Vector2          GetLabelSize()
    {
        float   width   = 0.75f;
        // Height keeps a 170:494 proportion to width: 0.75 * 170 / 494 ≈ 0.258.
        float   height  = width * (170.0f / 494.0f);
        return new Vector2(width, height);
    }

    public Vector2          GetLabelOffset()
    {
        return new Vector2(1.85f,
                           0.23f);
    }

    public Material         GetLabelMaterial()
    {
        Material    material = Resources.Load("Materials/LoadingCurtainDynamicLabel") as Material;
        return material;
    }


    public Vector2          GetLogoSize()
    {
        float width     = 0.7f; 
        float height    = width * 1.0f;

        return new Vector2(width, height);
    }
    
    public Vector2          GetLogoOffset()
    {
        float heightOffset  = 0.75f;
        // Half the logo width is subtracted from 1: with width 0.7 the x offset is 1 - 0.35 =
        // 0.65, while y stays at 0.75.
        float widthOffset   = 1.0f - GetLogoSize().x * 0.5f;

        return new Vector2(widthOffset,
                           heightOffset);
    }

    /// <summary>
    /// Loads the logo material inline rather than through a separate getter; it is null if the
    /// resource is missing.
    /// </summary>
    public CurainElementInitDesc GetCurtainLogoDesc()
    {
        CurainElementInitDesc   descriptor  = new CurainElementInitDesc(
                                                    Resources.Load("Materials/LoadingCurtainDynamicLogo") as Material,
                                                    GetLogoSize(),
                                                    GetLogoOffset(),
                                                    true,
                                                    false);
        return descriptor;
    }



    public CurainElementInitDesc GetTipImageDesc()
    {
        CurainElementInitDesc   descriptor  = new CurainElementInitDesc(
                                                    GetTipImageMaterial(),
                                                    GetTipImageSize(),
                                                    GetTipImageOffset(),
                                                    true,
                                                    false);
        return descriptor;
    }

    /// <summary>
    /// Starts from the screen height-to-width ratio and a 0.5 base. The ratio value is scaled by
    /// the config multiplier's x and the 0.5 base by its y, then both by 0.7. On 1920x1080 with
    /// multipliers of 1, the ratio is 0.5625, giving 0.39375 and 0.35. The returned x carries the
    /// ratio-derived value and y the 0.5-based one.
    /// </summary>
    public Vector2 GetTipImageSize() {
        float width = 0.5f;
        // Multiplying by 1.0f forces float division; integer screen sizes would otherwise truncate
        // to 0 or 1.
        float height = 1.0f * Screen.height / Screen.width;

        height *= Singleton.DataManager.DeviceConfigManager.Data.LoadingCurtainTipSizeMultiplier.x;
        width  *= Singleton.DataManager.DeviceConfigManager.Data.LoadingCurtainTipSizeMultiplier.y;

        height *= 0.7f; //global size fix
        width  *= 0.7f;

        Vector2 vOut = new Vector2(height, width);
        
        return vOut;
    }
    public Vector2          GetTipImageOffset()
    {
        // Vector2 is a struct, so vOut is a copy and scaling it leaves the config value unchanged.
        // Its x is scaled by height/width, so 1.0 on a 1920x1080 screen becomes 0.5625.
        Vector2 vOut =  Singleton.DataManager.DeviceConfigManager.Data.LoadingCurtainTipPosition;

        vOut.x *= (float)Screen.height / (float)Screen.width;
        
        return vOut;
    }

    public Material         GetTipImageMaterial()
    {
        Material    material = Resources.Load("Materials/LoadingTip") as Material;

        return material;
    }

    public Vector2      GetTipTextSize()
    {
        return GetTipImageSize();
    }

    public Vector2      GetTipTextOffset()
    {
        Vector2 vOut = GetTipImageOffset();

        // Shifts right by half of the tip image's x size, the same x size that GetTipTextSize
        // returns.
        vOut.x += (GetTipImageSize().x) / 2f;

        return vOut;
    }

	/// <summary>
	/// base.Initialize is called last, after all three children exist under their containers.
	/// </summary>
	public override void Initialize()
	{
		//Create foreground
		GameObject 	foregroundGameObject = CreateForegroundGameObject();
		
		//Create background
		GameObject 	backgroundGameObject = CreateBackgroundGameObject();
        
        CurtainImageElement  uiComponentImage = null;
        
 		//First init the text component
        CurtainTextElement componentText = this.CreateChildCurtainElement<CurtainTextElement>(
            "label",
            foregroundGameObject);

        // LOADINGLABEL is passed as the text. It is placed with the label offset and size,
        // right-aligned, and scaled by (0.75, 1).
        componentText.Initialize("LOADINGLABEL",
             GetLabelOffset(), 
             GetLabelSize(), 
             TextAnchor.MiddleRight,
             new Vector2(0.75f, 1.0f));
        componentText.textMesh.fontStyle = FontStyle.Bold;

        //First init the component
        uiComponentImage = this.CreateChildCurtainElement<CurtainImageElement>(
                                                            "logo",
                                                            foregroundGameObject);  //this is container
        

        // The logo shares the foreground container with the label.
        uiComponentImage.Initialize(GetCurtainLogoDesc());

		//First init the component
		uiComponentImage = this.CreateChildCurtainElement<LoadingCurtainImage>(
															"background",
															backgroundGameObject);	//this is container
		

		// The background is a LoadingCurtainImage held through the CurtainImageElement variable,
		// placed in the background container.
		uiComponentImage.Initialize(GetCurtainBackgroundDesc());

        base.Initialize();
	}

	/// <summary>
	/// Adds nothing beyond the base show request.
	/// </summary>
	public override void RequestShow(float time)
	{
		base.RequestShow(time);
	}
	
    /// <summary>
    /// The counter advances on every call, retries included. On the first call, -1 becomes 0, and
    /// since 0 &lt; 1, index 0 is returned. Later calls draw a random index. If it equals the last
    /// pick and fewer than 10 retries were used, the method calls itself to draw again. After the
    /// 10th retry a repeat is accepted. Any accepted pick resets the retry count and becomes the
    /// new last id.
    /// </summary>
    private string GetRandomTipName()
    {
        _shownTipCounter++;
        // The length check keeps an empty or short array from being indexed past its end.
        if(_shownTipCounter < CONSECUTIVE_TIPS && _shownTipCounter < tipTextureArray.Length)
            return tipTextureArray[_shownTipCounter];

        int randNum = MathUtils.Random.Range(0, tipTextureArray.Length - 1);

        if(randNum == _RandomTexturelID && _RandomLoopCounter < RANDOM_LOOP_LIMIT)
        {
            _RandomLoopCounter++;
            return GetRandomTipName();
        }

        //update counters
        _RandomLoopCounter      = 0;
        _RandomTexturelID       = randNum;

        return tipTextureArray[_RandomTexturelID];
    }

    /// <summary>
    /// For example, LOADINGTIP_07 becomes Textures/Tips/loadingTip_07; only the prefix changes
    /// case.
    /// </summary>
    private string GetTextureNameForTip(string tipName)
    {
        string      textureName     = tipName.Replace("LOADINGTIP", "loadingTip");
        string texturePath = "Textures/Tips/" + textureName;

        return texturePath;
    }

    private void ChangeTip()
    {
    }

    private void SetTip(string tipName)
    {

        // Does nothing when the requested tip is already the one shown.
        if(tipName != oldTip)
        {
            // The tip image is stored as a TextAsset of encoded image bytes. If nothing loads at
            // that path, bytesAsset is null and the .bytes read below throws.
            TextAsset       bytesAsset      = Resources.Load(GetTextureNameForTip(tipName), typeof(TextAsset)) as TextAsset;

            Texture2D       loadingTipTexture = new Texture2D(4, 4);        //init to some size

            loadingTipTexture.LoadImage(bytesAsset.bytes);                  //resize it to match with loaded texture

            // The raw bytes are no longer needed once decoded into the texture, so the asset is
            // released right away.
            Resources.UnloadAsset(bytesAsset);
            bytesAsset          = null;

            // Captured before the replacement so it can be destroyed afterwards.
            Texture         _oldTexture = tipImage.GetComponent<Renderer>().sharedMaterial.mainTexture;

            
            tipImage.Initialize();
            // sharedMaterial changes the material asset itself, so every renderer sharing it shows
            // the new texture.
            tipImage.GetComponent<Renderer>().sharedMaterial.mainTexture = loadingTipTexture;
            
            // Text layout comes from GetTipTextOffset and GetTipTextSize, both derived from the
            // tip image geometry.
            tipText.Refresh(tipName, 
                        GetTipTextOffset(), 
                        GetTipTextSize(), 
                        TextAnchor.UpperCenter,
                        Vector2.one,
                        true);

            // On the first tip, oldTip is still null, so the material's starting texture is kept.
            // After that, each replaced texture was created by an earlier SetTip and is destroyed
            // here.
            if(!string.IsNullOrEmpty(oldTip))
            {
                Object.Destroy(_oldTexture);
            }
            oldTip = tipName;
        }

    
    }

    /// <summary>
    /// Each element is updated first, then its UV scale is set from its progress p as 1 - (1 - p) *
    /// 0.5, so p = 0 gives 0.5, p = 0.5 gives 0.75 and p = 1 gives 1.0.
    /// </summary>
    public override void OnUpdate(float deltaTime)
    {
        for (int i = 0; i < this.Elements.Count; ++i ) 
        {
            Elements[i].OnUpdate(deltaTime);
            float scaleComponent = 1.0f - (1.0f - Elements[i].Progress)*0.5f ;
            Elements[i].SetUVScaling(scaleComponent);

        }
    }

}
