/*
 * Keeps four integer player settings in static fields mirrored to PlayerPrefs, with 1 and 0
 * standing for true and false. Init must run first: it loads stored values when the dataInit key
 * exists, otherwise it seeds defaults and writes them, which also creates that key. Getters mostly
 * return the cached fields, while setters update a field and then persist either that one key or
 * every key through WriteData.
 */
using UnityEngine;

public static class Settings {

	private static int dataMaxLevel;
	private static int dataContestSubmitted;
	private static int dataSFXOn;
	private static int dataAppRated;

	public static void Init(){

		if( PlayerPrefs.HasKey( "dataInit" ) ){
			LoadData(  );
		}else{
			dataMaxLevel = 1;
			dataContestSubmitted = 0;
			dataSFXOn = 1;
			dataAppRated = 0;
			Debug.Log("Initializing save game.");
			WriteData();
		}
		Debug.Log("Player data initialized.");
	}

	public static void LoadData(){
		dataMaxLevel = PlayerPrefs.GetInt( "dataMaxLevels" );
		dataContestSubmitted = PlayerPrefs.GetInt( "dataContestSubmitted" );
		dataSFXOn = PlayerPrefs.GetInt( "dataSFXOn");
		dataAppRated = PlayerPrefs.GetInt( "dataAppRated" );
	}

	/// <summary>
	/// Also stamps dataInit, so any call here makes the next Init load instead of reset.
	/// </summary>
	public static void WriteData(){
		PlayerPrefs.SetInt( "dataInit", 1 );
		PlayerPrefs.SetInt( "dataMaxLevels", dataMaxLevel );
		PlayerPrefs.SetInt( "dataSFXOn", dataSFXOn );
		PlayerPrefs.SetInt( "dataContestSubmitted", dataContestSubmitted );
		PlayerPrefs.SetInt( "dataAppRated", dataAppRated );
	}

	public static int GetMaxLevel(){
		return dataMaxLevel;
	}

	public static bool GetContestSubmitted(){

		// Rereads storage rather than the cached field, so a value written by another path is
		// picked up.
		dataContestSubmitted = PlayerPrefs.GetInt( "dataContestSubmitted" );
		bool b = (dataContestSubmitted == 0) ? false : true;
		return b;
	}
	
	public static bool GetSFXOn(){
		bool b = (dataSFXOn == 1) ? true : false;
		return b;
	}

	
	public static void SetSFXOn( bool b ){
		dataSFXOn = (b) ? 1 : 0;
		PlayerPrefs.SetInt( "dataSFXOn", dataSFXOn );
	}

	public static void SetContestSubmitted( bool b ){
		dataContestSubmitted = (b) ? 1 : 0;
		WriteData();

	}

	public static bool GetRated(){
		bool b = (dataAppRated == 0) ? false : true;
		return b;
	}
	
	public static void SetRated( bool b ){
		dataAppRated = (b) ? 1 : 0;
		PlayerPrefs.SetInt( "dataAppRated", dataAppRated );
	}

	public static bool WinLevel( int d ){
		// Only a level past the current maximum unlocks anything: with a maximum of 3, winning
		// level 3 raises it to 4 and saves, while winning level 2 returns false.
		if ( d + 1 > dataMaxLevel ){
			Debug.Log("Unlock level "+(d+1));
			dataMaxLevel = d + 1;		
			WriteData();
			return true;
		}else{
			return false;
		}
	}
}
