namespace uarm.Common.UI
{
	/// <summary>
	/// Converts the values of a StringList between their stored and their shown form.
	/// </summary>
	public interface IStringListFilter
	{
		string ToVisibleForm(string value);
		string FromVisibleForm(string value);
	}
}
