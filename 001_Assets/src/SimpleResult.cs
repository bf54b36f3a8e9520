/// <summary>
/// Plain data pairing a success flag with a result text.
/// </summary>
public class SimpleResult
{
	public bool is_success;
 
	public string result_text;
}
