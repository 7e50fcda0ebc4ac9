/*
 * Scrolls the main texture of every material on the renderer along a normalised direction at speed
 * units per second, unless paused.
 */
using UnityEngine;

public class rcScrollingUVs : MonoBehaviour
{
    public float speed = 0.00001f;
    public Vector2 direction = new Vector2(0f, 1f);
    private bool _pauseScrolling = false;

    public bool pauseScrolling
    {
        set
        {
            _pauseScrolling= value;
        }
    }

    void Start()
    {
        // Normalising makes speed the scroll rate whatever the length of direction, so (0, 2)
        // becomes (0, 1). It runs only in Start, so later changes to direction are not normalised.
        direction.Normalize();
    }

    // Update is called once per frame
	void Update () 
    {
        if(!_pauseScrolling)
        {
            foreach (Material material in renderer.materials) 
            {
                Vector2 offset = material.GetTextureOffset("_MainTex");
                offset += direction * Time.deltaTime * speed;
                offset.x = offset.x % 1f;
                offset.y = offset.y % 1f;
                material.SetTextureOffset("_MainTex", offset);
            }
        }
    }
}
