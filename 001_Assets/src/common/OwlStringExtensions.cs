/*
 * Parses with the invariant culture, so "1.5" reads the same on every device locale. When TryParse
 * fails, value keeps 0. Example: "-", "" or null all give 0, and "12" gives 12.
 */
using System.Globalization;

// DB/서버 문자열을 숫자로. 숫자가 아니면 ("-" 등) 0.
public static class OwlStringExtensions {

	public static int ToInt(this string s){
		int value;
		int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static float ToSingle(this string s){
		float value;
		float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static double ToDouble(this string s){
		double value;
		double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		return value;
	}

	public static long ToInt64(this string s){
		long value;
		long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
		return value;
	}
}
