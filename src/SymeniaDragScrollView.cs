/// <summary>
/// A drag scroll view that exposes the inherited scroll view and anchors targetWidget to it with
/// zero offsets when that view has a panel.
/// </summary>
public class SymeniaDragScrollView : UIDragScrollView
{
	public UIWidget targetWidget;

	public UIScrollView TargetScrollView
	{
		get
		{
			return scrollView;
		}
		set
		{
			scrollView = value;
		}
	}

	public void resizeCollisionBox()
	{
		if (TargetScrollView.panel != null)
		{
			targetWidget.SetAnchor(TargetScrollView.gameObject, 0, 0, 0, 0);
		}
	}
}
