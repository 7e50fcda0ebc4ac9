/*
 * Drives the display of one achievement row, which has a normal and a bought variant shown one at
 * a time. Names and subtitles are written to both variants so they stay in step.
 */
using UnityEngine;

public class rcFrontEndAchievementsItem : MonoBehaviour
{
    public rcHudText nameText;
    public rcHudText boughtNameText;
    public rcHudText costText;
    public rcHudText subTitleText;
    public rcHudText boughtSubTitleText;


    public Vector3 IconLocalPosition;
    [HideInInspector]
    public rcHudTexture AchievementIcon;
    public rcHudTexture PadlockIcon;
    public rcHudTexture mainButton;
    public rcHudTexture boughtDisplay;
    public Transform Icon;


    public void Initialise(string name, bool bought, int costAmount, Texture2D texture)
    {
        mainButton.gameObject.SetActive(true);
        boughtDisplay.gameObject.SetActive(false);
        SetName(rcStringMgr.GetString(name));
        costText.SetText(string.Format("{0}", costAmount));
        PadlockIcon.SetTexture(texture);
        // Records the padlock's world position, not its local one.
        IconLocalPosition = PadlockIcon.transform.position;
    }

    /// <summary>
    /// Only activates the padlock object.
    /// </summary>
    public void SetIcon(rcChallengeManager.IconType iconType, bool large)
    {
        PadlockIcon.gameObject.SetActive(true);
    }


    public void SetName(string name)
    {
        nameText.SetText(name);
        boughtNameText.SetText(name);
    }

    public void SetSubTitle(string subTitle)
    {
        subTitleText.SetText(subTitle);
        boughtSubTitleText.SetText(subTitle);
    }

    /// <summary>
    /// The two variants are toggled opposite each other, so exactly one of them is active after
    /// this call.
    /// </summary>
    public void SetBought(bool bought)
    {
        mainButton.gameObject.SetActive(!bought);
        boughtDisplay.gameObject.SetActive(bought);
    }
}
