/*
 * Keeps the registered 2D UI objects and draws them right after each orthographic camera renders.
 * Each pass refreshes every object's alpha and depth, then sorts the objects. It places each one
 * from its chosen screen corner within the camera's view, then draws sprites and text immediately
 * through a matrix that flattens z. It records how many objects are registered and how many passed
 * the filters.
 */
using System;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class rcUIManager : MonoBehaviour 
{
	public int m_NumObjects;
	public int m_NumRendered;
	/// <summary>
	/// An ArrayList so Sort can use rcUIObject2D.CompareTo, which orders by descending internal
	/// depth.
	/// </summary>
	public ArrayList m_List = new ArrayList(256);

	public void AddObject(rcUIObject2D zObject)
	{
		if (m_List == null)
		{
			m_List = new ArrayList(256);
		}
		else if (m_List.Count == m_List.Capacity)
		{
			// Grows the capacity by 128 once the list is full.
			m_List.Capacity = m_List.Capacity + 128;
		}

		m_List.Add(zObject);
	}

	public void RemoveObject(rcUIObject2D zObject)
	{
		if (m_List == null)
			return;

		m_List.Remove(zObject);
	}

	public void OnRenderObject()
	{
		Camera currCamera = Camera.current;

        if (currCamera == null)
			return;

		if (!currCamera.orthographic)
			return;

		// Must run before Sort, because it computes the internal depth that Sort compares.
		foreach (rcUIObject2D s in m_List)
		{
			s.UpdateRenderData();
		}

		// Larger depths come first, so objects with lower depth are drawn later and appear on top.
		m_List.Sort();
		m_NumObjects = m_List.Count;

		Vector3 orthoMin = currCamera.ViewportToWorldPoint(new Vector3(0.0f,0.0f,0.0f));
		Vector3 orthoMax = currCamera.ViewportToWorldPoint(new Vector3(1.0f,1.0f,0.0f));
		Vector3 scale = orthoMax - orthoMin;
		// Holds one screen pixel in world units; the view bounds are widened by that amount on
		// each side.
		Vector3 sizer = scale;
		sizer.x /= Screen.width;
		sizer.y /= Screen.height;
		sizer.z = 0.0f;

		orthoMin -= sizer;
		orthoMax += sizer;

		// Zeroing the z scale flattens every object onto the camera plane.
		Matrix4x4 cameraMatrix = Matrix4x4.Scale(new Vector3(1.0f,1.0f,0.0f));

		int num = 0;
		foreach (rcUIObject2D d in m_List)
		{
			if (!d.Active)
				continue;

			if (!d.IsObjectValid())
				continue;

			// Skips objects whose layer is excluded from this camera's culling mask.
			if ((1 << d.gameObject.layer & currCamera.cullingMask) == 0)
				continue;

			num++;

			Vector3 objectPos = d.LocalPosition;
			Transform iter = d.Parent;
			if (iter != null)
			{
				objectPos = iter.TransformPoint(objectPos);
			}

			// Pixel positions become viewport fractions and are then scaled to world size. On an
			// 800-pixel camera with a view 20 units wide, x = 400 gives 0.5, then 10 units.
			if (d.m_UsePixelCoordinates)
			{
				objectPos.x /= currCamera.pixelWidth;
				objectPos.y /= currCamera.pixelHeight;
			}
			objectPos.Scale(scale);
			
			// Offsets are measured inward from the chosen corner: right origins subtract from the
			// right edge, and top origins subtract from the top edge.
			switch(d.m_ScreenOrigin)
			{
				case eScreenOrigin.TOP_LEFT:
				default:
				objectPos.x = orthoMin.x + objectPos.x;
				objectPos.y = orthoMax.y - objectPos.y;
				break;
				case eScreenOrigin.TOP_RIGHT:
				objectPos.x = orthoMax.x - objectPos.x;
				objectPos.y = orthoMax.y - objectPos.y;
				break;
				case eScreenOrigin.BOTTOM_LEFT:
				objectPos.x = orthoMin.x + objectPos.x;
				objectPos.y = orthoMin.y + objectPos.y;
				break;
				case eScreenOrigin.BOTTOM_RIGHT:
				objectPos.x = orthoMax.x - objectPos.x;
				objectPos.y = orthoMin.y + objectPos.y;
				break;
			}

			Vector3 euler = d.EulerRotation;
			euler.x *= -1.0f;
			euler.z *= -1.0f;
			Quaternion objectOrientation = Quaternion.Euler(euler);

			Vector3 lScale = d.LossyScale;
			
			switch(d.Type)
			{
				case rcUIObject2D.eType.TYPE_SPRITE:
				rcUISprite nUISprite = d as rcUISprite;

				// The sprite's scale is multiplied by the world size of its texture's pixel width
				// and height.
				float texRatioX = scale.x / currCamera.pixelWidth * nUISprite.m_Texture.width;
				float texRatioY = scale.y / currCamera.pixelHeight * nUISprite.m_Texture.height;
				lScale.x *= texRatioX;
				lScale.y *= texRatioY;
				
				Matrix4x4 objMatrix1 = Matrix4x4.TRS(objectPos, objectOrientation, lScale);
				objMatrix1 = cameraMatrix * objMatrix1;

				Material currMaterial = nUISprite.Material;
				Color color = nUISprite.m_Color;
				color.a = d.RenderAlpha;
				// The material color is set just before SetPass, so each draw uses its own
				// object's color and alpha.
				currMaterial.color = color;
				if (nUISprite.m_ShaderType == rcUISprite.eShaderType.SHADER_SATURATION)
					currMaterial.SetFloat("_Saturation", nUISprite.m_Saturation);
				currMaterial.SetPass(0);
				Graphics.DrawMeshNow(nUISprite.Mesh,objMatrix1);
				break;
				case rcUIObject2D.eType.TYPE_TEXT:
				rcUIText2D textObj = d as rcUIText2D;

				// Undoes the font's division by m_ScaleFactor and converts pixels to world units.
				// An advance of 20 font pixels is stored as 2, then drawn 20 screen pixels wide.
				float fontRatioY = scale.y / currCamera.pixelHeight * rcUIFont.m_ScaleFactor;
				lScale *= fontRatioY;
				
				Matrix4x4 objMatrix2 = Matrix4x4.TRS(objectPos, objectOrientation, lScale);
				objMatrix2 = cameraMatrix * objMatrix2;
				
				Material currMaterial2 = textObj.Material;
				Color color2 = textObj.m_Color;
				color2.a = d.RenderAlpha;
				currMaterial2.color = color2;
				currMaterial2.SetColor("_OutlineColor", textObj.m_OutlineColor);
				currMaterial2.SetPass(0);
				Graphics.DrawMeshNow(textObj.Mesh, objMatrix2);
				break;
			}
		}

		m_NumRendered = num;
	}
}
