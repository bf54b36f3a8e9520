// 가중치에 따라 items 중 하나를 뽑는다
public class ProbCalc2
{
	string[] items;
	int[] weights;
	/// <summary>
	/// The sum of all weights, which sets the range that GetNext draws from.
	/// </summary>
	int total;

	public ProbCalc2( string[] items, int[] weights )
	{
		this.items = items;
		this.weights = weights;
		foreach( int weight in weights )
		{
			total += weight;
		}
	}

	public string GetNext()
	{
		// The upper bound is exclusive. Example: weights {3, 1} give total 4, so pick 0 to 2
		// returns the first item and 3 returns the second.
		int pick = UnityEngine.Random.Range( 0, total );
		for( int i = 0; i < items.Length; i++ )
		{
			if( pick < weights[i] )
			{
				return items[i];
			}
			pick -= weights[i];
		}
		return null;
	}
}
