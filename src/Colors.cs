/*
 * Builds a "^c" colour tag followed by one hex digit for each of red, green, blue and alpha.
 */
using UnityEngine;

public class Colors {
	public static Color blue = Color.cyan;

	public static string ColorToHex(Color clr)
	{
		string hex = "^c";
		hex += floatToHex(clr.r);
		hex += floatToHex(clr.g);
		hex += floatToHex(clr.b);
		hex += floatToHex(clr.a);
		return hex;
	}
	
	private static string floatToHex(float flt)
	{
		char[] hexChars = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
		
		// Truncates 0..1 onto 0..15: 0.5 gives 7, 1 gives F, so cyan becomes "^c0FFF".
		int digit = (int)(15f * flt);
		
		return hexChars[digit].ToString();
	}
}
