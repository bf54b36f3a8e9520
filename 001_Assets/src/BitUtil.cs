using System.Collections.Generic;

public static class BitUtil
{
	// chunk 의 하위 bitCount 비트를 낮은 비트부터 list 에 붙인다
	public static void ToList(ref List<bool> list, long chunk, int bitCount)
	{
		// Example: chunk 6, bitCount 3 appends false, true, true.
		for (int i = 0; i < bitCount; i++)
		{
			list.Add(((chunk >> i) & 1) == 1);
		}
	}
}
