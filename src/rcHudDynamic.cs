#if !SHOW_OGRE3D_ONLY

using System;
using UnityEngine;

public class rcHudDynamic : rcHudElement
{
	public float ScaleX			= 1.0f;
	public float ScaleY			= 1.0f;
	public Material NumberMaterial;
	public Material NumberMaterialAlternate;
	public float Spacing		= 0.1f;
	public int Digits			= 3;
	public bool KeepZeros		= false;

	public enum Justification
	{
		Right,
		Left,
		Centre
	};
	
	public Justification Justify = Justification.Right;
	
	private bool			dirty = true;
	private Vector3			startingPos;
	public int				Number { set { numberCurrent = value; } }
	private int				numberCurrent;
	
	private MeshFilter		meshFilter;
	private Material		material;
	
	private Matrix4x4      valuesToUpload;
	private Matrix4x4      scalesToUpload;
	
	private int textureWidth;
	private int textureHeight;
	private float widthMultiplier;
	
	protected override void AwakeVirtual()
	{
		if (!Application.isPlaying)
			return;
		
		//get the MeshFilter
		meshFilter = gameObject.GetComponent<MeshFilter>();
		if (meshFilter == null) 
		{
			meshFilter = gameObject.AddComponent<MeshFilter>( );
			gameObject.AddComponent<MeshRenderer>( );
		}

		startingPos = transform.position;
	}

	protected override void StartVirtual()
	{
		if (!Application.isPlaying) 
			return;
		
		base.StartVirtual();
		
		// Create Mesh
		meshFilter.sharedMesh = CreatePlaneMesh(Digits);
	
		// Set our game objects material to the one we received
		renderer.material=NumberMaterial;
		renderer.castShadows = false;
		renderer.receiveShadows = false;
	
		Texture mainTexture = NumberMaterial.GetTexture("_MainTex");
		textureWidth = mainTexture.width;
		
		// Set the current digit to show
		valuesToUpload = new Matrix4x4();
		renderer.material.SetMatrix("IndexValues",valuesToUpload);
		
		scalesToUpload = new Matrix4x4();
		renderer.material.SetMatrix("IndexScales",scalesToUpload);
		
		Matrix4x4 indexMask = new Matrix4x4();
		indexMask.SetRow(0,new Vector4(1,0,0,0));
		indexMask.SetRow(1,new Vector4(0,1,0,0));
		indexMask.SetRow(2,new Vector4(0,0,1,0));
		indexMask.SetRow(3,new Vector4(0,0,0,1));
		Shader.SetGlobalMatrix("IndexMask",indexMask);
	}
	
	protected override void UpdateVirtual()
	{
		if (!Application.isPlaying) 
			return;
		
		scalesToUpload = new Matrix4x4();
		
		float[] values = new float[16];
		for(int i=0; i<16; i++) {
			values[i] = 0.0f;
		}
		
		if (numberCurrent == 0) {
			if (!KeepZeros) {
				valuesToUpload[Digits-1] = 0.0f;
				scalesToUpload[Digits-1] = 1.0f;
			} else {
				for(int i=0; i < Digits; i++) {
					valuesToUpload[i] = 0.0f;
					scalesToUpload[i] = 1.0f;
				}
			}
			
			if (Justify == Justification.Centre) {
				Vector3 pos = transform.position;
				pos.x = startingPos.x - 5 * widthMultiplier;
				transform.position = pos;
			}
		} else {
		
			int num = numberCurrent;
			
			int i = Digits;
			while(num >= 0) {
				int remainder = num % 10;
				values[--i] = (float)remainder;
				
				num = num / 10;
				if (i == 0) break;
			}
			
			int digitsSkipped = 0;
			bool skip = true;
			for(i=0; i < Digits; i++) {
				float value = values[i];
				if (value != 0)
					skip = false;
				
				if (Justify == Justification.Right || Justify == Justification.Centre) {
					
					valuesToUpload[i] = value;
					scalesToUpload[i] = 1.0f;
					
					if (skip && !KeepZeros) {
						digitsSkipped++;
						scalesToUpload[i] = 0.0f;
					}
				} else if (Justify == Justification.Left) {
					
					if (skip) {
						digitsSkipped++;
						continue;
					}
					
					valuesToUpload[i-digitsSkipped] = value;
					scalesToUpload[i-digitsSkipped] = 1.0f;
				}

			
				if (Justify == Justification.Centre) {
					Vector3 pos = transform.position;
					pos.x = startingPos.x - (digitsSkipped-1) * 1 * widthMultiplier;
					transform.position = pos;
				}
				
			}
		}
		
		if(renderer) {
			renderer.material.SetMatrix("IndexValues", valuesToUpload);
			renderer.material.SetMatrix("IndexScales", scalesToUpload);
		}
	}
	
	Mesh CreatePlaneMesh(int quadCount)
	{
		// Create a mesh the size of a pane with a width of 1 and a height of 1
		Mesh mesh = new Mesh( );
	
		Vector3[] quad = new Vector3[4];
		quad[0] = new Vector3( 0, 0, 0 );
		quad[1] = new Vector3( 1, 0, 0 );
		quad[2] = new Vector3( 1, -1, 0 );
		quad[3] = new Vector3( 0, -1, 0 );
		
		Vector2[] quadUVs = new Vector2[4];
		quadUVs[0] = new Vector2(0, 1);
		quadUVs[1] = new Vector2(1, 1);
		quadUVs[2] = new Vector2(1, 0.913f);
		quadUVs[3] = new Vector2(0, 0.913f);
		
		Vector2[] quadUV2s = new Vector2[4];
		quadUV2s[0] = new Vector2(0, 0);
		quadUV2s[1] = new Vector2(0, 0);
		quadUV2s[2] = new Vector2(0, 0);
		quadUV2s[3] = new Vector2(0, 0);
		
		int[] quadIndices = { 1, 3, 0, 
		 				  	  2, 3, 1 };
		
		
		// Create the UV and vertex arrays
		float offset = 0;
		
		Vector3[] vertices = new Vector3[quadCount*4];
		Vector2[] uvs = new Vector2[quadCount*4];
		Vector2[] uv1s = new Vector2[quadCount*4];
		int[] indices = new int[quadCount*6];
		for (int i=0; i<quadCount; i++) 
		{
			quad.CopyTo( vertices, 4 * i );
				
			vertices[4*i+0].x += offset;
			vertices[4*i+1].x += offset;
			vertices[4*i+2].x += offset;
			vertices[4*i+3].x += offset;
	
			offset += 1.0f + (float)Spacing;
			
			quadUVs.CopyTo( uvs, 4 * i );
			quadUV2s.CopyTo( uv1s, 4*i );
			
			Vector2 uv2 = new Vector2(i, i);
			uv1s[4*i+0] = uv2;
			uv1s[4*i+1] = uv2;
			uv1s[4*i+2] = uv2;
			uv1s[4*i+3] = uv2;
			
			indices[6*i+0] = quadIndices[0]+4*i;
			indices[6*i+1] = quadIndices[1]+4*i;
			indices[6*i+2] = quadIndices[2]+4*i;
			indices[6*i+3] = quadIndices[3]+4*i;
			indices[6*i+4] = quadIndices[4]+4*i;
			indices[6*i+5] = quadIndices[5]+4*i;
		}
		
		// Then build the mesh
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.uv1 = uv1s;
		mesh.triangles = indices;
		
		return mesh;
	}

	protected override void PostUpdate(Camera camera)
	{
		if (!Application.isPlaying)
			return;
		
		base.PostUpdate(camera);
		
		if (dirty) {
		
			// Calculate how many WUs per pixel
			Vector3 center = camera.ViewportToWorldPoint( new Vector3(0.5f, 0.5f, transform.position.z) );
			
			Vector3 centerPixel = camera.WorldToScreenPoint(center);
			
			Vector3 centerOBJ = center;
			centerOBJ += camera.transform.right;
			centerOBJ += camera.transform.up;
			Vector3 oneWUPixel = camera.WorldToScreenPoint(centerOBJ);
	
			float pixelDiffX = (oneWUPixel.x - centerPixel.x) * ((float)Screen.height/(float)Screen.width);
			float pixelDiffY = (oneWUPixel.y - centerPixel.y) * ((float)Screen.height/(float)Screen.width);
			
			float width = textureWidth*((float)Screen.width/(float)Screen.height);
			float height = textureWidth*((float)Screen.width/(float)Screen.height);
			
			float adjustedWidth = width*ScaleX;
			float adjustedHeight = height*ScaleY;
			
			transform.localScale = new Vector3(adjustedWidth/pixelDiffX, adjustedHeight/pixelDiffY, 1.0f);
			
			// Since the letter scale happens in both direction we need to consider the ration of WUs in the x and y directions
			widthMultiplier = 1 / adjustedHeight;
			
			dirty = false;
		}
	}
	
	public void UseAlternateMaterial(bool useAlternateMaterial)
	{
		if (useAlternateMaterial) {
			renderer.material = NumberMaterialAlternate;
		} else {
			renderer.material = NumberMaterial;
		}
		
		// Now need to re-upload the digit values to the new material
		UpdateVirtual();
	}
	
	public void Fade(float alpha)
	{
		Color col = renderer.material.color;
		col.a = alpha;
		renderer.material.color = col;		
	}
}
#endif
