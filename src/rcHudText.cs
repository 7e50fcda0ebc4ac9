using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class rcHudText : rcHudElement
{
	/// <summary>
	/// Width in world units as measured from renderer bounds. Zero or negative turns off both
	/// wrapping and shrinking.
	/// </summary>
	public float WrapWidth = -1;
	public bool ShrinkInsteadOfWrap = false;
	private TextMesh textMesh = null;
	private float shrinkToFitScale = 1;
    /// <summary>
    /// A pending string waiting for LateUpdate. hasNewText marks whether one is pending.
    /// </summary>
    private string newText = string.Empty;
    private bool hasNewText = false;
	/// <summary>
	/// The sharedMaterial the CJK font was last applied to. Update compares against it to notice
	/// when the renderer's material has been swapped.
	/// </summary>
	private Material material;
	

	protected override void AwakeVirtual()
	{
		base.AwakeVirtual();
		textMesh = this.gameObject.GetComponent<TextMesh>();
		// Only during play, so that edit mode never rewrites the font or texture on the shared
		// asset.
		if(Application.isPlaying && rcStringMgr.CJKFont != null)
		{
			textMesh.font = rcStringMgr.CJKFont;
			Texture t = rcStringMgr.CJKFont.material.mainTexture;
			// This writes to the shared material, so every text using the same material picks up
			// the CJK glyph texture.
			renderer.sharedMaterial.mainTexture = t;
			material = renderer.sharedMaterial;
		}
	}

	protected override void StartVirtual()
	{
		base.StartVirtual();

		if(hudCam == null)
		{
			GameObject go = GameObject.Find("HudOrthoCamera");
			if(go != null)
			{
				hudCam = go.camera;
			}
		}
		if(hudCam != null)
		{
			SetLocalScale(hudCam);
		}

        // apply fade
        if (rcHudScale.applyFadeChav && renderer.sharedMaterial.shader.name == "Snowman/TextShaderWithFade")
        {
            // renderer.material gives this element its own copy, so the fade values are set per
            // instance.
            Material mat = renderer.material;
            float fadeInStart = 0.22f;
            float fadeInEnd = 0.23f;
            float fadeOutStart = 0.7f;
            float fadeOutEnd = 0.8f;

            // Example: at scrH 1080, extraHeight is (1080-768)/2 = 156. Fade-in start becomes
            // (0.22*768+156)/1080 ≈ 0.301, which keeps the fade band at the same pixel position as
            // on a 768-pixel-high screen.
            float scrH = Screen.height;

            // Only at Normal HUD size on screens taller than 768. Otherwise the shader's own fade values are
            // left in place.
            if ((rcHudScale.useHUDSize == rcHudScale.HUDSize.Normal) &&	// for chavtv HUD size
                (scrH > 768f) && rcHudScale.applyFadeChav)
            {
                
                float extraHeight = (scrH - 768f) / 2;

                // fade in
                float fadeInStartFixed = fadeInStart * 768f;

                float fadeInEndFixed = fadeInEnd * 768f;

                float fadeInStartConst = fadeInStartFixed + extraHeight;

                float fadeInEndConst = fadeInEndFixed + extraHeight;

                mat.SetFloat("_FadeinStart", fadeInStartConst / scrH);
                mat.SetFloat("_FadeinEnd", fadeInEndConst / scrH);

                // fade out
                float fadeOutStartFixed = fadeOutStart * 768f;

                float fadeOutEndFixed = fadeOutEnd * 768f;

                float fadeOutStartConst = fadeOutStartFixed + extraHeight;

                float fadeOutEndConst = fadeOutEndFixed + extraHeight;

                mat.SetFloat("_FadeoutStart", fadeOutStartConst / scrH);
                mat.SetFloat("_FadeoutEnd", fadeOutEndConst / scrH);
            }
        }
	}

	protected override void UpdateVirtual()
	{
		base.UpdateVirtual();
		// font can change
		if(Application.isPlaying && rcStringMgr.CJKFont != null && material != renderer.sharedMaterial)
		{
			textMesh.font = rcStringMgr.CJKFont;
			Texture t = rcStringMgr.CJKFont.material.mainTexture;
			renderer.sharedMaterial.mainTexture = t;
			material = renderer.sharedMaterial;
		}
	}

	protected override void LateUpdateVirtual()
	{
		base.LateUpdateVirtual();
        // Applying text here keeps all the bounds measuring in one place per frame, after the
        // other updates have run.
        if (hasNewText)
        {
            hasNewText = false;
            ActuallySetText(newText);
            newText = string.Empty;
        }
	}

	protected override void PostUpdate(Camera camera)
	{
		base.PostUpdate(camera);
		SetLocalScale(camera);
	}
	
	/// <summary>
	/// Keeps glyphs at a fixed pixel size. The scale is proportional to orthographicSize divided by
	/// pixelHeight, multiplied by the shrink factor. Z stays thin so the mesh stays flat.
	/// </summary>
	private void SetLocalScale(Camera camera)
	{
		float mulFactor = CalculateOrthographicMultiplier();
		float factor = camera.orthographicSize * mulFactor / camera.pixelHeight;
		transform.localScale = new Vector3(factor * 10 * shrinkToFitScale, factor * 10 * shrinkToFitScale, factor * 0.1f);
	}

    /// <summary>
    /// The text only appears after the next LateUpdate. Before then, the mesh still shows the old
    /// string.
    /// </summary>
    public void SetText(string text)
    {
        newText = text;
        hasNewText = true;
	}

    private void ActuallySetText(string text)
    {
        if (!Application.isPlaying && textMesh == null)
            // not sure why this happens
            textMesh = this.gameObject.GetComponent<TextMesh>();

        // Shrinking renders the original text at a smaller scale. Wrapping inserts newlines and
        // keeps the scale unchanged.
        if (WrapWidth > 0)
        {
            if (ShrinkInsteadOfWrap)
            {
                ShrinkToFit(text);
            }
            else
            {
                text = WrapText(text);
            }
        }
        else
        {
            // Clears any shrink left over from an earlier string once wrapping has been turned
            // off.
            shrinkToFitScale = 1;
        }
		
        if (textMesh != null)
            ResetText(text, textMesh);
    }

	/// <summary>
	/// Changes the text string of a TextMesh object, being careful to tell the object's
	/// rcHudText component about the change if there is one.
	/// </summary>
	/// <param name="text">Text.</param>
	/// <param name="mesh">Mesh.</param>
	private static void ResetText(string text, TextMesh mesh)
	{
		// Routes the change through the component so the scale is reapplied after the text
		// changes.
		rcHudText rchud = (rcHudText)mesh.GetComponent(typeof(rcHudText));
		if(rchud != null)
			rchud.ResetText(text);
		else
			mesh.text = text;
	}

	private void ResetText(string text)
	{
        if (textMesh)
		    textMesh.text = text;
        if (hudCam != null)
		{
			// have to force reset this
			PostUpdate(hudCam);
		}
	}

	/// <summary>
	/// Lowers shrinkToFitScale in steps of 0.0001 until the measured width is no more than
	/// WrapWidth. It leaves the TextMesh with its previous text, and ActuallySetText then assigns
	/// the new one.
	/// </summary>
	private void ShrinkToFit(string text)
	{
		string temp = textMesh.text;
		if(hudCam != null)
		{
			float mulFactor = CalculateOrthographicMultiplier();
			float factor = hudCam.orthographicSize * mulFactor / hudCam.pixelHeight;
			// Resets to the unshrunk scale first, so every measurement starts from scale 1.
			transform.localScale = new Vector3(factor*10, factor*10, factor*0.1f);
			
			float measure = MeasureWidth(text);
			if(WrapWidth > measure)
			{
				shrinkToFitScale = 1;
			}
			else
			{
				shrinkToFitScale = 1;
				bool done = false;
				// Each step re-measures through the renderer bounds, so text that is very wide
				// relative to WrapWidth takes many iterations.
				while(!done)
				{
					measure = MeasureWidth(text);
					float diff = WrapWidth - measure;
					if(diff < 0)
					{
						shrinkToFitScale = shrinkToFitScale - 0.0001f;
						transform.localScale = new Vector3(factor*10 * shrinkToFitScale, factor*10 * shrinkToFitScale, factor*0.1f);
					}
					else
					{
						done = true;
					}
				}
			}
		}
		else
		{
			Debug.LogWarning("rcHudText:ShrinkToFit - HUD camera is null!");
		}
		// Measuring overwrote textMesh.text, so the string that was there before is restored.
		textMesh.text = temp;
	}

	private static int GetTextLineCount(string text)
	{
		if(text == null)
			return 0;
		
		// A null string counts as zero lines, and any other string counts as one line plus one per
		// newline. For example, "a\nb" gives 2.
		int newLines = 1;
		foreach(char ch in text)
			if(ch == '\n')
				newLines ++;
		
		return newLines;
	}


	/// <summary>
	/// A greedy word wrap. A single space is added after every token except the last. A token wider
	/// than WrapWidth on an empty line is kept whole and followed by a break.
	/// </summary>
	private string WrapText(string text)
	{
		// measurements are calculated in transform scale units
		Vector3 spaceSize = MeasureChar(" ");
		
		string wrappedVersion = string.Empty;
		
		float runningWidthPosition = 0f;
		
		string[] tokens = SmartSplit(text);
		
		for(int i=0; i<tokens.Length; ++i)
		{
			string c = tokens[i];
			bool isLastToken = (i == tokens.Length-1);
			// Zero here means the token starts a line, which is the only case where an oversized
			// token is allowed to overflow.
			float originalWidthPosition = runningWidthPosition;
			if(c.Equals("\n"))
			{
				runningWidthPosition = 0;
				wrappedVersion += c;
				continue;
			}
			else
			{
				// get its width and add to running width position
				float tokenWidth = MeasureWidth(c);
				runningWidthPosition += tokenWidth;
				
				if(runningWidthPosition > WrapWidth)
				{
					// blast - can't fit
					if(originalWidthPosition == 0)
					{
						// ain't going to fit anywhere... just squeeze it in
						runningWidthPosition = 0;
						wrappedVersion += c + "\n";
					}
					else
					{
						// put on a new line & put a space at the beginning of the new line to make up for the over-run
						runningWidthPosition = tokenWidth;
						// The token moves to a new line, and the running width restarts at the
						// token's own width.
						wrappedVersion += "\n" + c;
						if(!isLastToken)
						{
							wrappedVersion += " ";
							runningWidthPosition += spaceSize.x;
						}
					}
				}
				else
				{
					// append to wrapped version
					wrappedVersion += c;
					if(!isLastToken)
					{
						wrappedVersion += " ";
						runningWidthPosition += spaceSize.x;
					}
				}
			}
		}
		return wrappedVersion;
	}

	/// <summary>
	/// Splits on spaces, then breaks words that contain '\n' into text tokens and separate "\n"
	/// tokens so that explicit line breaks survive the wrap.
	/// </summary>
	private string[] SmartSplit(string text)
	{
		if(text == null)
			return null;
		
		List<string> tokens = new List<string>();
		
		char[] delimiter = { ' ' };
		char[] lineDelimiter = { '\n' };
		
		// Consecutive spaces produce empty tokens, and each one still adds a space width in
		// WrapText.
		string[] words = text.Split(delimiter);
		
		foreach(string word in words)
		{
			if(word.Contains("\n"))
			{
				string[] splitWords = word.Split(lineDelimiter, System.StringSplitOptions.None);
				
				int i = 0;
				// The inner split already yields a "\n" token for each line break. As a result,
				// "\na" gives "\n", "a".
				foreach(string splitWord in splitWords)
				{
					if(splitWord.Length > 0)
						tokens.Add(splitWord);
					
					if(i++ < splitWords.Length-1)
						tokens.Add("\n");
				}
			}
			else
			{
				tokens.Add(word);
			}
		}
		return tokens.ToArray();
	}

	/// <summary>
	/// Measures the width of a string.
	/// </summary>
	/// <returns>The in scale width in scale units.</returns>
	/// <param name="word">Word.</param>
	private float MeasureWidth(string word)
	{
		// This changes the visible text as a side effect. Callers have to restore it or set the
		// final text afterwards.
		textMesh.text = word;
        // force & recalulate bounds
        float x = renderer.bounds.size.x;
			
		return x;
	}

	private Vector3 MeasureChar(string ch)
	{
		Vector3 spaceSize = Vector3.zero;
		// Whitespace produces no glyph bounds, so its width is found as the difference between "A
		// A" and "AA".
		if(ch.Trim().Length > 0)
		{
			textMesh.text = ch;
			// force & recalulate bounds
			spaceSize = renderer.bounds.size;
		}		
		else
		{
			// hack to double check how to measure a space
			textMesh.text = "A A";
			// force & recalulate bounds
			Vector3 theoreticalSize = renderer.bounds.size;
			
			textMesh.text = "AA";
			// force & recalulate bounds
			Vector3 actualSize = renderer.bounds.size;
			
			spaceSize = new Vector3(theoreticalSize.x - actualSize.x, actualSize.y);
		}
		
		return spaceSize;
	}

	public void OnDrawGizmosSelected()
	{
		// True when the layer is not in the culling mask of the drawing camera, or when there is
		// no current camera. Only then are the outlines drawn.
		bool isVisible = Camera.current != null && ((~(Camera.current.cullingMask) & (1 << this.gameObject.layer))) != 0;
		if(!isVisible)
		{
			DrawBounds();
			DrawWrapBounds();
		}
	}

	private void DrawBounds()
	{	
		 DrawBounds(renderer.bounds, Color.red);

	}
	
	
	private void DrawBounds(Bounds bounds, Color color)
	{
		Vector3 topLeft = new Vector3(bounds.min.x, bounds.max.y, transform.position.z);
		Vector3 topRight = new Vector3(bounds.max.x, bounds.max.y, transform.position.z);
		Vector3 bottomLeft = new Vector3(bounds.min.x, bounds.min.y, transform.position.z);
		Vector3 bottomRight = new Vector3(bounds.max.x, bounds.min.y, transform.position.z);
		
		Gizmos.color = color;
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, bottomRight);
		Gizmos.DrawLine(bottomRight, bottomLeft);
		Gizmos.DrawLine(bottomLeft, topLeft);
	}
	
	
	
	/// <summary>
	/// Draws the wrap width as a magenta box placed according to the alignment, to compare against
	/// the actual text bounds shown in red.
	/// </summary>
	public void DrawWrapBounds()
	{
		if(WrapWidth > 0 && textMesh && textMesh.text.Length > 0)
		{	
			// get the bounds of the text
			Bounds bounds = renderer.bounds;
			
			// alter it to the wrap width
			switch(textMesh.alignment)
			{
			case TextAlignment.Center:
				bounds.size = new Vector3(WrapWidth, bounds.size.y, bounds.size.z);
				break;
			case TextAlignment.Left:
				bounds.max = new Vector3(bounds.min.x + WrapWidth, bounds.max.y, bounds.max.z);
				break;
			case TextAlignment.Right:
				bounds.min = new Vector3(bounds.max.x - WrapWidth, bounds.min.y, bounds.min.z);
				break;
			}
			// draw it
			DrawBounds(bounds, Color.magenta);
		}
	}
}
