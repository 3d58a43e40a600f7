namespace uarm.Common.UI
{
	/// <summary>
	/// State of a start-up stage on the splash window. SplashWnd uses the first five names, the
	/// start-up code the short ones (aliases). Dimmed must stay 0: new stages start in it.
	/// </summary>
	public enum StageState
	{
		Dimmed = 0,
		Active,
		Passed,
		Skipped,
		Failed,

		Ok = Passed,
		Skip = Skipped,
		Error = Failed,
	}
}
