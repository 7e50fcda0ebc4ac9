#if !SHOW_OGRE3D_ONLY

using UnityEngine;

public class rcHudDynamicTracker : MonoBehaviour
{
	public rcHudDynamic NumeratorGameObject;
	public rcHudDynamic DenominatorGameObject;
	public rcGradientText Slash;
	
	public int Numerator
	{
		set {
			numerator = value;
			NumeratorGameObject.Number = numerator;
		}
	}
	
	public int Denominator
	{
		set {
			denominator = value;
			DenominatorGameObject.Number = denominator;
		}	
	}
	
	private int numerator	 = 1;
	private int denominator	= 1;
}
#endif
