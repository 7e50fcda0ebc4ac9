/*
 * Shows a credits logo by handing a texture to its HUD texture.
 */
using UnityEngine;

public class rcFrontEndCreditsLogo : MonoBehaviour
{
	public rcHudTexture hudTexture;

	public void SetImage(Texture2D texture)
	{
		this.hudTexture.SetTexture(texture);
	}
}
