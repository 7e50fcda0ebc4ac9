using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a 3 color gradient on text.
/// Requires an outline font
/// Components of Gradient fonts must be as standard or must extend this file
/// </summary>
public class rcGradientText : MonoBehaviour
{
	/// <summary>
	/// Optional object with a rcGradientText.cs script, such as a drop shadow.
	/// Matches this objects TextMesh
	/// </summary>
	public GameObject shadowPrefab;
	/// <summary>
	/// Instead of wrapping, shrinks text to fit in rect
	/// Required because University app doesn't handle multiline text Y shift correctly
	/// </summary>
	public bool shrinkInsteadOfWrap;
	/// <summary>
	/// Original texture
	/// </summary>
	private Texture2D origTexture;
	/// <summary>
	/// Original shadow offset
	/// </summary>
	private Vector3 origShadowOffset;
	/// <summary>
	/// Original shadow scale
	/// </summary>
	private Vector2 origShadowScale;
	/// <summary>
	/// Placed as a child of this object
	/// ShadowPrefab instance
	/// </summary>
	private GameObject backgroundText;
	/// <summary>
	/// Maximum line width in world units that WrapText and ShrinkToFit keep to. Zero or below turns
	/// both off, and ReplaceWords sets it to 0 while it clones this object so the copies don't wrap
	/// again.
	/// </summary>
	public float wrapWidth = -1;
	/// <summary>
	/// The text object
	/// </summary>
	private TextMesh textMesh;
	public Vector3 shadowOffset = new Vector3(0, 0, 0.05f);
	public Vector2 shadowScale = new Vector2(1, 1);
	private TextMesh shadowTextMesh;
	private Color textColor;
	private Color shadowColor;
	public float slant;
	float numTextLines = 1;
	/// <summary>
	/// Calculated on Awake
	/// </summary>
	float originalTextSize = -1;
	public bool InitVisible = true;
	string delayedSetText;
	public bool CanBeOutlined;
	/// <summary>
	/// Store instantiated font tetures
	/// </summary>
	static Dictionary<Texture, Texture> outlineTextures = new Dictionary<Texture, Texture>();
	/// <summary>
	/// Used both to find keywords and to cut lines into words in MeasureText. That is why keyword
	/// lookups have to cope with punctuation stuck to a word.
	/// </summary>
	static char[] wordSeparators = { ' ', '\n', '\t' };
	void Awake()
	{
		textMesh = gameObject.GetComponent<TextMesh>();
		//mesh attributes is only reliable at this point, except on mobile
		if (textMesh != null)
		{
			numTextLines = GetTextLineCount(textMesh.text);
		}
		if( shadowPrefab != null)
		{
			// Create a text mesh background to simulate a drop shadow.
			// instantiate the shadow prefab
			backgroundText = (GameObject)Instantiate(shadowPrefab, transform.position, transform.rotation);
			backgroundText.transform.parent = transform;
			backgroundText.transform.localScale = new Vector3(1,1,1);
			backgroundText.gameObject.layer = gameObject.layer;
			// The text's render queue goes up by 10 and the shadow's sits one below it, so the
			// shadow always draws first and the text lands on top. Changing sharedMaterial changes
			// the queue for every object that shares that material.
			if (renderer.sharedMaterial)
			{
				//bring to front
				renderer.sharedMaterial.renderQueue +=10;
				//this must also be done in code becase the containing object is on a different layer
				backgroundText.renderer.material.renderQueue = renderer.sharedMaterial.renderQueue-1;
			}
			shadowTextMesh = backgroundText.GetComponent<TextMesh>();
			//copy TextMesh
			CopyTextMesh(ref shadowTextMesh, textMesh);
			// The shadow takes the same slant and line count so its gradient lines up with the
			// main text's.
			rcGradientText gradientText = backgroundText.GetComponent<rcGradientText>();
			if (gradientText != null)
			{
				gradientText.slant = slant;
				gradientText.numTextLines = numTextLines;
			}
		}
		
		if (renderer.sharedMaterial)
		{
			origTexture = renderer.sharedMaterial.mainTexture as Texture2D;
		}
		
		origShadowOffset = shadowOffset;
		origShadowScale = shadowScale;
		
		if (CanBeOutlined)
		{
			InitOutline();
			SetOutline(true);
		}
		// Colours are only read outside the editor, because renderer.material there would make a
		// per-object copy of the material. In the editor they stay at default (clear) until
		// SetColor or SetShadowColor runs, and Fade falls back on them.
		if (textMesh != null && !Application.isEditor)
		{
			textColor = textMesh.renderer.material.color;
		}
		if (shadowTextMesh != null && !Application.isEditor)
		{
			shadowColor = shadowTextMesh.renderer.material.color;
		}
		if(textMesh != null)
		{
			// Kept as the unscaled size so each SetText can restore it before ShrinkToFit scales
			// it again. Without this, repeated shrinks would build on each other.
			originalTextSize = textMesh.characterSize;
		}
		// This assumes a TextMesh is present, because SetText goes on to read textMesh.text.
		EnableRenderers(InitVisible);
		// setText will resize characterSize if shrinkToFit
		SetText(textMesh.text);
	}

    void InitOutline()
    {
        Texture2D fontTexture = renderer.sharedMaterial.mainTexture as Texture2D;
        if (fontTexture != null && !outlineTextures.ContainsKey(fontTexture))
        {
            Texture2D outline = null;
            if (textMesh != null)
            {
                // A prebuilt outline asset is looked for first, as "Fonts/<fontname>_Outline"
                // under Resources. Only when that is missing is one built pixel by pixel, which is
                // slow.
                string pathName = "Fonts/" + textMesh.font.name + "_Outline";
                outline = Resources.Load(pathName) as Texture2D;
            }
            if (outline == null)
            {
                // outline does not exist as an asset
                rcLogger.LogError("Error Performance Warning: Creating outline texture at runtime!", rcLogger.LogFilters.all);
                rcLogger.LogError("Generate outline font for: " + textMesh.font.name
					             + " - Use drop down menu \"PrivoLor/Font/Save Outline Text\"", rcLogger.LogFilters.all);
                outline = MakeOutline(fontTexture);
            }
            outlineTextures.Add(fontTexture, outline);
        }
    }

    public void SetOutline(bool bOutline)
    {
		if (bOutline)
		{
			Texture2D fontTexture = renderer.sharedMaterial.mainTexture as Texture2D;
			if (fontTexture != null)
			{
				// If this font was never registered by InitOutline, nothing happens and the shadow
				// offset and scale stay as they are.
				if (!outlineTextures.ContainsKey(fontTexture))
				{
					//not outlined
					return;
				}
				renderer.material.mainTexture = outlineTextures[fontTexture];
				// While outlined, the shadow sits straight under the text at the same scale, so
				// only the outline texture shows the edge. SetOutline(false) puts back the offset
				// and scale saved in Awake.
				shadowOffset = Vector3.zero;
				shadowScale = Vector2.one;
			}
		}
		else
		{
			renderer.material.mainTexture = origTexture;
			shadowOffset = origShadowOffset;
			shadowScale = origShadowScale;
		}
    }
	
	/// <summary>
	/// Combine two colors. Outline text mesh is 2 different objects as it'll pick one colour or the other, never anything inbetween.
	/// </summary>
	public void SetColor(Color color)
	{
		textColor = color;
		textMesh.renderer.material.color = color;
	}
	
	/// <summary>
	/// Set the color of the children gradient shadow text object color
	/// </summary>
	public void SetShadowColor(Color color)
	{
		shadowColor = color;
		if (shadowTextMesh != null)
		{
			shadowTextMesh.renderer.material.color = color;
		}
	}
	
	/// <summary>
	/// Copy the TextMesh
	/// </summary>
	void CopyTextMesh (ref TextMesh dst, TextMesh src)
	{
		dst.alignment = src.alignment;
		dst.anchor = src.anchor;
		dst.characterSize = src.characterSize;
		dst.font = src.font;
		dst.fontSize = src.fontSize;
		dst.lineSpacing = src.lineSpacing;
		dst.offsetZ = src.offsetZ;
		dst.tabSize = src.tabSize;
		dst.text = src.text;
	}

    void Update()
    {
		// this material has the shader attached to it gives gradient thats relative to text size
		renderer.material.SetFloat("_MinY", renderer.bounds.min.y);
		renderer.material.SetFloat("_MaxY", renderer.bounds.max.y);
		renderer.material.SetFloat("_Slant", slant);
		//hack so maxY doesn't reach the edge of the second line exactly
		float numLinesOffset = 0.05f;
		// Example: for 2 lines the shader gets 1.95, which keeps the top of the gradient just
		// short of the second line's edge.
		renderer.material.SetFloat("_NumLines", numTextLines-numLinesOffset);
		if (backgroundText != null)
		{
			// The shadow offset is applied along the object's own axes, so it turns with the text.
			// Here z pushes the shadow behind.
			Vector3 pos = transform.position;
			pos += shadowOffset.z * transform.forward;
			pos += shadowOffset.x * transform.right;
			pos += shadowOffset.y * transform.up;
			backgroundText.transform.position = pos;
				backgroundText.transform.localScale = new Vector3(shadowScale.x,shadowScale.y,1);
		}		
		// delayed init
		if (gameObject.activeInHierarchy && delayedSetText != null)
		{
			SetText(delayedSetText);
			delayedSetText = null;
		}
    }
	
	/// <summary>
	/// Tries really hard to find the TextMesh directly
	/// Due to delayed init, does not rely on an object script
	/// </summary>
	public void Fade(TextMesh text, float alpha, Color color)
	{
		if (text != null)
		{
			color.a = alpha;
			text.renderer.material.color = color;
		}
	}
	
	/// <summary>
	/// Fades the TextMesh and its shadowTextMesh
	/// </summary>
	public void Fade(float alpha)
	{
		Fade(textMesh, alpha, textColor);
		Fade(shadowTextMesh, alpha, shadowColor);
	}
	
	/// <summary>
	/// Sets Text either as TextMesh text or shadowText
	/// </summary>
	public void SetText(string text)
	{
		// if not active, don't crash
		// The second this object is made active, it'll apply any changes again
		if (!gameObject.activeInHierarchy)
		{
			delayedSetText = text;
			return;
		}
		if ((Application.isPlaying == false) && (textMesh == null))
		{
			textMesh = gameObject.GetComponent<TextMesh>();			
		}
		
		if(replacementWords!=null)
		{
			// Destroy all replacement objects
			DestroyImmediate(replacementWords);
			replacementWords = null;
		}
		// must do this before shrinktofit
		if(originalTextSize != -1)
		{
			textMesh.characterSize = originalTextSize;
			if (shadowTextMesh)
			{
				shadowTextMesh.characterSize = originalTextSize;
			}
		}
		
		bool containsWords = ContainsKeywords(text);
		
		// When keywords are present, the text is split into separate per-word objects, and the
		// shadow is destroyed for good because the clones can't share one. After this, later
		// plain-text calls have no shadow object left.
		if(containsWords && Application.isPlaying)
		{
			// have to affects only the 2 objects, so call on them directly
			
			// destroy shadow
			if(backgroundText != null)
			{
				DestroyImmediate(backgroundText);
				backgroundText = null;
			}
			
			if(wrapWidth > 0)
			{
				if (shrinkInsteadOfWrap)
				{
					ShrinkToFit(text);
				}
				else
				{
					text = WrapText(text);
				}
			}
			// Through the instance overload, so only this mesh changes. MeasureText then reads the
			// wrapped text and ReplaceWords finishes by clearing it.
			ResetText(text);

			// must do this always to get all data
            MeasureText();
            ReplaceWords();
		}
		else
		{
			// sets text on the main gradient itself & recurses over to the shadow
			if(wrapWidth > 0)
			{
				if (shrinkInsteadOfWrap)
				{
					ShrinkToFit(text);
				}
				else
				{
					text = WrapText(text);
				}
			}
			if (textMesh != null)
			{
				ResetText(text, textMesh);
			}
			// recurse to shadow;
			if (shadowTextMesh != null)
			{
				ResetText(text, shadowTextMesh);
			}
		}
	}
	
	/// <summary>
	/// Gets the TextMesh's rcGradientText script if it has one, and resets text through that script,
	///  otherwise resets text through the TextMesh
	/// </summary>
	static void ResetText(string text, TextMesh mesh)
	{
		// Doing this so that setting the text on the shadowPrefab does not call SetText, just ResetText.
		rcGradientText gt = mesh.GetComponent<rcGradientText>();
		if (gt != null)
		{
			gt.ResetText(text);
		}
		else
		{
			mesh.text = text;
		}
	}
	
	/// <summary>
	/// For internal use solitary, DO NOT CALL, otherwise may recurse to ShadowTextMesh
	/// Set the live text mesh, saves some stuff first
	/// </summary>
	void ResetText(string text)
	{
		if (textMesh != null)
		{
			numTextLines = GetTextLineCount(text);
			textMesh.text = text;
		}
	}
	
	public void SetEnabled(bool enable)
	{
		enabled = enable;
		if (shadowTextMesh != null)
		{
			shadowTextMesh.gameObject.GetComponent<rcGradientText>().enabled = enable;
		}
	}
	
	public void EnableRenderers(bool enable)
	{
		if (textMesh != null)
		{
			textMesh.renderer.enabled = enable;
		}
		if (shadowTextMesh != null)
        {
            shadowTextMesh.renderer.enabled = enable;
        }
    }
    
    public static Texture2D MakeOutline(Texture2D fontPage)
    {
        Texture2D outline = null;
        if (fontPage != null)
        {
            outline = new Texture2D(fontPage.width,fontPage.height,TextureFormat.Alpha8, false);
            for (int y = 0; y < fontPage.height; y++)
            {
                for (int x = 0; x < fontPage.width; x++)
                {
                    // Despite the name, this takes the smallest alpha in the 3x3 neighbourhood
                    // (kernelSize 1). The sigma value has no effect on the result.
                    Color blurColor = BlurColor(x, y, 1, 2.5f, fontPage);
                    outline.SetPixel(x, y, blurColor);
                }
            }
            outline.Apply();
        }
        return outline;
    }


    public static Color BlurColor(int x, int y, int kernelSize, float sigma, Texture2D texture)
    {
        
        float sigmaSquared = sigma * sigma;
        
        // Apply the kernel to each pixel
        Color convolutedColor = new Color(0, 0, 0, 0);
        // blur affects alpha only
        Color minColor = Color.black;
        minColor.a = float.MaxValue;
        
        for (int ky = -kernelSize; ky <= kernelSize; ky++)
        {
            int k_y = y + ky;
            if ((k_y < 0) || (k_y >= texture.height))
            {
                continue;
            }
            for (int kx = -kernelSize; kx <= kernelSize; kx++)
            {
                int k_x = x + kx;
                if ((k_x < 0) || (k_x >= texture.width))
                {
                    continue;
                }
                // convolute
                Color orig = texture.GetPixel(k_x, k_y);
                if (orig.a < minColor.a)
                {
                    minColor.a = orig.a;
                }
                // This Gaussian sum is worked out but never returned.
                float c = Mathf.Exp(-((kx * kx) + (ky * ky)) / (2.0f * sigmaSquared)) / (2 * Mathf.PI * sigmaSquared);
                convolutedColor += orig * c;
            }
        }
        return minColor;
    }
    
    /// <summary>
    /// Removes outlined fonts from the dictionary
    /// </summary>
    public static void RemoveOutlinedFonts()
    {
        outlineTextures.Clear();
    }
	
	/// <summary>
	/// Gets the number of lines in the text
	/// </summary>
	static int GetTextLineCount(string text)
	{
		if (text == null)
		{
			return 0;
		}
		// An empty string still counts as one line. Only null gives 0. Example: "a\nb\n" gives 3.
		int count = 1;
		foreach(char c in text)
		{
			if (c=='\n')
			{
				count++;
			}
		}
		return count;
	}

    /// <summary>
    /// Keywords in a .txt file to convert to icons
    /// </summary>
    static List<string> keywords;
    /// <summary>
    /// Load keywords
    /// </summary>
    static void InitKeywords()
    {
        // only load once
        TextAsset ta = (TextAsset)Resources.Load("Strings/Keywords", typeof(TextAsset)) as TextAsset;
        // If the Keywords file is missing, keywords stays null, so every ContainsKeywords call
        // tries to load it again.
        if (ta != null)
        {
            string txt = ta.text;
            string[] lines = txt.Split(new char[] { '\n' });
            keywords = new List<string>();
            keywordIcons = new Dictionary<string, GameObject>();
            foreach (string l in lines)
            {
                string line = l.Trim();
                string lower = line.ToLower();
                if (string.IsNullOrEmpty(lower))
                {
                    continue;
                }
                keywords.Add(lower);
                // Icon keywords are looked up by lower case, but the prefab path uses the original
                // casing of the trimmed line.
                if (lower.StartsWith("icon_"))
                {
                    keywordIcons[lower] = Resources.Load("Keyword_Icons/" + line) as GameObject;
                }
                else
                {
                    // add a few extra bits with no space before and punctuation afterwards, but also with variants with spaces
                    // as we split on white space, so must inclide punctuation
                    keywords.Add(lower + ".");
                    keywords.Add(lower + ",");
                    keywords.Add(lower + "!");
                    //stupid keyboards
                    keywords.Add("°" + lower);
                    keywords.Add("°" + lower + ".");
                    keywords.Add("°" + lower + ",");
                    keywords.Add("°" + lower + "!");
                }
            }
        }
    }
    /// <summary>
    /// Does this text contain any of the keywords?
    /// </summary>
    static bool ContainsKeywords(string text)
    {
        if (keywords == null)
        {
            InitKeywords();
        }
        bool bContains = false;
        if (keywords != null)
        {
            string[] words = text.Split( wordSeparators );
            foreach (string word in words)
            {
                if (keywords.Contains(word.Trim().ToLower()))
                {
                    bContains = true;
                    break;
                }
            }
        }
        return bContains;
    }
    /// <summary>
    /// Splits a string into words
    /// retains \n characters as seperate words
    /// </summary>
    private string[] SmartSplit(string text)
    {
        if (text == null)
        {
            return null;
        }
        // split the words on the screen
		List<string> words = new List<string>();
		char[] separator = { ' ' };
		char[] lineFeedSeparator = { '\n' };
		string[] spaceWords = text.Split( separator );
		foreach( string spaceWord in spaceWords )
		{
			if (spaceWord.Contains("\n"))
			{
				// split any \n characters out
                // if the last character in the string is a \n then the split returns an empty string at the end we don't want
				string core = spaceWord.StartsWith("\n") ? spaceWord.Substring(1) : spaceWord;
				if (spaceWord.Length > 1 && core.EndsWith("\n")) core = core.Substring(0, core.Length-1);
				string[] lineFeeds = core.Split( lineFeedSeparator, StringSplitOptions.None );
                // put it back in
                if (spaceWord.StartsWith("\n"))
                {
                    words.Add("\n");
                }
                int i = 0;
				foreach (string feedWord in lineFeeds)
				{
                    if (feedWord.Length > 0)
                    {
					    words.Add(feedWord);
                    }
					if (i++ < lineFeeds.Length-1)
					{
					    words.Add("\n");
                    }
				}
                if (spaceWord.Length > 1 && spaceWord.EndsWith("\n"))
                {
                    words.Add("\n");
                }
			}
			else
			{
				words.Add(spaceWord);
			}
		}
		return words.ToArray();
    }

    /// <summary>
    /// Used when wordWrap is too exprnsive and we need to fit the words in a rect,
    /// It doesn't do any wrapping but instead just makes the text smaller if necessary
    /// It uses the absolute width of the text.
    /// </summary>
    /// <param name="text"></param>
    private void ShrinkToFit(string text)
    {
        if (!Application.isPlaying)
        {
            // don't act when in the editor
            return;
        }
        // UI only so don't worry about shadows or replacement words
        string oldText = textMesh.text;

        float maxWidth = 0;
        float width = 0;
        string[] words = SmartSplit(text);
        if (words != null)
        {
            for (int i=0; i<words.Length; ++i)
            {
                string word = words[i];
                if (word.Equals("\n"))
                {
                    // Width is added up per line with no space widths counted. The widest line
                    // sets the shrink.
                    width = 0;
                    continue;
                }
                float lineWidth = MeasureWidth(word);
                width += lineWidth;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }
        }
        textMesh.text = text;
        if (maxWidth > wrapWidth)
        {
            // Example: original size 1, wrapWidth 4 and widest line 5 give a characterSize of 0.8.
            // The shadow is scaled by the same ratio.
            textMesh.characterSize = originalTextSize * wrapWidth / maxWidth;
            if (shadowTextMesh)
            {
                // keep same thickness
                shadowTextMesh.characterSize *= wrapWidth / maxWidth;
            }
        }
        textMesh.text = oldText;
    }
	
	/// <summary>
	/// Wrap wordWrap
	/// Don't use TextMesh's built in wordwrap, because it gets weird,
	/// it was wider when next to the edge of the screen!
	/// </summary>
	private string WrapText (string text)
	{
		// assume the shadow will just work out to wrap, so don't bother trying to call this on it
        Vector3 charSize = MeasureChar(" ");
		string wrappedText = string.Empty;
		float lineWidth = 0;
		// split the words on the screen
		string[] words = SmartSplit(text);
		for (int i=0; i<words.Length; ++i) 
		{
			string word = words[i];
			bool isLastWord = (i == words.Length-1);
			float prevLineWidth = lineWidth;
			if(word.Equals("\n"))
			{
                lineWidth = 0;
                wrappedText += word;
                continue;
			}
			float wordWidth = MeasureWidth(word);
			lineWidth += wordWidth;
			//problem if single words go over the max, can't wrap out of that, leave it as is
			if (lineWidth > wrapWidth) 
			{
				// A single word wider than the limit is never broken. It gets a line to itself,
				// followed by a newline.
				if (prevLineWidth == 0) 
				{
					// single words
					lineWidth = 0;
					// preseve \n in the word
					wrappedText += word + "\n";
				} 
				else 
				{
					// new line with this extra word
					lineWidth = wordWidth;
					wrappedText += "\n" + word;
					// no \n on the end
					if (!isLastWord) 
					{
						wrappedText += " ";
						lineWidth += charSize.x;
					}
				}
			}
			else
			{
				wrappedText += word;
				// no \n on the end
				if (!isLastWord) 
				{
					wrappedText += " ";
					lineWidth += charSize.x;
				}
			}
		}
		return wrappedText;
	}
	
	private class WordInfo
	{
		public string word;
		public Bounds bounds;
	}
	private class LineInfo
	{
		public Bounds bounds;
		public List<WordInfo> wordsInfo;
	}
	
    // internal for debug and rendering
    LineInfo[] linesInfo;
	
    /// <summary>
	/// Measures the text and generates rects around the all the words.
	/// Even measures an entire embedded image as a single 'word'
	/// </summary>
	void MeasureText ()
	{
		string text = textMesh.text;
		// Read before MeasureChar and MeasureWidth change the mesh text. The top of the full text
		// is where the first line starts.
		Bounds rect = renderer.bounds;
		
        Vector3 charSize = MeasureChar(" ");
		string[] lines = text.Split( new char[] { '\n' } );
		float widest = -1;

        linesInfo = new LineInfo[lines.Length];
        int i = 0;
        foreach (string line in lines)
		{
			Vector3 orig = Vector3.zero;
			//size of a space, hopefully
			orig.x = 0;
            // correct if rect goes below text mesh's origin, because we have to put it all on, calculate the height of all the lines added together.
			orig.y = rect.max.y - (i+1)*charSize.y;
			orig.z = transform.position.z;
			
			Vector3 origin = orig;
			Vector3 end = orig;
			end.y += charSize.y;
            LineInfo lineInfo = new LineInfo();
            lineInfo.wordsInfo = new List<WordInfo>();
			string[] words = line.Split( wordSeparators );
			foreach( string word in words )
			{
				float width = MeasureWidth(word);
				// just top right is used in Unity Rect's'
				end.x = orig.x + width;
                WordInfo wordInfo = new WordInfo();
                wordInfo.bounds = new Bounds();
				wordInfo.word = word;
				wordInfo.bounds.SetMinMax(orig, end);
				lineInfo.wordsInfo.Add(wordInfo);
				orig.x = end.x + charSize.x;
			}
            lineInfo.bounds.SetMinMax(origin, end);
			linesInfo[i++] = lineInfo;
			float currWidth = end.x - origin.x;
			if (currWidth > widest)
			{
				widest = currWidth;
			}
		}
		// get the bounds as a whole
		float originX = transform.position.x;
		// Lines are measured from x=0 and then shifted into world space using the anchor, and then
		// again within the widest line using the alignment. Left anchors leave originX at the
		// object's position.
		switch (textMesh.anchor)
		{
		case TextAnchor.MiddleCenter:
		case TextAnchor.LowerCenter:
		case TextAnchor.UpperCenter:
			originX -= 0.5f*widest;
			break;
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
		case TextAnchor.UpperRight:
			originX -= widest;
			break;
		}
		foreach (LineInfo lineInfo in linesInfo)
		{
			Vector3 shift = new Vector3(0,0,0);
			if (textMesh.alignment == TextAlignment.Left)
			{
				shift.x = originX;
			}
			if (textMesh.alignment == TextAlignment.Center)
			{
				shift.x = originX + 0.5f*(widest-lineInfo.bounds.size.x);
			}
			else if (textMesh.alignment == TextAlignment.Right)
			{
				shift.x = originX + (widest-lineInfo.bounds.size.x);
			}
			lineInfo.bounds.center += shift;
			foreach (WordInfo wordInfo in lineInfo.wordsInfo)
			{
				wordInfo.bounds.center += shift;
			}
		}
		// set the text back again!!!!!
		textMesh.text = text;
    }
	
	/// <summary>
	/// Measure width of word, but where the word is actually an image's name
	/// </summary>
	private float MeasureWidth (string word)
	{
		float width = -1;
        string lower = word.ToLower();
        // An icon's width is taken from its prefab's local x scale. If the prefab is missing, -1
        // is returned.
        if (lower.StartsWith("icon_") && keywords.Contains(lower))
		{
			// don't actually need to replace this here
			// have to de Vrify it exists or Unity console errors occur
            GameObject go = keywordIcons[lower];
			if (go != null)
			{
				// assume the width is x
				width = go.transform.localScale.x;
			}
			else
			{
				rcLogger.Log("Warning: Missing Icon Prefab for keyword " + word, rcLogger.LogFilters.all);
			}
		}
		else
		{
			textMesh.text = word;
			width = renderer.bounds.size.x;
		}
		return width;
	}
	
	/// <summary>
	/// Hack: measures char size, but empty may just return zero
	/// calculates the smallest amount of space you don't see
	/// </summary>
	private Vector3 MeasureChar (string ch)
	{
		Vector3 s = Vector3.zero;
		if (ch.Trim().Length > 0)
		{
			textMesh.text = ch;
			s = renderer.bounds.size;
		}
		else
		{
			// hack
			textMesh.text = "A A";
			Vector3 d = renderer.bounds.size;
			textMesh.text = "AA";
			Vector3 c = renderer.bounds.size;
			s = new Vector3( d.x-c.x, c.y); 
		}
		return s;
	}
	
	/// <summary>
	/// replace word with icons that can be shrunk to fit
	/// </summary>
	private void ReplaceWords()
	{
		TextAlignment origTextAlignment = textMesh.alignment;
		TextAnchor origTextAnchor = textMesh.anchor;
		// avoid infinite recursion
		rcString rs = GetComponent<rcString>();
		if (rs != null)
		{
			// Key is cleared before the clones are made, so each clone doesn't look up its string
			// again and call SetText over and over.
			rs.Key = "ID_NONE";
		}
		// size of a space
		Vector3 spaceSize = MeasureChar(" ");
		Vector3 underSize = MeasureChar("_");
		//need to use this calc until mesh kerning bug is fixed
		int spaceCount = (int)(underSize.x/spaceSize.x);
		
		//100... couldn't be causied by font file but only text mesh attribs, and only by having
		//line feeds on the text that's actually in the mesh when going multiline
		
		// create a set of game objects and position them next to the text
		//downside if there is only 1 replacement word this will have a redundant  parent
		string spaceStr=string.Empty;
		for(int i=0;i<spaceCount;i++)
		{
			spaceStr+=" ";
		}
		
		replacementWords = new GameObject(gameObject.name+"_Words");
		// The words' parent is this object's parent, not this object, so the cleared source text
		// doesn't hide or scale them. SetText destroys the parent again on the next call.
		replacementWords.transform.parent =  transform.parent;
        replacementWords.transform.position = transform.position;
		
		float origSlant = slant;
		float origWrapWidth = wrapWidth;
		wrapWidth = 0;
		foreach( LineInfo lineInfo in linesInfo )
		{
			foreach( WordInfo wordInfo in lineInfo.wordsInfo )
			{
				string word = wordInfo.word.Trim();
                string lower = word.ToLower();
		
				// scale by how far we're through
				slant = origSlant;
                // don't bother rendering empty words
                if (word.Length > 0)
                {
                    // actual underscore never has spaces round it, so add em in if there is one
                    bool isIcon = false;
                    if (keywords.Contains(lower))
                    {
                        if (lower.StartsWith("icon_"))
                        {
                            isIcon = true;
                        }
                        else
                        {
                            slant = 0.4f * underSize.x;
                            word = word.Replace("_", spaceStr);
                        }
                    }
                    // HACK
                    GameObject text = null;
                    if (!isIcon)
                    {
                        textMesh.text = word;
                        // left aligned
                        textMesh.alignment = TextAlignment.Left;
                        // lower left
                        textMesh.anchor = TextAnchor.LowerLeft;
                        // Each word is made as a full copy of this object, and the Awake of the
                        // copy runs while the text is still the single word. wrapWidth is 0 at
                        // this point so the copy doesn't wrap again.
                        text = Instantiate(gameObject, wordInfo.bounds.min, transform.rotation) as GameObject;
                    }
                    else
                    {
                        GameObject g = keywordIcons[lower];
                        if (g != null)
                        {
                            text = Instantiate(g, wordInfo.bounds.min, transform.rotation) as GameObject;
                        }
                        else
                        {
                            rcLogger.Log("Warning: Missing Icon Prefab for keyword " + word, rcLogger.LogFilters.all);
                        }
                    }
                    if (text != null)
                    {
                        text.name = wordInfo.word;
                        // remove this as its handled in the parent
                        text.transform.parent =  replacementWords.transform;
                    }
                }
			}
		}
		wrapWidth = origWrapWidth;
		slant = origSlant;
		// replace the shadow versions
		textMesh.text = string.Empty;
		textMesh.alignment = origTextAlignment;
		textMesh.anchor = origTextAnchor;
    }
	GameObject replacementWords;
	static Dictionary<string, GameObject> keywordIcons;
    public void OnDrawGizmosSelected()
    {
        // Necessary because this shows up in when cameras with different culling masks are active, don't want to see them in the sceneview too
        // hacky but safe
        bool inRenderTexture = (Camera.current != null && (~Camera.current.cullingMask & (1 << gameObject.layer)) != 0);
        if (!inRenderTexture)
        {
            DrawBounds();
            DrawWrapBounds();
        }
    }

    private void DrawBounds()
    {
        DrawBounds(renderer.bounds, Color.red);
        if (linesInfo != null)
        {
            foreach (LineInfo lineInfo in linesInfo)
            {
                foreach (WordInfo wordInfo in lineInfo.wordsInfo)
                {
                    DrawBounds(wordInfo.bounds, Color.blue);
                }
                DrawBounds(lineInfo.bounds, Color.green);
            }
        }
    }

    private void DrawBounds(Bounds bounds, Color color)
    {
        Vector3 origin = new Vector3(bounds.min.x, bounds.max.y, transform.position.z);
        Vector3 end = new Vector3(bounds.max.x, bounds.max.y, transform.position.z);
        Vector3 end2 = new Vector3(bounds.min.x, bounds.min.y, transform.position.z);
        Vector3 end3 = new Vector3(bounds.max.x, bounds.min.y, transform.position.z);
        Gizmos.color = color;
        Gizmos.DrawLine(origin, end);
        Gizmos.DrawLine(end, end3);
        Gizmos.DrawLine(end3, end2);
        Gizmos.DrawLine(end2, origin);
    }
    public void DrawWrapBounds()
    {
        // show where limit is
        if (wrapWidth > 0 && textMesh && textMesh.text.Length > 0)
        {
            // NOT UP TO DATE WITH THE OVERALL RENDERER.BOUNDS PROPERTIES
            Bounds scrBounds = renderer.bounds;
            switch (textMesh.alignment)
            {
                case (TextAlignment.Center):
                    scrBounds.size = new Vector3(wrapWidth, scrBounds.size.y, scrBounds.size.z);
                    break;
                case (TextAlignment.Left):
                    scrBounds.max = new Vector3(scrBounds.min.x + wrapWidth, scrBounds.max.y, scrBounds.max.z);
                    break;
                case (TextAlignment.Right):
                    scrBounds.min = new Vector3(scrBounds.max.x - wrapWidth, scrBounds.min.y, scrBounds.min.z);
                    break;
            }
            DrawBounds(scrBounds, Color.magenta);
        }
    }
}
