/// <summary>
/// A page user control that adds no behaviour beyond its UserControl base.
/// </summary>
public class UserControl_Footer : System.Web.UI.UserControl
{
}
