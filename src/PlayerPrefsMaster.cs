/*
 * A static store over Unity PlayerPrefs for stage progress, the skin-unlock bitmask, cash, the
 * current skins and per-stage scores and records, next to fixed tables of skins and stage data.
 * Goat and drone skins share one id space: goat ids run 1 to 21 and drone ids start at 22, and the
 * drone accessors add DRONE_ID_OFFSET to a drone-relative id. Keys that were never written read
 * back as PlayerPrefs defaults, which are 0 or an empty string.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerPrefsMaster : MonoBehaviour {

	public struct Skin {
		public int				id;
		public SkinType			type;
		public string			name;
		public int				cost;

		/// <summary>
		/// Drone-relative id 1 maps to absolute id 22. DRONE_MAX_ID is the inclusive upper bound
		/// scanned by GetAllDroneSkins.
		/// </summary>
		public const int		DRONE_ID_OFFSET	= 21;
		public const int		DRONE_MAX_ID	= 23;

		public Skin( int _id, SkinType _type, string _name, int _cost ){
			id		= _id;
			type	= _type;
			name	= _name;
			cost	= _cost;
		}

		public static Skin Get( int id ){
			// Any id not listed returns a Skin with id 0 and SkinType.None; the list builders use
			// that id to skip it.
			switch( id ){
				case 1:		return new Skin( 1, SkinType.Goat, "THE GOAT", 0 );
				case 2:		return new Skin( 2, SkinType.Goat, "MOUNTAIN GOAT", 100 );
				case 3:		return new Skin( 3, SkinType.Goat, "SAVANNA GOAT", 100 );
				case 4:		return new Skin( 4, SkinType.Goat, "SMATRA GOAT", 200 );
				case 5:		return new Skin( 5, SkinType.Goat, "MILK GOAT", 200 );
				case 6:		return new Skin( 6, SkinType.Goat, "STRIPE GOAT", 1000 );
				case 7:		return new Skin( 7, SkinType.Goat, "GOAT IN BLOOD", 500 );
				case 8:		return new Skin( 8, SkinType.Goat, "MERMAID GOAT", 500 );
				case 9:		return new Skin( 9, SkinType.Goat, "G.HONDA", 500 );
				case 10:	return new Skin( 10, SkinType.Goat, "COWGOAT", 500 );
				case 11:	return new Skin( 11, SkinType.Goat, "DISCO GOAT", 500 );
				case 12:	return new Skin( 12, SkinType.Goat, "THE SHEEP", 100 );
				case 13:	return new Skin( 13, SkinType.Goat, "CAPTAIN SHEEP", 500 );
				case 14:	return new Skin( 14, SkinType.Goat, "CHECKER SHEEP", 100 );
				case 15:	return new Skin( 15, SkinType.Goat, "WHERE'S SHEEP?", 500 );
				case 16:	return new Skin( 16, SkinType.Goat, "NIGHT SHEEP", 100 );
				case 17:	return new Skin( 17, SkinType.Goat, "CITRUS SHEEP", 100 );
				case 18:	return new Skin( 18, SkinType.Goat, "BERRY SHEEP", 100 );
				case 19:	return new Skin( 19, SkinType.Goat, "CAMO SHEEP", 500 );
				case 20:	return new Skin( 20, SkinType.Goat, "THE HUMAN", 10000 );
				case 21:	return new Skin( 21, SkinType.Goat, "THE ZOMBEE", 20000 );
				case 22:	return new Skin( 22, SkinType.Drone, "HI-TECH DRONE", 0 );
				default:	return new Skin( 0, SkinType.None, string.Empty, 0 );
			}
		}
		public static Skin GetGoatSkin( int id ){ return Get( id );	}
		public static List<Skin> GetGoatSkins( int from, int to ){
			List<Skin> skins = new List<Skin>();
			// Both bounds are inclusive, and ids with no catalogue entry are dropped instead of
			// added as empty skins.
			for( int i= from; i<= to; i++ ){
				Skin skin = PlayerPrefsMaster.Skin.Get( i );
				if( skin.id <= 0 )
					continue;
				skins.Add( skin );
			}
			return skins;
		}
		public static List<Skin> GetAllGoatSkins(){
			List<Skin> skins = new List<Skin>();
			// The scan stops at DRONE_ID_OFFSET, which is also the last goat id.
			for( int i= 1; i<= DRONE_ID_OFFSET; i++ ){
				Skin skin = PlayerPrefsMaster.Skin.Get( i );
				if( skin.id <= 0 )
					continue;
				skins.Add( skin );
			}
			return skins;
		}
		public static Skin GetDroneSkin( int id )										{	return Get( id + DRONE_ID_OFFSET );	}
		/// <summary>
		/// Example: GetDroneSkins(1, 2) scans absolute ids 22 to 23, and 23 has no entry, so it
		/// returns a single skin.
		/// </summary>
		public static List<Skin> GetDroneSkins( int from, int to )						{	return GetGoatSkins( from + DRONE_ID_OFFSET, to + DRONE_ID_OFFSET );	}
		public static List<Skin> GetAllDroneSkins(){
			List<Skin> skins = new List<Skin>();
			// Absolute ids 22 and 23 are scanned; only 22 has an entry.
			for( int i= 1 + DRONE_ID_OFFSET; i<= DRONE_MAX_ID; i++ ){
				Skin skin = PlayerPrefsMaster.Skin.Get( i );
				if( skin.id <= 0 )
					continue;
				skins.Add( skin );
			}
			return skins;
		}
	}

	public enum SkinType{
		None,
		Goat,
		Drone
	}

	public const int		MAX_STAGE_ID = 4;

	private const string	KEY_INSTALLATION_DATE		= "InstallationDate";
	private const string	KEY_UNLOCKED_STAGE			= "UnlockedStages";
	private const string	KEY_UNLOCKED_SKIN			= "UnlockedSkins";
	private const string	KEY_CASH					= "Cash";
	private const string	KEY_HIGH_SCORE_PREFIX		= "HighScore";
	private const string	KEY_BEST_RECORD_PREFIX		= "BestRecord";
	private const string	KEY_CURRENT_SKIN_ID_GOAT	= "CurrentSkinIdGoat";
	private const string	KEY_CURRENT_SKIN_ID_DRONE	= "CurrentSkinIdDrone";

	/// <summary>
	/// Each skin id selects one bit of the unlock mask; catalogue ids go up to 22, within the 32
	/// bits of an int.
	/// </summary>
	private static int bit( int n ){ return 1 << n; }

	public static string GetInstallationDate(){ return PlayerPrefs.GetString( KEY_INSTALLATION_DATE ); }
	public static void SetInstallationDate( string date ){ PlayerPrefs.SetString( KEY_INSTALLATION_DATE, date ); }

	/// <summary>
	/// Stores the highest unlocked stage number, not a mask.
	/// </summary>
	public static int GetUnlockedStages(){ return PlayerPrefs.GetInt( KEY_UNLOCKED_STAGE ); }
	public static bool IsStageUnlocked( int stageId ){ return true; }
	public static void UnlockStage( int stageId ){	PlayerPrefs.SetInt( KEY_UNLOCKED_STAGE, stageId );	}
	public static void UnlockStageIfNeeded( int stageId ){
		// Only raises the stored stage and never past MAX_STAGE_ID. Example: with 2 stored, 3 is
		// written, while 2 or 5 leave it unchanged.
		if( GetUnlockedStages() < stageId && stageId <= MAX_STAGE_ID )
			UnlockStage( stageId );
	}
	public static int GetCurrentSkinGoat()						{	return PlayerPrefs.GetInt( KEY_CURRENT_SKIN_ID_GOAT );	}
	public static int GetCurrentSkinDrone()						{	return PlayerPrefs.GetInt( KEY_CURRENT_SKIN_ID_DRONE );	}
	public static void SetCurrentSkinGoat( int id )				{	PlayerPrefs.SetInt( KEY_CURRENT_SKIN_ID_GOAT, id );	}
	public static void SetCurrentSkinDrone( int id )			{	PlayerPrefs.SetInt( KEY_CURRENT_SKIN_ID_DRONE, id );	}

	public static int GetSkins(){ return PlayerPrefs.GetInt( KEY_UNLOCKED_SKIN ); }
	public static int GetUnlockedSkins(){ return PlayerPrefs.GetInt( KEY_UNLOCKED_SKIN ); }
	public static bool IsSkinUnlocked( int skinId ){ return ( GetUnlockedSkins() & bit( skinId ) ) != 0; }
	/// <summary>
	/// Read-modify-write, so bits already set are kept.
	/// </summary>
	public static void UnlockSkin( int skinId ){	PlayerPrefs.SetInt( KEY_UNLOCKED_SKIN, GetUnlockedSkins() | bit( skinId ) );	}

	public static int GetCash(){ return PlayerPrefs.GetInt( KEY_CASH ); }
	public static void AddCashBy( int amount ){
		// The balance is not checked here, so callers decide whether an amount can be spent.
		PlayerPrefs.SetInt( KEY_CASH, PlayerPrefs.GetInt( KEY_CASH ) + amount );
	}
	public static void AddCashTo( int amount ){
		// Sets the balance to an absolute value, unlike AddCashBy.
		PlayerPrefs.SetInt( KEY_CASH, amount );
	}
	public static void UseCash( int amount ){	AddCashBy( - amount );	}

	/// <summary>
	/// Keys are the prefix plus the stage number, e.g. "HighScore3".
	/// </summary>
	public static int GetHighScore( int stageId ){ return PlayerPrefs.GetInt( KEY_HIGH_SCORE_PREFIX + stageId ); }
	public static void UpdateHighScore( int stageId, int score ){	PlayerPrefs.SetInt( KEY_HIGH_SCORE_PREFIX + stageId, score );	}
	public static void UpdateHighScoreIfNeeded( int stageId, int score ){
		// Higher scores are better, so only a larger score is written.
		if( GetHighScore( stageId ) < score )
			UpdateHighScore( stageId, score );
	}
	public static float GetDefaultBestRecord(int stageId)
	{
		// Fixed values for stages 1 to 4, with 999 returned for any other id, as in the three
		// tables below.
		switch(stageId)
		{
		case 1:
			return 130.0f;
		case 2:
			return 190.0f;
		case 3:
			return 230.0f;
		case 4:
			return 260.0f;
		default:
			return 999.0f;
		}
	}
	public static float GetDifficultBestRecord(int stageId)
	{
		switch(stageId)
		{
		case 1:
			return 90.0f;
		case 2:
			return 150.0f;
		case 3:
			return 180.0f;
		case 4:
			return 200.0f;
		default:
			return 999.0f;
		}
	}
	public static int GetDefaultHighScore(int stageId)
	{
		switch(stageId)
		{
		case 1:
			return 100;
		case 2:
			return 120;
		case 3:
			return 50;
		case 4:
			return 80;
		default:
			return 999;
		}
	}
	
	public static int GetDifficultHighScore(int stageId)
	{
		switch(stageId)
		{
		case 1:
			return 150;
		case 2:
			return 180;
		case 3:
			return 65;
		case 4:
			return 150;
		default:
			return 999;
		}
	}
	public static float GetBestRecord( int stageId ){ return PlayerPrefs.GetFloat( KEY_BEST_RECORD_PREFIX + stageId ); }
	public static void UpdateBestRecord( int stageId, float record ){	PlayerPrefs.SetFloat( KEY_BEST_RECORD_PREFIX + stageId, record );	}
	public static void UpdateBestRecordIfNeeded( int stageId, float record ){
		// Lower records are better, so a record is written only when it beats the stored value.
		if( GetBestRecord( stageId ) > record )
			UpdateBestRecord( stageId, record );
	}

	public static string GetStageName( int stageId ){
		string stageName = string.Empty;
		// Unknown ids give an empty name.
		switch( stageId ){
		case 1:
			stageName = "500 MILES, GOAT I'M ONE";
			break;
		case 2:
			stageName = "GRAND THEFT GOAT";
			break;
		case 3:
			stageName = "MUTANT NINJA GOAT !";
			break;
		case 4:
			stageName = "PIROT LIMBS";
			break;
		}
		return stageName;
	}

	public static float GetAdventureTimeLimit( int stageId ){
		// 120 is the limit for every stage except 2 and 3.
		float timeLimit = 120;
		switch( stageId ){
		case 2:
			timeLimit = 150;
			break;
		case 3:
			timeLimit = 210;
			break;
		}
		return timeLimit;
	}
}
