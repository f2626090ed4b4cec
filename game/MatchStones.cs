/*
 * Gathers up to seven distinct stone IDs with their positions. AddNewStone ignores repeated IDs,
 * and an eighth distinct ID overruns the arrays. GetCenter averages the stored positions.
 */
using UnityEngine;

public class MatchStones
{
	public int count;
	public int[] stones = new int[7];
	public Vector3[] positions = new Vector3[7];

	public Vector3 GetCenter()
	{
		Vector3 vector = Vector3.zero;
		for (int i = 0; i < count; i++)
			vector += positions[i];
		return vector / count;
	}

	public void AddNewStone(int ID, Vector3 position)
	{
		for (int i = 0; i < count; i++)
			if (this.stones[i] == ID)
				return;

		stones[count] = ID;
		positions[count] = position;
		++count;
	}
}
