/*
 * Holds an inspector-assigned array of shaders for other scripts.
 */
using UnityEngine;

public class ShadersList : MonoBehaviour 
{
	public Shader[] list;
	
}
