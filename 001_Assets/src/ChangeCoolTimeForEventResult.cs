/// <summary>
/// Plain data for a cooltime change tied to an event: a result code, cooltime and event timing
/// values, and paired money and star amounts, used and current.
/// </summary>
public class ChangeCoolTimeForEventResult
{
	public enum Result
	{
		Success = 0,
		UnkownFailed = 2,
		NotExistAccountFromUUID = 502,
		INVALID_EVENT_INFO = 558,
		NEED_SYNC_EVENT = 559,
		NOT_EXIST_COOLTIME = 557,
		NEED_SYNC_CURRENCY = 511
	}
 
	public int result;
 
	public int cooltime_id;
 
	public int cooltime_item_id;
 
	public int cooltime_interval;
 
	public int event_key;
 
	public int event_left_enable_start_time;
 
	public int event_left_enable_end_time;
 
	/// <summary>
	/// The use_ values and the current_ values that follow pair up by currency.
	/// </summary>
	public int use_money;
 
	public int use_star;
 
	public int current_money;
 
	public int current_star;
}
