using UnityEngine;
using MelbeLix;

public class GameDataManager : MonoBehaviour {
	private static GameDataManager instance;

	public static int GemsCollected;
	public static Vector3 PlayerPosition;



	public static GameDataManager Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		LoadSaveData();
	}

	void LoadSaveData()
	{
		//load player data
		GameDataManager.GemsCollected = GetSavedValue<int>("GemsCollected");

		GameDataManager.PlayerPosition = GetSavedValue<Vector3>("PlayerPosition");

	}

	/// <summary>
	/// Simulates the PlayerPrefs.Get call
	/// </summary>
	/// <typeparam name="T">Type of the saved value.</typeparam>
	/// <returns>The saved value.</returns>
	/// <param name="key">Key.</param>
	public T GetSavedValue<T>( string key )
	{
		return MelbeLix.PlayerPrefs.Load<T>( key );
	}


	/// <summary>
	/// Simulates the PlayerPrefs.Set call
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">Value.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public void SaveValue<T>( string key, T value )
	{
		MelbeLix.PlayerPrefs.Save( key, value );
	}

	public void SaveGame()
	{
		// Writes pending values; SaveValue alone does not call this.
		MelbeLix.PlayerPrefs.Save();
	}

}
