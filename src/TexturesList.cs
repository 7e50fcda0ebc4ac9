/*
 * Holds an inspector-assigned array of textures for other scripts.
 */
using UnityEngine;

public class TexturesList : MonoBehaviour 
{
	public Texture[] list;
	
}
