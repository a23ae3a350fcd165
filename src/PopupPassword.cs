/*
 * Holds a four-digit room password that is shown as four digit labels and mirrored in an input
 * field and the password field. It can be randomised, typed, stepped digit by digit, or loaded
 * from and saved to PlayerPrefs.
 */
using System;
using UnityEngine;

public class PopupPassword : MonoBehaviour
{
    private const string PPKey = "CoopRoomPass";

    public UIInput passLabel;
    public UILabel passDigit1;
    public UILabel passDigit2;
    public UILabel passDigit3;
    public UILabel passDigit4;

    /// <summary>
    /// Kept equal to the four digit labels joined together by AssignPassword.
    /// </summary>
    internal string password = string.Empty;

    public void RandomPassword()
    {
       // Range's upper bound is exclusive, so this gives 0 to 9999, padded to four digits (42
       // becomes "0042").
       string pass = UnityEngine.Random.Range(0, 10000).ToString("0000");
        Set(pass);
    }

    /// <summary>
    /// Needs at least four characters. Each of the first four goes to its own digit label, and then
    /// the field and input are resynced.
    /// </summary>
    public void Set(string pass)
    {

       passDigit1 .text =  pass.Substring(0, 1);
       passDigit2.text = pass.Substring(1, 1);
       passDigit3.text = pass.Substring(2, 1);
       passDigit4.text = pass.Substring(3, 1);
        AssignPassword();

    }

    public bool Load()
    {
        var p = PlayerPrefs.GetString(PopupPassword.PPKey, string.Empty);
        int n = 0;
        // Only a stored value four characters long that parses as an integer is applied. Otherwise
        // the digits stay as they are and false is returned.
        if (p.Length == 4 && int.TryParse(p, out n))
        {
            Set(p);
            return true;
        }
        return false;
    }

    public static void Save(string password)
    {
        PlayerPrefs.SetString(PopupPassword.PPKey, password);
        PlayerPrefs.Save();

    }

    void AssignPassword()
    {
       password = passLabel.value = passDigit1.text + passDigit2.text + passDigit3.text + passDigit4.text;

    }

    /// <summary>
    /// Typed text is cut to four characters or left-padded with zeros ("7" becomes "0007") before
    /// being spread over the digits.
    /// </summary>
    public void OnChange_Password()
    {

        string p = password;

        if (passLabel.value.Length >= 4)
            p = passLabel.value.Substring(0, 4);
        else
            p = passLabel.value;

        if (p.Length < 4)
            p = p.PadLeft(4, '0');

        Set(p);

    }

    public void OnClick_Digit1()
    {
        DigitInc(passDigit1);
    }

    public void OnClick_Digit2()
    {
        DigitInc(passDigit2);
    }

    public void OnClick_Digit3()
    {
        DigitInc(passDigit3);
    }

    public void OnClick_Digit4()
    {
        DigitInc(passDigit4);
    }

    /// <summary>
    /// Steps a digit up and wraps 9 to 0. Text that does not parse leaves i at 0, so the digit
    /// becomes "0".
    /// </summary>
    void DigitInc(UILabel digit)
    {
        int i = 0;

        if (int.TryParse(digit.text, out i))
            if (++i > 9)
                i = 0;
        digit.text = i.ToString();

        AssignPassword();
    }
}
