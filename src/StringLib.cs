using System.Text;

public static class StringLib
{
	/// <summary>
	/// "aftTorpedo" gives "aft Torpedo": a space before each capital that follows a lower-case
	/// letter or a digit.
	/// </summary>
	public static string CamelToSpaces(string text)
	{
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < text.Length; i++)
		{
			if(i > 0 && char.IsUpper(text[i]) && char.IsLetterOrDigit(text[i - 1]) && !char.IsUpper(text[i - 1]))
				sb.Append(' ');
			sb.Append(text[i]);
		}
		return sb.ToString();
	}
}
