using System.Collections.Generic;
using UnityEngine;

// This holds the data classes the waves are built from
[System.Serializable]
public class Waves : MonoBehaviour
{
	// an enemy and the position it spawns at
	[System.Serializable]
	public class EnemyandPos
	{
		[SerializeField] public string Enemy;
		[SerializeField] public Vector3 Position;
	}

	[System.Serializable]
	// a single wave of enemies
	public class Wave
	{
		// the delay before the next wave spawns
		[SerializeField] public float Delay;
		// the enemies spawned in this wave
		[SerializeField] public List<EnemyandPos> Enemies = new List<EnemyandPos>();
	}

	[System.Serializable]
	public class WaveList
	{
		// the number of alive enemies at or below which the next wave list starts
		[SerializeField] public int EnemyThreshold;
		// and the list of waves
		[SerializeField] public List<Wave> Waves = new List<Wave>();
	}
}
