/*
 * Draws a texture, or a UV sub-rectangle of it, on a generated four-vertex quad seen by a HUD
 * camera, sized one texel per pixel, to fill the view, or left at one local unit. Each LateUpdate
 * compares the public inputs (UVs, sprite origin, texture, anchor) with their last values and
 * raises dirty flags. PostUpdate(camera) then rebuilds the mesh, UVs and origin offset when a
 * relevant input, the camera or the screen size changed, and recomputes the screen rectangle used
 * by Contains. Default-shader materials are shared per texture through a static reference-counted
 * dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class rcHudTexture : rcHudElement
{
	/// <summary>
	/// Assigning this directly is picked up by LateUpdateVirtual, which calls CreateMaterial when
	/// it differs from lastTexture.
	/// </summary>
	[SerializeField]
	public Texture2D m_Texture;	
	
	/// <summary>
	/// Zero means use the real texture width; any other value replaces it in GetPixelWidth before
	/// the UV span is applied.
	/// </summary>
	[HideInInspector]
	public int textureWidthOverride;
	[HideInInspector]
	public int textureHeightOverride;
	
	/// <summary>
	/// Checked before fitToScreen in PostUpdate, so it wins when both are set.
	/// </summary>
	public bool preserveTexels;
	
	public bool fitToScreen;
	
	/// <summary>
	/// Normalized corner with y measured from the top of the texture; SetUVs flips it with 1 - y.
	/// m_UV2 is the opposite corner.
	/// </summary>
	[HideInInspector]
	public Vector2 m_UV1 = Vector2.zero;
	[HideInInspector]
	public Vector2 m_UV2 = Vector2.one;
	
	public Shader ShaderToUse;

    /// <summary>
    /// One material plus the number of rcHudTexture instances counted as using it.
    /// </summary>
    private class SharedMaterial
    { 
        public int refCount;
        public Material mat;
    }
	/// <summary>
	/// Static, so the entries outlive any single instance; only materials with no ShaderToUse and
	/// shareMaterials set are stored.
	/// </summary>
	private static Dictionary<Texture2D, SharedMaterial> sharedMaterials = new Dictionary<Texture2D, SharedMaterial>();

	protected Material material;
	
	protected bool shareMaterials = true;
	
	/// <summary>
	/// Set once this component has built a mesh, so PostUpdate destroys the previous mesh only if
	/// it was made here.
	/// </summary>
	private bool createdMesh;
	
	private MeshFilter meshFilter;
    
	/// <summary>
	/// Recomputed every LateUpdate by comparing each input with its *Last copy.
	/// </summary>
	private bool bUVDirty;
	private Vector2 m_UV1Last = Vector2.zero;
	private Vector2 m_UV2Last = Vector2.zero;
	
	public Vector2 m_SpriteOrigin = Vector2.zero;
	private Vector2 m_SpriteOriginLast = Vector2.zero;
	
	private Vector2 scaleFactorLast = Vector2.zero;
	
	public Vector2 scaleFactor = Vector2.one;
	
	private Vector3 offsetLast;
	
	private bool preserveTexelsLast;
	
	private bool fitToScreenLast;
	
	private Rect camBoundsLast;

	// whether to recalculate origin
	private bool bOriginDirty;

	/// <summary>
	/// Set by MakeDirty; it forces one pass through PostUpdate's refresh block but does not on its
	/// own rebuild the mesh.
	/// </summary>
	private bool bExternalDirty;

	private Texture2D lastTexture;

    private Camera lastCamera;

    /// <summary>
    /// Screen-pixel bounding rectangle of the quad, refreshed by CalcScreenExtent and read by
    /// Contains.
    /// </summary>
    public Rect screenExtent;

	private rcHudManager parentHudManager;

    private float lastScreenWidth;
    private float lastScreenHeight;

	private bool bAnchorOffsetDirty;

	private Vector2 lastAnchorOffset;
	private Anchor lastAnchorPos;

    override protected void AwakeVirtual()
    {
        // The MeshRenderer is only added together with a new MeshFilter.
        meshFilter = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
        if (meshFilter == null)
        {
            meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
            gameObject.AddComponent(typeof(MeshRenderer));
        }
		
		// With no texture yet, the material is made later, once LateUpdate sees m_Texture differ
		// from lastTexture.
		if(m_Texture != null)
		{
			CreateMaterial(m_Texture);
		}

    }
	
	override protected void StartVirtual()
	{
		this.gameObject.renderer.material = material;
		// recursively find the hud manager component
		Transform t = transform.parent;
		// Walks up the ancestors and keeps the nearest rcHudManager; GetScaleFactor reads its
		// baseHeight.
		while(parentHudManager == null && t != null)
		{
			parentHudManager = (rcHudManager)t.GetComponent(typeof(rcHudManager));
			t = t.parent;
		}
		if(parentHudManager == null)
			rcLogger.LogError(this.name + " has no hud manager parent", rcLogger.LogFilters.all);
		// lock the hudcam reference
		if(this.hudCam == null && Application.isPlaying)
		{
			// The camera is picked by the manager's orthographic flag, and only in play mode.
			this.hudCam = rcHudManager.GetCamera(parentHudManager.orthographic);
		}

        // Raising every flag makes the first PostUpdate build the mesh, UVs and origin.
        bUVDirty = true;
        bOriginDirty = true;
        MakeDirty();
	}

    override protected void UpdateVirtual()
    {
    }

    override protected void LateUpdateVirtual()
    {
		base.LateUpdateVirtual ();
        // Each flag is cleared before its comparison, so it reports only a change found in this
        // pass.
        bUVDirty = false;

        if (!m_UV1.Equals(m_UV1Last))
        {
            m_UV1Last = m_UV1;
            bUVDirty = true;
        }

        if (!m_UV2.Equals(m_UV2Last))
        {
            m_UV2Last = m_UV2;
            bUVDirty = true;
        }

        bOriginDirty = false;

        if (!m_SpriteOrigin.Equals(m_SpriteOriginLast))
        {
            m_SpriteOriginLast = m_SpriteOrigin;
            bOriginDirty = true;
        }

		if(m_Texture != lastTexture)
		{
			CreateMaterial(m_Texture);
		}

		bAnchorOffsetDirty = false;
		// An anchor change makes PostUpdate refresh the screen extent without forcing a mesh
		// rebuild.
		if(lastAnchorOffset != offsetFromAnchor || lastAnchorPos != anchor)
		{
			lastAnchorOffset = offsetFromAnchor;
			lastAnchorPos = anchor;
			bAnchorOffsetDirty = true;
		}
    }
	
	/// <summary>
	/// Falls back to (1,1) when no HUD camera is set.
	/// </summary>
	public Vector2 GetWorldSize()
	{
		if(hudCam)
		{
			return this.GetPreserveTexelScaleFactor(hudCam);
		}
		return new Vector2(1,1);
	}
	
	/// <summary>
	/// Example: a 1024x768 screen, a 256x128 texture with full UVs, orthographicSize 5 and a
	/// multiplier of 2 give u 0.25, v 0.167, ra 1.333 and wvSize 10, so (3.33, 1.67): a quarter of
	/// the 13.33-unit wide view, which is 256 pixels.
	/// </summary>
	protected Vector2 GetPreserveTexelScaleFactor(Camera camera)
	{
		float width = Screen.width, height = Screen.height;
		float mulFactor = CalculateOrthographicMultiplier();
		float u = GetPixelWidth() / width;
		float v = GetPixelHeight() / height;
		
		float ra = width / height;
		float wvSize = camera.orthographicSize * mulFactor;
		return new Vector2(u * ra * wvSize, v * wvSize);
	}

	/// <summary>
	/// Full view size: height is twice orthographicSize and width is that times the aspect, so size
	/// 5 on 1024x768 gives (13.33, 10), whatever the texture.
	/// </summary>
	protected Vector2 GetFitToScreenScaleFactor(Camera camera)
	{
		float width = Screen.width, height = Screen.height;
		
		float ra = width / height;
		float wvSize = camera.orthographicSize * 2;
		return new Vector2(ra * wvSize, 1 * wvSize);
	}
	
	/// <summary>
	/// Projects the view centre at this object's depth, and a point one world unit right and up
	/// from it, to get pixels per world unit on each axis, then turns texel size times scaleFactor
	/// times the height ratio into world units. When anchored it also moves the transform.
	/// </summary>
	protected Vector2 GetScaleFactor(Camera camera)
	{
		float zOffset = this.transform.position.z - camera.transform.position.z;
		Vector3  pos = camera.ViewportToWorldPoint(new Vector3( 0.5f, 0.5f, zOffset));
		int sw = Screen.width;
		int sh = Screen.height;

		// Both points are converted to pixels, so worldWidth and worldHeight are pixels per
		// world unit.
		Vector3 midPos = camera.WorldToViewportPoint(pos);
		midPos.x *= sw;
		midPos.y *= sh;
	    // Move one world space unit to the right and up
		pos += camera.transform.right;
		pos += camera.transform.up;
		Vector3 rightInScreen = camera.WorldToViewportPoint(pos);
		rightInScreen.x *= sw;
		rightInScreen.y *= sh;
		float worldWidth = rightInScreen.x - midPos.x;
		float worldHeight = rightInScreen.y - midPos.y;

		float texelWidth = GetPixelWidth();
		float texelHeight = GetPixelHeight();

		// Example: baseHeight 768 on a 1080-pixel screen gives a ratio of 1.406; a baseHeight of
		// zero gives 1.
		float ratio = parentHudManager.baseHeight!=0?(float)Screen.height / (float)parentHudManager.baseHeight:1f;

		if(anchor != Anchor.NONE)
		{
			float newX = ratio * offsetFromAnchor.x / worldWidth;
			float newY = ratio * offsetFromAnchor.y / worldHeight;

			// Adds the anchor's viewport base (0, 0.5 or 1 per axis, origin bottom-left) to the
			// scaled offset term; BOTTOM_LEFT keeps the term alone.
			switch(anchor)
			{
			case Anchor.TOP_LEFT:
				newY = 1 + newY;
				break;
			case Anchor.TOP_CENTRE:
				newX = 0.5f + newX;
				newY = 1 + newY;
				break;
			case Anchor.TOP_RIGHT:
				newX = 1 + newX;
				newY = 1 + newY;
				break;
			case Anchor.CENTRE_LEFT:
				newY = 0.5f + newY;
				break;
			case Anchor.CENTRE:
				newX = 0.5f + newX;
				newY = 0.5f + newY;
				break;
			case Anchor.CENTRE_RIGHT:
				newX = 1 + newX;
				newY = 0.5f + newY;
				break;
			case Anchor.BOTTOM_LEFT:
				break;
			case Anchor.BOTTOM_CENTRE:
				newX = 0.5f + newX;
				break;
			case Anchor.BOTTOM_RIGHT:
				newX = 1 + newX;
				break;
			}

			Vector3 newPosition = camera.ViewportToWorldPoint(new Vector3(newX, newY, zOffset));
			transform.position = newPosition;
		}

		float newScaleFactorX = scaleFactor.x * ratio * texelWidth;
		float newScaleFactorY = scaleFactor.y * ratio * texelHeight;

        return new Vector2(newScaleFactorX / worldWidth, newScaleFactorY / worldHeight);
	}

    override protected void PostUpdate(Camera camera)
    {
		base.PostUpdate(camera);
		
        bool camChanged = camera != lastCamera;
		
        lastCamera = camera;
		
		float sw = Screen.width, sh = Screen.height;
		
		// Any change, including plain movement, refreshes the screen extent; the narrower
		// rebuildMesh test below decides whether geometry is remade.
		if (camChanged || bUVDirty || bOriginDirty || bExternalDirty || bAnchorOffsetDirty ||
            preserveTexelsLast != preserveTexels || fitToScreenLast != fitToScreen ||
            offsetLast != transform.position || lastScreenWidth != sw || lastScreenHeight != sh || !scaleFactor.Equals(scaleFactorLast))
        {
			
			// With neither mode set, the quad stays one local unit square; scaleFactor is not
			// applied here.
			Vector2 localScale = Vector2.one;
			if(preserveTexels)
			{
				
				localScale = GetPreserveTexelScaleFactor(camera);
			}
			else if(fitToScreen)
			{
				localScale = GetFitToScreenScaleFactor(camera);
			}
			
            // Position, anchor and external-dirty changes are left out, so they never rebuild; in
            // edit mode the mesh is rebuilt on every pass.
            bool rebuildMesh = meshFilter.sharedMesh == null || !scaleFactor.Equals(scaleFactorLast) || bUVDirty || bOriginDirty ||
                camChanged || preserveTexelsLast != preserveTexels || fitToScreenLast != fitToScreen ||
                lastScreenWidth != sw || lastScreenHeight != sh || !Application.isPlaying;
            if (rebuildMesh)
            {
				Mesh oldMesh = meshFilter.sharedMesh;
				meshFilter.sharedMesh = CreatePlaneMesh(localScale);
				if (createdMesh && oldMesh != null)
				{
					// Destroy is deferred and cannot run in edit mode, hence DestroyImmediate
					// there.
					if (Application.isPlaying)
						Destroy(oldMesh);
					else
						DestroyImmediate(oldMesh);
				}
				createdMesh = true;
			}
			
			if (rebuildMesh)
			{
				// SetUVs and SetOrigin must follow CreatePlaneMesh: they overwrite the fresh
				// mesh's default UVs and shift its vertices, and shifting an already offset mesh
				// would move it twice.
				SetUVs();
				m_UV1Last = m_UV1;
				m_UV2Last = m_UV2;
			}
			
			if (rebuildMesh)
			{
				SetOrigin(localScale);
			}
			
			offsetLast = transform.position;
			
			preserveTexelsLast = preserveTexels;
			
			fitToScreenLast = fitToScreen;
			
			scaleFactorLast = scaleFactor;
			
			lastScreenWidth = sw;
			lastScreenHeight = sh;
			
			// Runs after the last-value copies, using the mesh as it now stands.
			CalcScreenExtent(camera);
			
			bExternalDirty = false;
		}
    }
	
	public void MakeDirty()
	{
		bExternalDirty = true;
	}

    //Work out bounding box in screen space
	private void CalcScreenExtent(Camera camera)
	{
		if(meshFilter == null) 
		{
			rcLogger.Log(this.name + ": null meshFilter", rcLogger.LogFilters.all);
			return;
		}
		if(meshFilter.sharedMesh == null) 
		{
			rcLogger.Log(this.name + ": null meshFilter.sharedMesh", rcLogger.LogFilters.all);
			return;
		}
        if (meshFilter.sharedMesh.vertices != null)
        {
            Vector2 vMin = new Vector2(float.MaxValue, float.MaxValue);
            Vector2 vMax = new Vector2(float.MinValue, float.MinValue);

            foreach (Vector3 v in meshFilter.sharedMesh.vertices)
            {

                // Each local vertex goes to world space through the transform and then to screen
                // pixels; the min and max over all of them form the rectangle.
                Vector3 v3 = camera.WorldToScreenPoint(transform.TransformPoint(v));

                if (v3.x < vMin.x) vMin.x = v3.x;
                if (v3.y < vMin.y) vMin.y = v3.y;
                if (v3.x > vMax.x) vMax.x = v3.x;
                if (v3.y > vMax.y) vMax.y = v3.y;
            }
            screenExtent = Rect.MinMaxRect(vMin.x, vMin.y, vMax.x, vMax.y);

            // Refreshes the mesh bounds from its current vertices.
            meshFilter.sharedMesh.RecalculateBounds();
        }
    }

    /// <summary>
    /// Top-left corner sits at the local origin and the quad extends right and down; localScale
    /// (2,1) gives (0,0), (2,0), (2,-1), (0,-1). The UVs are placeholders that SetUVs replaces, and
    /// the two triangles share the diagonal from vertex 1 to vertex 3.
    /// </summary>
    private Mesh CreatePlaneMesh(Vector2 localScale)
    {
        Mesh m= new Mesh();
		
        Vector3[] vertices = new Vector3[]
		{
				new Vector3(0,0,0),
				new Vector3(localScale.x,0,0),
				new Vector3(localScale.x,-localScale.y,0),
				new Vector3(0,-localScale.y,0)
		};

		Vector2[] uv = new Vector2[]
		{
				new Vector2(0,0),
				new Vector2(1,0),
				new Vector2(1,1),
				new Vector2(0,1)
		};

		int[] triangles = new int[] { 1, 3, 0, 2, 3, 1 };

		m.vertices = vertices;

		m.uv = uv;

		m.triangles = triangles;

		return m;
	}
	
	public bool visible
	{
		set
		{
			renderer.enabled = value;
		}
		get
		{
            return renderer.enabled;
		}
	}

	/// <summary>
	/// Creates a material.  This method correctly reference counts materials to
	/// manage memory and scene memory usage.
	/// </summary>
	/// <param name="texture">Texture.</param>
	private void CreateMaterial(Texture2D texture)
	{		
		// look up shared materials first
		if(ShaderToUse == null && shareMaterials == true && sharedMaterials.ContainsKey(texture))
		{
			// Reuse path: each call adds one to the count, so each call must be matched by a
			// RemoveRefToSharedMaterial.
			SharedMaterial sm = sharedMaterials[texture];
			sm.refCount++;
			material = sm.mat;
		}
		else
		{
			// do not destroy in level editor or on exit playmode!
			if(!Application.isEditor && gameObject.renderer.material != null)
			{
				// Outside the editor, an unshared prior material is destroyed, while a shared one
				// only has its hide flags cleared.
				if(!shareMaterials)
				{
					// destroy prior
					gameObject.renderer.material.mainTexture = null;
					DestroyImmediate(gameObject.renderer.material);
				}
				else
				{
					// clear hide flags
					gameObject.renderer.material.hideFlags = HideFlags.None;
					gameObject.renderer.material.shader.hideFlags = HideFlags.None;
				}
			}

			
			//create a material
			if(ShaderToUse != null)
			{
				// Materials with a custom shader are never stored in sharedMaterials, so each call
				// makes a new one.
				material = new Material(ShaderToUse);

                // apply fade
                if (rcHudScale.applyFadeChav)
                {
                    if (ShaderToUse.name == "rcUI/SpriteWithFade" || ShaderToUse.name == "rcUI/SpriteGreyscaleWithFade")
                    {
                        float scrH = Screen.height;

                        if ((rcHudScale.useHUDSize == rcHudScale.HUDSize.Normal) &&	// for chavtv HUD size
                            (scrH > 768f) && rcHudScale.applyFadeChav)
                        {

                            // The shader's fade values are read as fractions of a 768-pixel height
                            // and moved down by half the extra height. Example: a 1080 screen
                            // gives extraHeight 156, so a _FadeinStart of 0.22 becomes (168.96 +
                            // 156) / 1080, about 0.301.
                            float extraHeight = (scrH - 768f) / 2;

                            // fade in
                            float fadeInStartFixed = material.GetFloat("_FadeinStart") * 768f;

                            float fadeInEndFixed = material.GetFloat("_FadeinEnd") * 768f;

                            float fadeInStartConst = fadeInStartFixed + extraHeight;

                            float fadeInEndConst = fadeInEndFixed + extraHeight;

                            material.SetFloat("_FadeinStart", fadeInStartConst / scrH);
                            material.SetFloat("_FadeinEnd", fadeInEndConst / scrH);

                            // fade out
                            float fadeOutStartFixed = material.GetFloat("_FadeoutStart") * 768f;

                            float fadeOutEndFixed = material.GetFloat("_FadeoutEnd") * 768f;

                            float fadeOutStartConst = fadeOutStartFixed + extraHeight;

                            float fadeOutEndConst = fadeOutEndFixed + extraHeight;

                            material.SetFloat("_FadeoutStart", fadeOutStartConst / scrH);
                            material.SetFloat("_FadeoutEnd", fadeOutEndConst / scrH);
                        }
                    }
                }
			}
			else
			{
				material = new Material(Shader.Find("rcUI/Sprite"));
			}
			material.mainTexture = texture;
			// Random.Range with ints excludes the maximum, so the suffix is 1 to 99 and the name
			// need not be unique.
			material.name = this.name + "Material" + UnityEngine.Random.Range(1,100);
			// In the editor these flags keep the material out of the hierarchy, out of saved
			// scenes, and not editable.
			if(Application.isEditor)
				material.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave | HideFlags.NotEditable;
			
			//add to shared materlibrary
			if(shareMaterials && ShaderToUse == null)
			{
                SharedMaterial sm = new SharedMaterial();
                sm.mat = material;
                sm.refCount = 1;
                // Only materials using the default shader are shared.
                sharedMaterials[texture] = sm;
            }
		}
		
		gameObject.renderer.material = material;

		// Matching lastTexture stops LateUpdate from calling CreateMaterial again.
		lastTexture = texture;
	}

	/// <summary>
	/// Releases the old texture's reference and retextures the current material; the next
	/// LateUpdate sees m_Texture differ from lastTexture and calls CreateMaterial.
	/// </summary>
	public void SetTexture(Texture2D tex)
	{
		if(tex != m_Texture)
		{
            RemoveRefToSharedMaterial();
            
            m_Texture = tex;

			renderer.material.mainTexture = m_Texture;
		}
	}	
	
	/// <summary>
	/// Texture width times the UV span: 512 wide with x from 0.25 to 0.75 gives 256. m_Texture must
	/// be set unless the override is nonzero.
	/// </summary>
	public float GetPixelWidth()
	{
		int texWidth = m_Texture.width;
		if(textureWidthOverride != 0)
		{
			texWidth = textureWidthOverride;
		}
		return texWidth * GetTexelWidth();
	}
	
	public float GetPixelHeight()
	{
		int texHeight = m_Texture.height;
		if(textureHeightOverride != 0)
		{
			texHeight = textureHeightOverride;
		}
		return texHeight * GetTexelHeight();
	}
	
	protected float GetTexelWidth()
	{
		return Mathf.Abs(m_UV2.x - m_UV1.x);
	}
	
	protected float GetTexelHeight()
	{
		// Equals the absolute difference of the two UV y values.
		return Mathf.Abs(1.0f - m_UV1.y - (1.0f - m_UV2.y));
	}
	public void SetUVs()
	{
		// v is flipped because m_UV values count y from the top while mesh UVs grow upward; the
		// order matches CreatePlaneMesh's top-left, top-right, bottom-right, bottom-left vertices.
		Vector2[] uv = new Vector2[]
		{
			new Vector2(m_UV1.x, 1 - m_UV1.y),
			new Vector2(m_UV2.x, 1 - m_UV1.y),
			new Vector2(m_UV2.x, 1 - m_UV2.y),
			new Vector2(m_UV1.x, 1 - m_UV2.y)		
		};
		if(meshFilter != null && meshFilter.sharedMesh != null)
			meshFilter.sharedMesh.uv = uv;
	}
	
	private void SetOrigin(Vector2 localScale)
	{
		if(meshFilter != null && meshFilter.sharedMesh != null && meshFilter.sharedMesh.vertices != null)
		{
			// Shifts every vertex left by origin.x times width and up by origin.y times height.
			// With localScale (2,1) and origin (0.5,0.5), vertex 0 goes to (-1,0.5) and vertex 2
			// to (1,-0.5), centring the quad on the pivot.
			Vector3[] newVertices = new Vector3[]
			{
				new Vector3(meshFilter.sharedMesh.vertices[0].x - m_SpriteOrigin.x * localScale.x,
				            m_SpriteOrigin.y * localScale.y + meshFilter.sharedMesh.vertices[0].y, 0),
				new Vector3(meshFilter.sharedMesh.vertices[1].x - m_SpriteOrigin.x * localScale.x,
				            m_SpriteOrigin.y * localScale.y + meshFilter.sharedMesh.vertices[1].y, 0),
				new Vector3(meshFilter.sharedMesh.vertices[2].x - m_SpriteOrigin.x * localScale.x,
				            m_SpriteOrigin.y * localScale.y + meshFilter.sharedMesh.vertices[2].y, 0),
				new Vector3(meshFilter.sharedMesh.vertices[3].x - m_SpriteOrigin.x * localScale.x,
				            m_SpriteOrigin.y * localScale.y + meshFilter.sharedMesh.vertices[3].y, 0)
			};
			
			meshFilter.sharedMesh.vertices = newVertices;
		}
	}
	
	public bool Contains(Vector2 pos)
	{
		// Expects a screen-pixel point and uses the rectangle from the last PostUpdate refresh.
		return screenExtent.Contains(pos);
	}

    public void Fade(float alpha)
    {
        // Reading renderer.material gives this renderer its own material instance, so the alpha
        // applies to this object alone.
        Color c = gameObject.renderer.material.color;
        c.a = alpha;
        gameObject.renderer.material.color = c;
    }

    public void RemoveRefToSharedMaterial()
    {
        // Decrements the entry for the current m_Texture and removes it at zero; the material
        // object itself is not destroyed here.
        if (shareMaterials && ShaderToUse == null && sharedMaterials.ContainsKey(m_Texture))
        {
            SharedMaterial sm = sharedMaterials[m_Texture];
            if (sm != null)
            {
                sm.refCount--;
                if (sm.refCount == 0)
                {
                    sharedMaterials.Remove(m_Texture);
                }
            }
        }
    }

    private void OnDestroy()
	{
        // clean up mesh and material etc...
        RemoveRefToSharedMaterial();

        lastTexture = null;
        m_Texture = null;
        material = null;
    }

    public static void RemoveUnusedTextures()
    {
        // Keys are collected first because the dictionary cannot be changed while its keys are
        // being enumerated; entries at zero or below with a non-null key are removed.
        List<Texture2D> removeList = new List<Texture2D>();

        // first build a list of materials to remove
        foreach (Texture2D tex in sharedMaterials.Keys)
        {
            rcLogger.Log("tex=" + tex.name, rcLogger.LogFilters.all);
            SharedMaterial sm = sharedMaterials[tex];
            if (sm.refCount <= 0)
            {
                if (tex != null)
                {
                    removeList.Add(tex);
                }
            }
        }

        if (removeList.Count > 0)
        {
            rcLogger.Log("***************************************************************************", rcLogger.LogFilters.all);
            // now remove materials
            foreach (Texture2D tex in removeList)
            {
                SharedMaterial sm = sharedMaterials[tex];
                rcLogger.Log("Removing unused texture/material: " + tex.name + " / " + sm.mat.name, rcLogger.LogFilters.all);
				sharedMaterials.Remove(tex);
            }
            rcLogger.Log("***************************************************************************", rcLogger.LogFilters.all);
        }
    }
}
