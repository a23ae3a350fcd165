/*
 * Holds Inspector references to a title label and back button.
 */
using UnityEngine;

public class NavTitleBackButton : MonoBehaviour
{
	public UILabel TitleLabel;

	public UIButton BackButton;
}
