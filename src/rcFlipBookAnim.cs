/*
 * Animates a sprite sheet by setting the material's texture offset and scale to one tile of a
 * uvAnimationTileX by uvAnimationTileY grid. Frames advance at framesPerSecond. When frameIndices
 * and frameCounts are non-empty arrays of equal length, each listed frame is held for its count of
 * frame times and each unlisted frame for one.
 */
using UnityEngine;

public class rcFlipBookAnim : MonoBehaviour
{
    // The number of tiles in the texture
    public int uvAnimationTileX = 8;
    public int uvAnimationTileY = 8;
    public int[] frameIndices;
    public int[] frameCounts;

    private float index;
    private int realFrameIndex;
    private int totalFrames;
    private bool useFakeFrames;

    // The number of frames to cycle through per second
    public float framesPerSecond = 10f;

    // Use this for initialization
    void Start ()
    {
        totalFrames = uvAnimationTileX * uvAnimationTileY;

        // Paired arrays switch on held frames; totalFrames also grows by the sum of counts, but
        // only the plain branch reads it.
        if (frameIndices.Length == frameCounts.Length && frameCounts.Length > 0)
        {
            foreach (int count in frameCounts)
            {
                totalFrames += count;
            }
            useFakeFrames = true;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        index += Time.deltaTime * framesPerSecond;

        if (useFakeFrames)
        {
            bool processed = false;

            for(int i = 0; i < frameCounts.Length; ++i)
            {
                if (frameIndices[i] == realFrameIndex)
                {
                    if (index - realFrameIndex > frameCounts[i])
                    {
                        realFrameIndex++;
                        // Wraps past the last tile, so 63 goes to 0 in an 8x8 sheet. Resetting
                        // index makes the next hold count from this frame.
                        realFrameIndex %= uvAnimationTileX * uvAnimationTileY;

                        index = realFrameIndex;
                    }
                  
                    processed = true;
                    break;
                }
            }

            if (!processed)
            {
                if((int)index > realFrameIndex)
                {
                    realFrameIndex++;
                    realFrameIndex %= uvAnimationTileX * uvAnimationTileY;

                    index = realFrameIndex;
                }
            }
        }
        else
        {
            // Plain mode simply cycles, so index 70.4 in an 8x8 sheet shows frame 6.
            realFrameIndex = (int)index % totalFrames;
        }

        // calculate index
        int indexX = realFrameIndex % uvAnimationTileX;
        // In 8 columns, frame 10 is column 2, row 1. Row 0 has UV offset y 0, the bottom edge of
        // the texture.
        int indexY = realFrameIndex / uvAnimationTileX;

        Vector2 texSize = new Vector2( 1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);

        // build offset
        Vector2 uvOffset = new Vector2( indexX * texSize.x, indexY * texSize.y 	);

        // In Unity, renderer.material gives this renderer its own material instance, so other
        // objects sharing the material are not moved.
        renderer.material.SetTextureOffset ("_MainTex", uvOffset);
        renderer.material.SetTextureScale ("_MainTex", texSize);
    }
}
