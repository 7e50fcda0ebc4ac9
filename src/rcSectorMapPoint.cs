/*
 * A sector corner marker. The sector map reads its local X and Z as a 2D position for edge and
 * collision math.
 */
using UnityEngine;
using Diag = System.Diagnostics;





public class rcSectorMapPoint : MonoBehaviour
{
  public bool edgeFatnessCorner;

  public rcSectorMap parentSectorMap
  {
    get {
      return transform.parent.GetComponent<rcSectorMap>();
    }
  }

  public Vector2 position2D
  {
    get {
      return new Vector2(transform.localPosition.x, transform.localPosition.z);
    }
  }
}
