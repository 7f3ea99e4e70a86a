using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class WaveManager : MonoBehaviour, IWaveManager
{

	// This enum is to simply store and identify the various enemies that we would want to give to the player
	public enum EnemyTypes
	{
		emptySpawn, 
		basicPursue, 
		basicPursueLong, 
		basicRanged, 
		basicRangedLong, 
		basicHeatRanged,
		basicHeatRangedLong,
		eyeBomb,
		shield
	}
	
	// the prefabs for each of the enemies that the waves can spawn
	[SerializeField] private GameObject m_EmptySpawn;
	[SerializeField] private GameObject m_BasicPursue;
	[SerializeField] private GameObject m_BasicPursueLong;
	[SerializeField] private GameObject m_BasicRanged;
	[SerializeField] private GameObject m_BasicRangedLong;
	[SerializeField] private GameObject m_BasicHeatRanged;
	[SerializeField] private GameObject m_BasicHeatRangedLong;
	[SerializeField] private GameObject m_EyeBomb;
	[SerializeField] private GameObject m_Shield;
	
	// Anything from the mech horse up through the demon heads
	[SerializeField] private GameObject m_MechHorseA;
	[SerializeField] private GameObject m_TurretA;
	[SerializeField] private GameObject m_DemonHeadA;
	[SerializeField] private GameObject m_DemonHeadB;
	[SerializeField] private GameObject m_DemonHeadC;
	[SerializeField] private GameObject m_DemonHeadD;
	[SerializeField] private GameObject m_DemonHeadE;
	
	// the announcements played at the start of each wave
	[SerializeField] private AudioClip[] m_WaveAnnouncments;
	private AudioSource m_Audio;
	
	// the text file the waves are read from
	[SerializeField] private TextAsset m_WaveFile;

	// the pieces of the wave file as it is split up
	private string m_WaveFileString;
	private string[] m_WavesListString;
	private string[] m_WaveString;
	private string[] m_EnemyAndPosString;
	private string[] m_EnemyAndPosElementsString;

	private float m_Delay;
	private float m_LastWave;

	private int m_Index;
	[SerializeField] private int m_CurrentWave;
	[SerializeField] private int m_CurrentAliveEnemies;

	// this is the data base of sorts to look up which enemy to spawn from its name in the wave file
	private Dictionary<string, GameObject> EnemyDictionary = new Dictionary<string, GameObject>();
	[SerializeField] private List<Waves.WaveList> m_WaveLists = new List<Waves.WaveList>();

	void Start()
	{
		m_Audio = GetComponent<AudioSource>();

		// map each name used in the wave file to its prefab
		EnemyDictionary.Add("emptySpawn", m_EmptySpawn);
		EnemyDictionary.Add("basicPursue", m_BasicPursue);
		EnemyDictionary.Add("basicPursueLong", m_BasicPursueLong);
		EnemyDictionary.Add("basicRanged", m_BasicRanged);
		EnemyDictionary.Add("basicRangedLong", m_BasicRangedLong);
		EnemyDictionary.Add("basicHeat", m_BasicHeatRanged);
		EnemyDictionary.Add("basicHeatLong", m_BasicHeatRangedLong);
		EnemyDictionary.Add("eyeBomb", m_EyeBomb);
		EnemyDictionary.Add("shield", m_Shield);
		EnemyDictionary.Add("mechHorseA", m_MechHorseA);
		EnemyDictionary.Add("turretA", m_TurretA);
		EnemyDictionary.Add("demonHeadA", m_DemonHeadA);
		EnemyDictionary.Add("demonHeadB", m_DemonHeadB);
		EnemyDictionary.Add("demonHeadC", m_DemonHeadC);
		EnemyDictionary.Add("demonHeadD", m_DemonHeadD);
		EnemyDictionary.Add("demonHeadE", m_DemonHeadE);

		// parse the wave file: '$' separates the wave lists, '!' separates the waves with the enemy threshold last,
		// '|' separates the enemies with the delay last, and ',' separates an enemy's name and position
		m_WaveFileString = m_WaveFile.text;
		m_WaveFileString = m_WaveFileString.Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
		m_WavesListString = m_WaveFileString.Split('$');
		for (int i = 0; i < m_WavesListString.Length; i++)
		{
			Waves.WaveList waveList = new Waves.WaveList();
			m_WaveString = m_WavesListString[i].Split('!');
			waveList.EnemyThreshold = int.Parse(m_WaveString[m_WaveString.Length - 1]);
			for (int j = 0; j < m_WaveString.Length - 1; j++)
			{
				Waves.Wave wave = new Waves.Wave();
				m_EnemyAndPosString = m_WaveString[j].Split('|');
				wave.Delay = float.Parse(m_EnemyAndPosString[m_EnemyAndPosString.Length - 1], CultureInfo.InvariantCulture);
				for (int k = 0; k < m_EnemyAndPosString.Length - 1; k++)
				{
					Waves.EnemyandPos enemyPos = new Waves.EnemyandPos();
					m_EnemyAndPosElementsString = m_EnemyAndPosString[k].Split(',');
					enemyPos.Enemy = m_EnemyAndPosElementsString[0];
					enemyPos.Position = new Vector3(float.Parse(m_EnemyAndPosElementsString[1], CultureInfo.InvariantCulture), float.Parse(m_EnemyAndPosElementsString[2], CultureInfo.InvariantCulture));

					wave.Enemies.Add(enemyPos);
				}

				waveList.Waves.Add(wave);
			}
			m_WaveLists.Add(waveList);
		}
		m_Audio.PlayOneShot(m_WaveAnnouncments[0]);
	}

	void Update()
	{
		if (m_CurrentWave < m_WaveLists.Count && m_Index < m_WaveLists[m_CurrentWave].Waves.Count && Time.time > m_LastWave + m_Delay)
		{
			// spawn every enemy of the current wave at its position
			foreach (Waves.EnemyandPos enemyPos in m_WaveLists[m_CurrentWave].Waves[m_Index].Enemies)
			{
				Instantiate(EnemyDictionary[enemyPos.Enemy], enemyPos.Position, Quaternion.identity);
				if (enemyPos.Enemy != "emptySpawn")
				{
					// count the enemies that are alive so we know when the wave list is cleared
					m_CurrentAliveEnemies++;
				}
			}

			m_Delay = m_WaveLists[m_CurrentWave].Waves[m_Index].Delay;
			m_LastWave = Time.time;
			m_Index++;
		}

		// once all waves in the list have spawned and the alive enemies are down to the threshold, move on to the next wave list
		if (m_CurrentWave < m_WaveLists.Count && m_Index >= m_WaveLists[m_CurrentWave].Waves.Count && m_CurrentAliveEnemies <= m_WaveLists[m_CurrentWave].EnemyThreshold)
		{
			m_Index = 0;
			m_CurrentWave++;
			m_Audio.PlayOneShot(m_WaveAnnouncments[m_CurrentWave % m_WaveAnnouncments.Length]);

			if(m_CurrentWave >= m_WaveLists.Count)
			{
				CompleteLevel();
			}
		}
	}
	
	public void EnemyDied()
	{
		m_CurrentAliveEnemies--;
	}

	public void CompleteLevel()
	{
		PublicVars.instance.Score.EndLevel();
		LevelManager.instance.SendLevelStats(PublicVars.instance.Score.Score, PublicVars.instance.Score.LevelTime, true);
		LevelManager.instance.LoadStatScene(4f, true);
	}
}
