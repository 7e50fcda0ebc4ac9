/*
 * Produces slowly changing random values driven by Time.time, using one shared FractalNoise
 * created on first use. GetVector3 samples it at three fixed offsets for three components, and
 * Get(speed) slows time by a further factor of 100.
 */
using UnityEngine;

public class SmoothRandom
{
    private static FractalNoise s_Noise;

    public static UnityEngine.Vector3 GetVector3( float speed )
    {
        float time = Time.time * 0.01f * speed;
        return new UnityEngine.Vector3( Get().HybridMultifractal( time, 15.73f, 0.58f ),
                                        Get().HybridMultifractal( time, 63.94f, 0.58f ),
                                        Get().HybridMultifractal( time, 0.2f, 0.58f ) );
    }

    public static float Get( float speed )
    {
        float time = Time.time * 0.01f * speed;
        return Get().HybridMultifractal( time * 0.01f, 15.7f, 0.65f );
    }

    private static FractalNoise Get()
    {
        if( s_Noise == null )
        {
            s_Noise = new FractalNoise( 1.27f, 2.04f, 8.36f );
        }

        return s_Noise;
    }
}
