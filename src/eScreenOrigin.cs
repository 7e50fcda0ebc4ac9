/// <summary>
/// Names the four screen corners as origins; TOP_LEFT is zero and the rest count upward.
/// </summary>
public enum eScreenOrigin
{
	TOP_LEFT = 0,
	TOP_RIGHT,
	BOTTOM_LEFT,
	BOTTOM_RIGHT,
}
