/*
 * Scrolls the offsets of selected texture properties on this renderer's material each frame,
 * including in the editor, unless paused or with no shared material. textures names the properties
 * and scrollUVs flags which ones move. Both are indexed by position in textureIDs, so each needs
 * at least textureIDs.Length entries.
 */
using UnityEngine;

[ExecuteInEditMode]
public class rcScrollingUVMultiTexture : MonoBehaviour
{
    public float speed = 0.00001f;
    public Vector2 direction = new Vector2(0f, 1f);
    private bool _pauseScrolling = false;
    [HideInInspector]
    public string[] textures;
    [HideInInspector]
    public int[] textureIDs;
    public string[] textureDesc;
    public bool[] scrollUVs;

    public bool pauseScrolling
    {
        set
        {
            _pauseScrolling= value;
        }
    }

    void Start()
    {
    }

    // Update is called once per frame
	void Update () 
    {
        if(!_pauseScrolling && gameObject.activeInHierarchy && renderer.sharedMaterial != null)
        {
            for (int i = 0; i < textureIDs.Length; ++i)
            {
                if (scrollUVs[i])
                {
                    Vector2 offset = renderer.material.GetTextureOffset(textures[i]);
                    offset += direction * Time.deltaTime * speed;
                    // C# % keeps the sign, so offsets stay within (-1, 1); with a repeating
                    // texture the wrap is not visible.
                    offset.x = offset.x % 1f;
                    offset.y = offset.y % 1f;
                    renderer.material.SetTextureOffset(textures[i], offset);
                }
            }
        }
    }
}
