/*
 * Carries a result code and the completion state packed as long chunks of bits.
 */
using System.Collections.Generic;
 
public struct CompleteCollectQuestList
{
	public int result;
	public List<long> completeChunkList;
 
	/// <summary>
	/// Unpacks each chunk with BitUtil.ToList into one list, in chunk order; no chunks give an
	/// empty list, and a null completeChunkList throws.
	/// </summary>
	public List<bool> ToListFromCompleteChunk()
	{
		List<bool> completeList = new List<bool>();
		foreach (long completeChunk in this.completeChunkList)
		{
			BitUtil.ToList(ref completeList, completeChunk, GlobalConsts.CHUNK_SIZE_COMPLETE_COLLECT_REWARD_BLOCK);
		}
		return completeList;
	}
	public enum Result
	{
		Success = 0,
		UnkownFailed = 2,
		NotExistAccountFromUUID = 502
	}
}
