/*
 * Sets the label and value text of one stats line, each on its own TextMesh.
 */
using UnityEngine;

public class rcFrontEndStatsLine : MonoBehaviour {

    public TextMesh statText;
    public TextMesh statValue;

    public void SetText(string str)
    {
        statText.text = str;
    }

    public void SetValue(string str)
    {
        statValue.text = str;
    }
}
