/*
 * Shows text in a curtain by building a TextMesh on its GameObject and drawing it with a
 * per-element copy of a loaded material that takes the font texture. Placement and scale are not
 * set on the transform: Refresh builds a matrix and writes it to the material's "_matrix"
 * property, keeping it as _baseMatrix. SetUVScaling later multiplies _baseMatrix by an extra
 * uniform scale, and SetAlpha changes the material colour's alpha. Initialize must run first,
 * since it creates the TextMesh, text field and material the other methods use.
 */
using UnityEngine;


public class CurtainTextElement : CurtainBaseElement
{
    public TextMesh textMesh
    {
        get;
        private set;
    }

    private TextFieldExtension textField;

    private Material replacementMaterialResource;    
    private Material currentMaterial;    
    private Matrix4x4 _baseMatrix;

    public virtual void Initialize( string text, Vector3 offsetFromLB, Vector3 size, TextAnchor anchor, Vector2 customScale)
    {
        InitializeTextMesh();
		textMesh.text = text;

        replacementMaterialResource = Resources.Load("Materials/LoadingCurtainText") as Material;
        Texture fontTexture = textMesh.font.material.mainTexture;
        // Instantiating gives this element its own material, so matrix and colour changes do not
        // touch the shared resource.
        currentMaterial = Instantiate(replacementMaterialResource);
	    GetComponent<Renderer>().sharedMaterial = currentMaterial;
        // The copy takes the font's texture so the glyphs come from the assigned font.
        currentMaterial.mainTexture = fontTexture;

        Refresh(text, offsetFromLB, size, anchor, customScale);
    }

    public void Refresh( string text, Vector3 offsetFromLB, Vector3 size, TextAnchor anchor, Vector2 customScale, bool MakeScaleToFit = true )
    {
        Vector4 scalingFactor = Vector3.one;

        textMesh.anchor = anchor;
        textField.SetTextOnLabel(text, true, false, false, false);
        if(MakeScaleToFit)
            scalingFactor = GetScaleToFitTextInSize(GetComponent<Renderer>().bounds.size, size);
        
        // Multiplies x by height/width, e.g. 1080/1920 = 0.5625 on a landscape screen.
        scalingFactor.x *= (float)UnityEngine.Screen.height / (float)UnityEngine.Screen.width;

        scalingFactor.x *= customScale.x;
        scalingFactor.y *= customScale.y;

        // The origin is at (-1, -1), so offsetFromLB is measured from the left-bottom corner of a
        // -1..1 space.
        Matrix4x4 textMatrix = Matrix4x4.TRS(new Vector3(-1.0f + offsetFromLB.x, -1.0f + offsetFromLB.y, 0.0f), Quaternion.identity, scalingFactor);
	    currentMaterial.SetMatrix("_matrix", textMatrix);

        _baseMatrix = textMatrix;
    }

    Vector4 GetScaleToFitTextInSize(Vector3 unmodifiedSize, Vector3 targetsize)
    {
        // Only widths are compared; the same factor is used for height, and z and w stay 1.
        float ratio = unmodifiedSize.x / targetsize.x;
        Vector4 scale = new Vector4(1.0f / ratio, 1.0f / ratio, 1.0f, 1.0f);
        return scale;
    }

    public override void SetAlpha(float alpha)
    {
	    Color color = currentMaterial.color;
        color.a       = alpha;
        currentMaterial.color = color;

        base.SetAlpha(alpha);
    }
	
	public override void SetUVScaling(float uvscaling)
	{
		Matrix4x4 uvMatrix = new Matrix4x4();
        // Example: uvscaling 2 gives scale 0.5; zero gives an infinite scale.
        uvMatrix.SetTRS(Vector3.zero, Quaternion.identity, 
                 new Vector3(1.0f / uvscaling, 1.0f / uvscaling, 1.0f));

        // Multiplying on the right applies this scale before the base transform, so repeated calls
        // do not build on each other.
        uvMatrix = _baseMatrix * uvMatrix;

	    currentMaterial.SetMatrix("_matrix", uvMatrix);
	}

    private TextMesh InitializeTextMesh()
    {
        textMesh = gameObject.AddComponent<TextMesh>();
        textMesh.offsetZ = 0.0f;
        textMesh.characterSize = 0.15f;
        textMesh.lineSpacing = 1;
        textMesh.anchor = TextAnchor.MiddleCenter;
        textMesh.alignment = TextAlignment.Center;
        textMesh.tabSize = 4;
        textMesh.fontSize = 50;
        textMesh.fontStyle = FontStyle.Bold;
        textMesh.richText = true;
        // Starts white with zero alpha.
        textMesh.color = new Color(1f, 1f, 1f, 0f);

        textMesh.font = Resources.Load("Fonts/UnicodeFonts/UbuntuTTF") as Font;
        gameObject.AddComponent<BaseGraphicControl>();

        textField = gameObject.AddComponent<TextFieldExtension>();
        // Refresh sets the text through this field, limited to width 8 and three lines.
        textField.maxWidth = 8;
        textField.maxLines = 3;

        return textMesh;
    }

   
    public override void OnUpdate( float deltaTime )
    {
        base.OnUpdate(deltaTime);
    }
}
