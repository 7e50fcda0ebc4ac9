using UnityEngine;

/// <summary>
/// Running mean and per-axis sample standard deviation over a ring buffer of the last
/// totalNumSamples positions.
/// </summary>
public class TouchStats
{
   public struct Sample
   {
      public Vector2 pos;
      public Vector2 scatter;
   };
   
   private Sample[] history = null;
   private int curSample = 0;
   /// <summary>
   /// This is static and holds the size last passed to InitHistory; each instance bounds its
   /// window by the length of its own history array.
   /// </summary>
   public static int totalNumSamples = 3;
   public int sampleCount = 0;
   private Vector2 sum = new Vector2();
   /// <summary>
   /// This holds the sum of squared deviations, not the variance itself.
   /// </summary>
   private Vector2 variance = new Vector2();
   public Vector2 mean = new Vector2();
   public Vector2 stddev = new Vector2();
   
   // init history
   public void InitHistory(int numSamples)
   {
      // InitHistory must be called before Clear or Update, because history starts null.
      totalNumSamples = numSamples;
      history = new Sample[totalNumSamples];
      Clear();
   }

   // Clear history
   public void Clear()
   {
      curSample = 0;
      sampleCount = 0;
      for (int i = 0; i < history.Length; ++i)
      {
         history[i].pos = Vector2.zero;
         history[i].scatter = Vector2.zero;
      }
      sum = Vector2.zero;
      variance = Vector2.zero;
      mean = Vector2.zero;
      stddev = Vector2.zero;
   }
   
   // update sample history
   public void Update(Vector2 position)
   {
      sampleCount++;
      int numSamples = sampleCount < history.Length ? sampleCount : history.Length;

      // erase scatter and sum for sample we are about to overwrite
      sum -= history[curSample].pos;
      variance -= history[curSample].scatter;

      // add sample
      history[curSample].pos = position;
      
      // update stats
      sum += history[curSample].pos;
      mean = sum / numSamples;
      
      // Each scatter uses the mean at the time of insertion, so the result approximates the
      // standard deviation rather than recomputing it exactly.
      Vector2 diff = position - mean;
      history[curSample].scatter.x = diff.x * diff.x;
      history[curSample].scatter.y = diff.y * diff.y;
      variance += history[curSample].scatter;
      
      if (numSamples > 1)
      {
         // per axis std dev formula
         stddev.x = Mathf.Sqrt(variance.x / (numSamples - 1));
         stddev.y = Mathf.Sqrt(variance.y / (numSamples - 1));
      }

      // update sample index
      if (++curSample >= history.Length)
         curSample = 0;
   }
   
   // CloseToMean
   // Returns true if sample is close to mean.
   // Current test is per axis.
   // Other option would have been to compute the absolute distance from the mean position (2D)
   public bool CloseToMean(Vector2 pos, float numStdDevs)
   {
      bool bClose = true;
      if (sampleCount > 1)
      {
         // A zero stddev on an axis gives infinity for an off-mean value, so a constant axis
         // rejects any off-mean value.
         float distX = pos.x == mean.x ? 0f : Mathf.Abs(pos.x - mean.x) / stddev.x;
         float distY = pos.y == mean.y ? 0f : Mathf.Abs(pos.y - mean.y) / stddev.y;
         bClose = (distX <= numStdDevs && distY <= numStdDevs);
      }
      return bClose;
   }

   public static void LinearRegression(Vector2 [] points, out float m, out float b)
   {
      int n = points.Length;
      if (n > 0)
      {
          float sum_x = 0;
          float sum_y = 0;
          float sum_xy = 0;
          float sum_xx = 0;
          foreach(Vector2 p in points)
          {
              sum_x += p.x;
              sum_y += p.y;
              sum_xy += p.x * p.y;
              sum_xx += p.x * p.x;
          }

         // If all x values are equal, the denominator is zero and m becomes infinite or NaN.
         m = (n * sum_xy - sum_x * sum_y)/(n * sum_xx - sum_x * sum_x);
         b = (sum_y - m * sum_x) / n;
      }
      else
      {
         m = 0.0f;
         b = 0.0f;
      }
   }
};
