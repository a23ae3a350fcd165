/*
 * Holds a wave display's widget, icon and label references.
 */
using UnityEngine;

public class UiWave : MonoBehaviour
{
	public UIWidget ui;
    public UISprite icon;
	public UILabel wave;
}
