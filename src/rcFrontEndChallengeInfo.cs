/*
 * Groups references to one challenge entry's display widgets so other code can reach them through
 * a single component.
 */
using UnityEngine;

public class rcFrontEndChallengeInfo : MonoBehaviour {
    public rcHudText title;
    public rcHudProgressBar progressBar;
    public GameObject skipButton;
    public TextMesh skipCost;
    public rcHudTexture icon;
    public rcHudTexture tickIcon;
    public rcHudTexture backgroundIcon;
}
