/*
 * Lays out multi-line text in which names wrapped in braces become inline sprites from a sprite
 * collection. Setting text turns escaped "\\n" into newlines, splits the text at them, destroys
 * the previous layout and rebuilds it. A main container stacks one left-to-right container per
 * line, and each line is cut into plain-text and braced pieces. Each piece becomes a clone of the
 * label template or the sprite template, sized to its content. Line sizes then drive per-line
 * alignment and the anchoring of the whole block, and their total is exposed as bounds. The
 * templates labelInstance, containerInstance and spriteInstance are cloned, so they must be
 * assigned before Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RichTextMesh : MonoBehaviour 
{
    /// <summary>
    /// Inspector text, applied once in Awake; later changes go through the text property.
    /// </summary>
    public string Text;

    public int offsetZ;
    public float CharacterSize;
    public float LineSpacing;
    public TextAnchor Anchor;
    public TextAlignment Alignment = TextAlignment.Center;
    public int tabSize;
    public int FontSize;
    public FontStyle style;
    public Font Font;
    public Color Color;
    public TextMesh labelInstance;
    public BaseControlContainer containerInstance;
    public BaseGraphicControl spriteInstance;
    public tk2dSpriteCollectionData spriteColletions;

    /// <summary>
    /// Text of the current layout, compared in SetTextInternal so unchanged text isn't rebuilt.
    /// </summary>
    private string _rawText = string.Empty;

    /// <summary>
    /// Size of each laid-out line, in line order, read back for horizontal alignment.
    /// </summary>
    private List<Vector2> _lineRects = new List<Vector2>();

    private BaseControlContainer mainContainer;
    /// <summary>
    /// Colour given to newly built labels. Awake sets it to black and SetColor leaves it alone, so
    /// a rebuild after SetColor gives new labels this colour rather than Color.
    /// </summary>
    public Color _baseColor;

    public Bounds bounds { get; private set; }

    public string text
    {
        get { return _rawText; }
        set { SetTextInternal(value); }
    }

    /// <summary>
    /// Anchor and alignment of the current layout, compared with the Anchor and Alignment fields to
    /// decide whether a rebuild is needed.
    /// </summary>
    public TextAnchor anchor { get; set; }
    private TextAlignment alignment { get; set; }

    public void Awake()
    {
        // Copies the text limits onto the label template before any clone is made, so every label
        // built from it inherits them.
        labelInstance.GetComponent<TextFieldExtension>().maxLines = this.GetComponent<TextFieldExtension>().maxLines;
        labelInstance.GetComponent<TextFieldExtension>().maxWidth = this.GetComponent<TextFieldExtension>().maxWidth;
        labelInstance.GetComponent<TextFieldExtension>().maxChars = this.GetComponent<TextFieldExtension>().maxChars;

        this.labelInstance.characterSize = this.CharacterSize;
        this.labelInstance.fontSize = this.FontSize;
        this.labelInstance.fontStyle = this.style;

        // Creates the main container so it exists even when the text assignment below builds
        // nothing.
        if (mainContainer == null)
        {
            CreateMainContainer();
        }
        this.anchor = this.Anchor;
        this.alignment = this.Alignment;
        this._baseColor = Color.black;

        string text = this.Text.Replace("\\n", "\n");
        // Goes through the property setter. Because anchor and alignment were just copied, an
        // empty Text matches the empty _rawText and no lines are built.
        this.text = text;
    }

    private void CreateMainContainer()
    {
        // Lines stack top to bottom inside this clone of the container template.
        mainContainer = GameObject.Instantiate(this.containerInstance.gameObject).GetComponent<BaseControlContainer>();
        mainContainer.transform.parent = this.transform;
        mainContainer.transform.localScale = Vector3.one;
        mainContainer.allignType = BaseControlContainer.EAllignType.TOP_TO_BOTTOM;
        mainContainer.gameObject.transform.localPosition = Vector3.zero;
        mainContainer.gameObject.SetActive(true);
    }

    public void Start()
    {

    }

    void SetTextInternal(string textToSet)
    {
        string text = textToSet.Replace("\\n", "\n");
        // A rebuild is skipped only when anchor, alignment and text all match the last layout.
        if (this.Anchor == this.anchor &&
            this.Alignment == this.alignment &&
            text.Length == this._rawText.Length &&
            this._rawText.Equals(text)) return;
        this.anchor = this.Anchor;
        this.alignment = this.Alignment;
        this._rawText = text;
        // An empty or newline-free text still yields one line.
        string[] lines = this._rawText.Split(new[] { '\n' });
        BuildTextMeshesAndSprites(lines);
    }


    /// <summary>
    /// One piece of a line: a piece holding both braces counts as a sprite name, and anything else
    /// counts as text.
    /// </summary>
    private class DeconstructedTextDesc
    {

        public DeconstructedTextDesc(string text)
        {
            rawText = text;
            isText = true;
            isSprite = false;
            if (rawText.Contains("{") && rawText.Contains("}"))
            {
                isText = false;
                isSprite = true;
            }
        }

        public bool isText { get; private set; }
        public bool isSprite { get; private set; }
        public string rawText { get; private set; }
    } 

    /// <summary>
    /// Wraps the whole line as a single piece without splitting it at braces.
    /// </summary>
    private List<DeconstructedTextDesc> DeconstructTextLine(string lineOfText)
    {
        List<DeconstructedTextDesc> result = new List<DeconstructedTextDesc>();
        result.Add(new DeconstructedTextDesc(lineOfText));
        return result;
    }

    void BuildTextMeshesAndSprites(string[] lines)
    {
        List<GameObject> lineObjects = new List<GameObject>();
        Vector2 maxSize = Vector2.zero;

        // Every rebuild destroys the old container with all its line objects and starts a fresh
        // one.
        if (mainContainer != null)
        {
            _lineRects.Clear();
            Destroy(mainContainer.gameObject);
            mainContainer = null;
        }

        if (mainContainer == null)
        {
            CreateMainContainer();
        }

        // Ends up equal to maxSize.x, the width of the widest line.
        float width = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            BaseControlContainer lineContainer = GameObject.Instantiate(this.containerInstance.gameObject).GetComponent<BaseControlContainer>();
            lineContainer.transform.parent = mainContainer.transform;
            lineContainer.transform.localScale = Vector3.one;
            lineContainer.transform.localPosition = Vector3.zero;
            lineContainer.name = "lineContainer_" + i;
            lineContainer.allignType =BaseControlContainer.EAllignType.LEFT_TO_RIGHT;

            mainContainer.AddControlToParent(lineContainer);
            lineContainer.InitControl();

            lineObjects.Add(lineContainer.gameObject);
            Vector2 sizeOfLine = ProcessSingleLine(lineContainer, lines[i]);
            maxSize.x = Mathf.Max(maxSize.x, sizeOfLine.x);
            // Heights add up, so maxSize covers the whole block.
            maxSize.y += sizeOfLine.y;
            if (sizeOfLine.x > width)
            {
                width = sizeOfLine.x;
            }
            _lineRects.Add(sizeOfLine);
        }


        this.bounds = new Bounds(Vector2.zero, maxSize);

        // The main container places lines top to bottom first; the loop below then overrides only
        // x.
        mainContainer.alignedControls = lineObjects.ToArray();
        mainContainer.AlignControls();

        for (int j = 0; j < lines.Length; j++)
        {
            Vector3 newPos = lineObjects[j].transform.localPosition;
            // Left alignment keeps the x that AlignControls gave.
            if (this.Alignment == TextAlignment.Left)
            {
            }
            else if (this.Alignment == TextAlignment.Right)
            {
                // Shifts a line by its gap to the widest line. With widths 120 and 80, the 80-wide
                // line moves to x 40 here and to x 20 when centred.
                newPos.x = width - _lineRects[j].x;
            }
            else if (this.Alignment == TextAlignment.Center)
            {
                newPos.x = (width - _lineRects[j].x) / 2;
            }

            lineObjects[j].transform.localPosition = newPos;
        }

        // Moves the whole block so that the chosen anchor point of the block sits at this object's
        // origin.
        Usefull.SetLocalPosition(mainContainer.gameObject, GetAnchoredPosition(maxSize, anchor));
    }

    public void SetColor(Color newColor)
    {
        this.Color = newColor;
        // Text meshes take the full new colour, while sprites stay white and take only its alpha.
        TextMesh[] textToSet = base.gameObject.GetComponentsInChildren<TextMesh>();
        for (int i = 0; i < textToSet.Length; i++)
        {
            textToSet[i].color = newColor;
        }

        tk2dSprite[] spritesToSet = base.gameObject.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < spritesToSet.Length; i++)
        {
            spritesToSet[i].color = new Color(1, 1, 1, newColor.a);
        }
    }

    /// <summary>
    /// The horizontal offset follows the anch argument and the vertical offset follows the Anchor
    /// field; SetTextInternal keeps the two equal. For a 200 by 60 block, MiddleCenter gives (-100,
    /// 30).
    /// </summary>
    private Vector3 GetAnchoredPosition(Vector2 size, TextAnchor anch)
    {
        Vector3 pos = Vector3.zero;

        switch (anch)
        {
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                pos.x = -size.x / 2;
                break;

            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                pos.x = -size.x;
                break;

            case TextAnchor.UpperLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.LowerLeft:
                pos.x = 0;
                break;
        }

        switch (Anchor)
        {
            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleCenter:
            case TextAnchor.MiddleRight:
                pos.y = size.y / 2;
                break;

            case TextAnchor.UpperLeft:
            case TextAnchor.UpperCenter:
            case TextAnchor.UpperRight:
                pos.y = 0;
                break;

            case TextAnchor.LowerLeft:
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerRight:
                pos.y = size.y;
                break;
        }

        return pos;
    }




    /// <summary>
    /// Cuts a line at braces. Text before a "{" ends there, and a "{" starts a piece that runs
    /// through the next "}". The tail after the last "}" is added at the final character. For "Cost
    /// {coin} 5" this gives "Cost ", "{coin}" and " 5", and an empty line gives no pieces.
    /// </summary>
    private List<DeconstructedTextDesc> GetImageInsetPositions(string lineText)
    {
        int tempPos = 0;

        List<DeconstructedTextDesc> result = new List<DeconstructedTextDesc>();

        for (int i = 0; i < lineText.Length; i++)
        {
            if (lineText[i] == '{')
            {
                if (i - tempPos > 0)
                {
                    result.Add(new DeconstructedTextDesc(lineText.Substring(tempPos, i - tempPos)));
                }
                tempPos = i;
            }
            else if (lineText[i] == '}')
            {
                if (i - tempPos + 1> 0)
                {
                    result.Add(new DeconstructedTextDesc(lineText.Substring(tempPos, i - tempPos + 1)));
                }
                tempPos = i + 1;
            }
            else if (i == lineText.Length - 1)
            {
                if (i - tempPos + 1 > 0)
                {
                    result.Add(new DeconstructedTextDesc(lineText.Substring(tempPos, i - tempPos + 1)));
                }
            }
        }

        return result;
    }

    private Vector2 ProcessSingleLine(BaseControlContainer container, string line)
    {
        List<DeconstructedTextDesc> pieces = GetImageInsetPositions(line);

        // Starting at (1,1) adds one unit to each width and gives an empty line a height of 1.
        Vector2 result = Vector2.one;
        List<GameObject> objects = new List<GameObject>();

        for (int i = 0; i < pieces.Count; i++)
        {
            GameObject element = CreateElement(container, pieces[i]);
            objects.Add(element);

            // CreateElement sets controlSize before it is read here.
            Vector2 size = element.GetComponent<BaseControlExtension>().controlSize;
            result.x += size.x;
            result.y = Mathf.Max(result.y, size.y);
        }

        container.alignedControls = objects.ToArray();
        container.AlignControls();
        // Stores the line's size on its container so the main container can align it.
        container.GetComponent<BaseControlExtension>().controlSize = result;
        return result;
    }

    private GameObject CreateElement(BaseControlContainer container, DeconstructedTextDesc deconstructedTextDesc)
    {
        GameObject result = null;

        // With no collection or an unknown name, the braced piece falls through and shows as plain
        // text.
        if (deconstructedTextDesc.isSprite)
        {
            BaseControl spriteControl = CreateSpriteGameObject(deconstructedTextDesc.rawText);
            if (spriteControl != null)
            {
                spriteControl.transform.parent = container.transform;
                spriteControl.transform.localScale = Vector3.one;
                spriteControl.transform.localPosition = Vector3.zero;

                // The tipIcon sprite takes the text colour and is drawn at double size.
                if (deconstructedTextDesc.rawText == "{tipIcon}")
                {
                    spriteControl.GetComponent<BaseGraphicControl>().SetColor(this.Color, true, true, true);
                    spriteControl.GetComponent<tk2dBaseSprite>().scale = new Vector3(2.0f, 2.0f, 1.0f);
                }

                container.AddControlToParent(spriteControl);
                spriteControl.InitControl();
                
                spriteControl.GetComponent<BaseControlExtension>().controlSize = spriteControl.GetComponent<tk2dBaseSprite>().GetBounds().size;
                
                result = spriteControl.gameObject;
                return result;
            }
        }

        TextFieldExtension tempTextControl = CreateTextMeshGameObject(deconstructedTextDesc.rawText);
        tempTextControl.transform.parent = container.transform;
        tempTextControl.transform.localScale = Vector3.one;
        tempTextControl.transform.localPosition = Vector3.zero;

        container.AddControlToParent(tempTextControl.GetComponent<BaseGraphicControl>());
        tempTextControl.GetComponent<BaseControl>().InitControl();
        // Text pieces are sized from the label's measured width and height.
        tempTextControl.GetComponent<BaseControlExtension>().controlSize = new Vector2(tempTextControl.GetComponent<TextFieldExtension>().GetTextLabelWidth(), tempTextControl.GetComponent<TextFieldExtension>().GetTextLabelHeight());

        result = tempTextControl.gameObject;

        return result;
    }

    private BaseGraphicControl CreateSpriteGameObject(string strText)
    {
        if (spriteColletions == null)
        {
            return null;
        }

        // Strips the outer braces, so "{coin}" looks up "coin"; -1 is passed as the default and
        // tested next.
        int id = spriteColletions.GetSpriteIdByName(strText.Substring(1, strText.Length - 2), -1);
        if (id == -1)
        {
            return null;
        }
        GameObject go = GameObject.Instantiate(this.spriteInstance.gameObject);

        go.SetActive(true);

        go.GetComponent<tk2dBaseSprite>().SetSprite(spriteColletions, id);

        Collider sCollider = go.GetComponent<Collider>();
        if (sCollider != null)
        {
            Object.Destroy(sCollider);
        }

        return go.GetComponent<BaseGraphicControl>();
    }

    private TextFieldExtension CreateTextMeshGameObject(string strText)
    {
        GameObject go = GameObject.Instantiate(this.labelInstance.gameObject);
        TextMesh tm = go.GetComponent<TextMesh>();
        tm.text = strText;
        tm.offsetZ = offsetZ;
        tm.characterSize = CharacterSize;
        tm.lineSpacing = LineSpacing;
        // Each piece is centred on its own position; line layout comes from the containers, not
        // from TextMesh alignment.
        tm.anchor = TextAnchor.MiddleCenter;
        tm.tabSize = tabSize;
        tm.fontSize = FontSize;
        tm.fontStyle = style;
        tm.font = Font;
        tm.color = _baseColor;
        tm.alignment = TextAlignment.Center;

        return tm.GetComponent<TextFieldExtension>();
    }

    /// <summary>
    /// Builds a bare container on a new GameObject, whereas line building above clones
    /// containerInstance.
    /// </summary>
    private BaseControlContainer CreateLineContainer()
    {
        GameObject go = new GameObject();
        BaseControlContainer container = go.AddComponent<BaseControlContainer>();
        return container;
    }
}
