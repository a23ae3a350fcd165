/*
 * Formats a restriction amount into one of two labels. Stat changes go to the short label as a
 * percentage, cooldown changes go to the full label with a CD prefix, and only the label in use
 * stays active.
 */
using UnityEngine;

public class PetRestrictionLabel : MonoBehaviour
{
    public UILabel textLabelWithDebuff;
    public UILabel fullTextLable;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    public void setStatModify(int value)
    {
        textLabelWithDebuff.gameObject.SetActive(true);
        fullTextLable.gameObject.SetActive(false);

        // A positive value shows in red as a reduction, so 15 gives -15% and -15 gives +15% in
        // green. 0 falls through to green +0%.
        if (value > 0)
        {
            textLabelWithDebuff.color = Color.red;
            textLabelWithDebuff.text = string.Format("-{0}%", value);
        }
        else
        {
            textLabelWithDebuff.color = Color.green;
            textLabelWithDebuff.text = string.Format("+{0}%", -value);
        }
    }

    public void setCDModify(int value)
    {
        textLabelWithDebuff.gameObject.SetActive(false);
        fullTextLable.gameObject.SetActive(true);

        string cd = "CD";
        // A positive value lengthens the cooldown, so 2 gives CD +2 in red and -2 gives CD -2 in
        // green.
        if (value > 0)
        {
            fullTextLable.color = Color.red;
            fullTextLable.text = string.Format("{0} +{1}", cd, value);
        }
        else
        {
            fullTextLable.color = Color.green;
            fullTextLable.text = string.Format("{0} -{1}", cd, -value);
        }
    }
}
