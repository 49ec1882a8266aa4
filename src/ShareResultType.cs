/// <summary>
/// Outcome of a share: Successfull, Canceled, or CanceledFromView.
/// </summary>
public enum ShareResultType
{
	Successfull,
	Canceled,
	CanceledFromView
}
