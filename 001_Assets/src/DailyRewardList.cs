/*
 * Holds a daily reward reply: a result code, a version string, and one reward entry per day.
 */
using System.Collections.Generic;
 
public struct DailyRewardList
{
	public enum Result
	{
		Success = 0,
		DAILYREWARD_SAME_VERSION = 531
	}
 
	public int result;
 
	public string version;
 
	public List<DailyRewardList.DailyReward> rewardList;
 
	public class DailyReward
	{
		public short day;
 
		public int item_id;
 
		public short item_type;
 
		public int item_count;
	}
}
