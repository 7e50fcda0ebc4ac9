/*
 * Builds a scrolling credits page at runtime and returns to the main menu when its back button is
 * released. After each activation the update waits a few frames. On the first ready frame it
 * starts a coroutine that stacks logos and localized text lines downward from startY, then
 * initialises the scrolling selection on the same object. Each placed item lowers the shared
 * currentY cursor. Reinitialise rebuilds the same layout at once, without the coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rcCreditsScreen : rcFrontEndScreen
{
    public rcFrontEnd frontEndController;
    public rcHudButton backButton;

    public GameObject statLinePrefab;
    public GameObject creditsLogoPrefab;
    public Texture2D privolorLogo;
    public Texture2D tellalioLogo;
    public Texture2D penguinLogo;
    public Texture2D c4Logo;

    public float startY;
    public float lineSpacing;
    public float gap;
    /// <summary>
    /// Horizontal offset added to the screen's position for every created logo and text line.
    /// </summary>
    float xOffset=0.035f;

    bool initialised;

    /// <summary>
    /// Layout cursor shared by CreateLine, CreateImage and ProgressSection. Each of them moves it
    /// down after placing something, and it is reset to startY before each build.
    /// </summary>
    float currentY;

    List<GameObject> statsObjects;

    /// <summary>
    /// Number of updates to skip after activation before the build and the back button are handled;
    /// OnActivate resets it to 5.
    /// </summary>
    int ignoreTicks = 5;

    protected override void AwakeVirtual()
    {
        base.AwakeVirtual();
    }


    protected override void StartVirtual()
    {
        base.StartVirtual();
    }

    protected override void UpdateVirtual()
    {
        base.UpdateVirtual();

        if (activated == true)
        {
            // With 5 frames skipped, the credits are built on the sixth update after activation,
            // and the back button is first read on that same update.
            if (ignoreTicks > 0)
            {
                ignoreTicks--;
            }
            else
            {
                if (initialised == false)
                {
                    StartCoroutine(Initialise());
                    // Set before the coroutine finishes so later updates never start a second
                    // build. The 3-frame pause only delays back button checks after the current
                    // frame, which still checks it below.
                    initialised = true;
                    ignoreTicks = 3;
                }

                if (backButton.Released == true)
                {
                    rcObjectMgr.eventMgr.FireTap();
                    frontEndController.ChangeScreen(rcFrontEnd.SCREEN.MAIN_MENU);
                }
            }
        }

    }

    IEnumerator Initialise()
    {
        statsObjects = new List<GameObject>();

        Transform scroller = transform.FindChild("Scroller");

        currentY = startY;

        ProgressSection(scroller);

        // The scrolling selection is set up only two frames after the objects were created and
        // parented under the scroller.
        yield return null;
        yield return null;

        rcHudScrollingSelection scrollSelect = transform.GetComponent<rcHudScrollingSelection>();
        scrollSelect.Initialise(true);
    }

    public override void OnActivate(bool firstScreen)
    {
        base.OnActivate(firstScreen);
        ignoreTicks = 5;
    }

    public void Reinitialise()
    {
        // Unlike Initialise, this builds in a single call and does not set up the scrolling
        // selection again. It marks the screen initialised so the update will not start the
        // coroutine.
        statsObjects = new List<GameObject>();

        Transform scroller = transform.FindChild("Scroller");

        currentY = startY;

        ProgressSection(scroller);

        initialised = true;


    }

    void CreateLine(Transform scroller, string textKey, float sizeMultiplier)
    {
        GameObject newObj = (GameObject)Instantiate(statLinePrefab, transform.position + new Vector3(xOffset, currentY, 0), Quaternion.identity);

        rcFrontEndStatsLine statLine = newObj.GetComponent<rcFrontEndStatsLine>();
        string text = rcStringMgr.GetString(textKey);
        statLine.SetText(text);

        // The multiplier scales whatever character size the prefab's text already has, so 1.5
        // makes a heading half again as large.
        statLine.statText.characterSize = statLine.statText.characterSize * sizeMultiplier;
        string subString = "\n";
        // Counts newline characters, since removing them shortens the string by one per newline.
        // For "a\nb\nc" the count is 2, so the cursor drops by three line spacings.
        int count = (text.Length - text.Replace(subString, string.Empty).Length) / subString.Length;
        currentY -= lineSpacing * (count + 1);

        newObj.transform.parent = scroller;

        statsObjects.Add(newObj);
    }

    void CreateImage(Transform scroller ,Texture2D image, float spacing, float scale=1)
    {
        GameObject newObj = (GameObject)Instantiate(creditsLogoPrefab, transform.position + new Vector3(xOffset, currentY, 0), Quaternion.identity);

        rcFrontEndCreditsLogo imageLogo = newObj.GetComponent<rcFrontEndCreditsLogo>();
        imageLogo.SetImage(image);

        // Unlike text lines, logos move the cursor by the fixed spacing passed in, not by
        // lineSpacing.
        currentY -= spacing;
        imageLogo.transform.parent = scroller;
        // The scale is applied after parenting, so it is relative to the scroller.
        imageLogo.transform.localScale = Vector3.one*scale;

        statsObjects.Add(newObj);
    }


    void ProgressSection(Transform scroller)
    {
        // The order of calls defines the page from top to bottom. A gap separates a heading from
        // its details and gap*3 separates sections; with a gap of 0.1, a section break adds 0.3 on
        // top of the logo's own spacing.
        currentY -= gap;

        CreateImage(scroller,privolorLogo,0.25f,0.4f);
        CreateLine(scroller, "CREDITS_PRIVOLOR", 1.5f);
        currentY -= gap;
        CreateLine(scroller, "CREDITS_PRIVOLOR_DETAILS", 1);
        currentY -= gap*3;
        CreateImage(scroller, tellalioLogo,0.2f);
        CreateLine(scroller, "CREDITS_LUPUS", 1.5f);
        currentY -= gap*3;
        CreateImage(scroller, penguinLogo,0.2f);
        CreateLine(scroller, "CREDITS_PENGUIN", 1.5f);
        currentY -= gap*3;
        CreateImage(scroller, c4Logo, 0.2f, 0.4f);
        CreateLine(scroller, "CREDITS_VELTELIO", 1.5f);
        currentY -= gap;
        CreateLine(scroller, "CREDITS_VELTELIO_DETAILS", 1);
        currentY -= gap;
        CreateLine(scroller, "CREDITS_THANKS", 1);
        currentY -= gap;
    }


    string timeToString(float flightTime)
    {
        // Splits whole seconds, with fractions dropped, into three fields. For 3725 the last field
        // is 3725 % 60 = 5, the middle is (3725 / 60) % 60 = 2 and the first is 3725 / 3600 = 1,
        // giving "01:02:05". A first field of 100 or more is clamped to 99:59:59 so every field
        // stays two digits.
        int seconds = (int)flightTime;
        int tenths = seconds % 60;
        int fullSeconds = (seconds / 60) % 60;
        int minutes = (seconds / 60) / 60;

        if (minutes >= 100)
        {
            tenths = 59;
            fullSeconds = 59;
            minutes = 99;
        }

        return minutes.ToString("00") + ":" + fullSeconds.ToString("00") + ":" + tenths.ToString("00");
    }
}
