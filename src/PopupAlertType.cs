/// <summary>
/// Render orders for PopupAlert.ShowAlertMessage's renderOrder argument, by where the alert is
/// raised. GenericButton, for an alert raised by a button on a page or popup, is the alert's
/// usual order, above every page and popup.
/// </summary>
public static class PopupAlertType
{
    public const int GenericButton = 10002;
}
