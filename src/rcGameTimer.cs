/*
 * Adds frame deltas to a total and a per-section play time only while unpaused. The timer starts
 * paused, so an owner must call playTimer and then UpdateManual every frame.
 */
using UnityEngine;

public class rcGameTimer
{
    float totalGameTime;
    float sectionTime;
    bool paused = true;

    public rcGameTimer()
    {

    }

    public float TotalGameTime
    {
        get
        {
            return totalGameTime;
        }
    }

    public float SectionTime
    {
        get
        {
            return sectionTime;
        }
    }


    public void PauseTimer()
    {
        paused = true;
    }

    public void playTimer()
    {
        paused = false;
    }

    public void ChangeSection()
    {
        // Only the section time resets; the total keeps accumulating.
        sectionTime = 0f;
    }

    public void UpdateManual()
    {
        if (!paused)
        {
            totalGameTime += Time.deltaTime;
            sectionTime += Time.deltaTime;
        }
    }
}
