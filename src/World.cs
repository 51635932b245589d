/*
 * Runs one play session of a stage. Awake builds the screen-space HUD from GUITexture and GUIText
 * objects, turns off the pickups and markers the current game mode does not use, and spawns the
 * goat and drone for the chosen skins. Start plays the stage music and runs a countdown with
 * gravity zeroed. When the countdown ends, the static pausing flag clears, and Update advances the
 * elapsed time, enforces any time limit and routes taps to the pause, resume, retry and title
 * buttons. The marker goal, collecting every key and running out of time each set pausing and
 * finished, bank the collected cash, and show a result screen before the retry and title buttons
 * appear; those buttons fade the screen, may show an ad, and then load a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Single scene controller reachable through getInstance(); addScore, addCash, addKey and
/// OnMarkerComplete are its public entry points for gameplay events.
/// </summary>
public class World : MonoBehaviour
{
	/// <summary>
	/// Number of distinct key ids that ends a session through OnKeyComplete; it is also the
	/// denominator shown as "n / 3".
	/// </summary>
	public const int MAX_KEYS = 3;

	/// <summary>
	/// Static, so the value survives scene loads; InitGameObjects, Start, CountDown and the result
	/// coroutines all branch on it, and unknown ids fall through to default positions and music.
	/// </summary>
	public static int stageId = 1;
	public static GameMode gameMode = GameMode.FreeRun;
	/// <summary>
	/// Shared by the countdown, the pause menu and every session end; while true, UpdateTime stops
	/// adding to time and UpdateTap ignores the header pause button.
	/// </summary>
	static bool pausing = true;

	private int score;
	private int cash;
	/// <summary>
	/// Elapsed play time in seconds, counted only while not pausing; it is compared with timeLimit,
	/// shown as the time-attack result, and gates the ad in Title().
	/// </summary>
	private float time;
	/// <summary>
	/// When above zero the header counts down whole seconds to this limit; at zero or below it
	/// shows elapsed time instead.
	/// </summary>
	public static float timeLimit;
	/// <summary>
	/// Distinct key ids collected this session; addKey ignores repeats, so its count is never
	/// larger than the number of different keys picked up.
	/// </summary>
	private List<int> keyIds = new List<int>();
	public Transform ground;
	private GameObject underlay;
	private GameObject guiTexturePause;
	private GameObject guiTexturePauseResume;
	private GameObject guiTexturePauseTitle;
	private GameObject guiTextureFinishRetry;
	private GameObject guiTextureFinishTitle;
	private GameObject guiTextTime;
	private GameObject guiTextScore;
	private GameObject guiTextCash;
	private GameObject guiTextTimeOver;
	private GameObject guiTextResult;
	private static World instance = null;
	/// <summary>
	/// Saved in Awake, because CountDown, Pause and OnTimedOut set gravity to zero and later
	/// restore this value.
	/// </summary>
	private Vector3 initialGravity = Vector3.zero;
	/// <summary>
	/// Set once a session has ended, so the time limit and key count cannot start a second end
	/// coroutine; ShowAd also reads it to allow the video ad.
	/// </summary>
	private bool finished = false;

	public enum GameMode
	{
		Adventure = 1,
		ScoreAttack,
		TimeAttack,
		FreeRun
	}

	public static World getInstance()
	{
		return instance;
	}

	public static bool isPausing()
	{
		return pausing;
	}

	/// <summary>
	/// Ignores the canceled flag and reloads the current scene either way.
	/// </summary>
	private void RetryAfterVideo(bool canceled)
	{
		Application.LoadLevelAsync(Application.loadedLevelName);
	}

	/// <summary>
	/// Ignores the canceled flag and loads the Title scene either way.
	/// </summary>
	private void TitleAfterVideo(bool canceled)
	{
		Application.LoadLevelAsync("Title");
	}

	/// <summary>
	/// Forwards the application pause state to the Chartboost binding.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		Chartboost.CBBinding.pause(paused);
	}

	private void OnDisable()
	{
		Chartboost.CBBinding.destroy();
	}

	/// <summary>
	/// Sets up the session before any Start runs, so the HUD objects and spawned players exist by
	/// the time the countdown begins.
	/// </summary>
	void Awake()
	{
		if (TitleGUI.LQ)
		{
			Application.targetFrameRate = 20;
		}
		else
		{
			Application.targetFrameRate = 60;
		}

		instance = this;
		// Reset here because the flag is static and would otherwise keep the value from the
		// previous session.
		pausing = true;

		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Hide();
		}

		keyIds.Clear();
		// Sets standard gravity and remembers it; the countdown zeros gravity right after, so this
		// value is what play resumes with.
		Physics.gravity = new Vector3(0, -9.81f, 0);
		initialGravity = Physics.gravity;
		InitGUI();
		InitGameObjects();
	}

	/// <summary>
	/// Every element sits at transform position (0,0), so its pixelInset or pixelOffset is measured
	/// in screen pixels from the bottom-left corner. The transform z orders drawing, with higher z
	/// in front; for example, the underlay at -1 sits behind all other elements. Elements not used
	/// by the game mode are disabled at the end.
	/// </summary>
	void InitGUI()
	{
		var fontFile = "font/ariblk";
		var textColor = Color.white;

		underlay = CreateGUITexture("GUI/Underlay", "png/underlay");
		underlay.transform.position = new Vector3(0, 0, -1);
		underlay.guiTexture.pixelInset = new Rect(0, 0, Screen.width, Screen.height);

		var headerBg = CreateGUITexture("GUI/Header/Bg", "png/03_game_header_bg");
		// Pins the header background to the top edge; for example, with a 640 px screen and a 100
		// px tall image, y = 540.
		headerBg.guiTexture.pixelInset = new Rect(0, Screen.height - headerBg.guiTexture.pixelInset.height, headerBg.guiTexture.pixelInset.width, headerBg.guiTexture.pixelInset.height);

		guiTexturePause = CreateGUITexture("GUI/Header/Pause", "png/03_game_header_bt_stop_off");
		// The released image is placed at z 2 and the pressed image at z 1 with the same inset, so
		// the released image is drawn over it.
		guiTexturePause.transform.position = new Vector3(0, 0, 2f);
		var guiTexturePauseTouchedDown = CreateGUITexture("GUI/Header/Pause", "png/03_game_header_bt_stop_on");
		guiTexturePauseTouchedDown.transform.position = new Vector3(0, 0, 1f);
		// Places the pause button 8 px from the right edge and 4 px from the top; for example, on
		// a 1136 px wide screen with an 80 px button, x = 1048.
		guiTexturePause.guiTexture.pixelInset = new Rect(Screen.width - guiTexturePause.guiTexture.pixelInset.width - 8, Screen.height - guiTexturePause.guiTexture.pixelInset.height - 4, guiTexturePause.guiTexture.pixelInset.width, guiTexturePause.guiTexture.pixelInset.height);
		guiTexturePauseTouchedDown.guiTexture.pixelInset = guiTexturePause.guiTexture.pixelInset;

		var guiTextureTime = CreateGUITexture("GUI/Header/IconTime", "png/03_game_header_time");
		guiTextTime = CreateGUIText("GUI/Header/TextTime", "0", fontFile, 36, textColor);
		guiTextureTime.transform.position = new Vector3(0, 0, 1f);
		guiTextTime.transform.position = new Vector3(0, 0, 1f);
		// The x value leaves 192 px between the time icon and the pause button for the number. The
		// y value centers the icon in the header: with header 100, icon 60 and screen 640, y = 540
		// + 20 = 560.
		guiTextureTime.guiTexture.pixelInset = new Rect(Screen.width - guiTexturePause.guiTexture.pixelInset.width - 192 - guiTextureTime.guiTexture.pixelInset.width, Screen.height - headerBg.guiTexture.pixelInset.height + (headerBg.guiTexture.pixelInset.height - guiTextureTime.guiTexture.pixelInset.height) / 2, guiTextureTime.guiTexture.pixelInset.width, guiTextureTime.guiTexture.pixelInset.height);
		// The text starts 16 px right of the icon; its y is Screen.height minus half the gap
		// between header height and text height.
		guiTextTime.guiText.pixelOffset = new Vector2(guiTextureTime.guiTexture.pixelInset.x + guiTextureTime.guiTexture.pixelInset.width + 16, Screen.height - (headerBg.guiTexture.pixelInset.height - guiTextTime.guiText.GetScreenRect().height) / 2);

		guiTextScore = CreateGUIText("GUI/Header/TextScore", "0", fontFile, 36, textColor);
		guiTextScore.transform.position = new Vector3(0, 0, 1f);
		// Centered on the width of the initial "0", so later, longer scores grow to the right of
		// the center.
		guiTextScore.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextScore.guiText.GetScreenRect().width / 2, Screen.height - (headerBg.guiTexture.pixelInset.height - guiTextScore.guiText.GetScreenRect().height) / 2);

		var guiTextureKey = CreateGUITexture("GUI/Header/IconKey", "png/03_game_header_key");
		guiTextureKey.transform.position = new Vector3(0, 0, 1f);
		// The key icon and the score icon share the same spot left of the score text; the mode
		// switch below hides whichever the mode does not use.
		guiTextureKey.guiTexture.pixelInset = new Rect(guiTextScore.guiText.pixelOffset.x - guiTextureKey.guiTexture.pixelInset.width - 12, Screen.height - headerBg.guiTexture.pixelInset.height + (headerBg.guiTexture.pixelInset.height - guiTextureKey.guiTexture.pixelInset.height) / 2, guiTextureKey.guiTexture.pixelInset.width, guiTextureKey.guiTexture.pixelInset.height);

		var guiTextureScore = CreateGUITexture("GUI/Header/IconScore", "png/03_game_header_score");
		guiTextureScore.transform.position = new Vector3(0, 0, 1f);
		guiTextureScore.guiTexture.pixelInset = new Rect(guiTextScore.guiText.pixelOffset.x - guiTextureScore.guiTexture.pixelInset.width - 12, Screen.height - headerBg.guiTexture.pixelInset.height + (headerBg.guiTexture.pixelInset.height - guiTextureScore.guiTexture.pixelInset.height) / 2, guiTextureScore.guiTexture.pixelInset.width, guiTextureScore.guiTexture.pixelInset.height);

		var guiTextureCash = CreateGUITexture("GUI/Header/IconCash", "png/03_game_header_baa");
		guiTextureCash.transform.position = new Vector3(0, 0, 1f);
		guiTextureCash.guiTexture.pixelInset = new Rect(8, Screen.height - headerBg.guiTexture.pixelInset.height + (headerBg.guiTexture.pixelInset.height - guiTextureCash.guiTexture.pixelInset.height) / 2, guiTextureCash.guiTexture.pixelInset.width, guiTextureCash.guiTexture.pixelInset.height);

		guiTextCash = CreateGUIText("GUI/Header/TextCash", "0", fontFile, 36, textColor);
		guiTextCash.transform.position = new Vector3(0, 0, 1f);
		guiTextCash.guiText.pixelOffset = new Vector2(guiTextureCash.guiTexture.pixelInset.x + guiTextureCash.guiTexture.pixelInset.width + 12, Screen.height - (headerBg.guiTexture.pixelInset.height - guiTextCash.guiText.GetScreenRect().height) / 2);

		// One centered label is reused for the countdown digits, "GOAL !!", "GREAT !!" and "TIME
		// OVER"; the tag keeps it hidden until one of those is needed.
		guiTextTimeOver = CreateGUIText("GUI/Finish/Head", "TIME OVER", fontFile, 64, textColor);
		guiTextTimeOver.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextTimeOver.guiText.GetScreenRect().width / 2, Screen.height / 2 + guiTextTimeOver.guiText.GetScreenRect().height / 2);
		guiTextTimeOver.tag = "GameFinish";

		guiTextResult = CreateGUIText("GUI/Finish/Result", "RESULT", fontFile, 48, textColor);
		// Sits 64 px below the bottom of the header; the horizontal center is recomputed whenever
		// the result text changes.
		guiTextResult.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextResult.guiText.GetScreenRect().width / 2, headerBg.guiTexture.pixelInset.y - 64);
		guiTextResult.tag = "GameFinish";

		guiTexturePauseResume = CreateGUITexture("GUI/Pause/Resume", "png/03_game_stop_bt_resume_off");
		guiTexturePauseTitle = CreateGUITexture("GUI/Pause/Title", "png/03_game_stop_bt_title_off");
		// Resume sits just above the screen center and Title just below it, with a 2 px gap
		// between them.
		guiTexturePauseResume.guiTexture.pixelInset = new Rect(Screen.width / 2 - guiTexturePauseResume.guiTexture.pixelInset.width / 2, Screen.height / 2 + 1, guiTexturePauseResume.guiTexture.pixelInset.width, guiTexturePauseResume.guiTexture.pixelInset.height);
		guiTexturePauseTitle.guiTexture.pixelInset = new Rect(Screen.width / 2 - guiTexturePauseTitle.guiTexture.pixelInset.width / 2, Screen.height / 2 - guiTexturePauseTitle.guiTexture.pixelInset.height - 1, guiTexturePauseTitle.guiTexture.pixelInset.width, guiTexturePauseTitle.guiTexture.pixelInset.height);
		guiTexturePauseResume.tag = "GamePause";
		guiTexturePauseTitle.tag = "GamePause";

		guiTextureFinishRetry = CreateGUITexture("GUI/Finish/Resume", "png/04_result_bt_retry_off");
		guiTextureFinishTitle = CreateGUITexture("GUI/Finish/Title", "png/04_result_bt_title_off");
		// Retry ends 1 px left of the center and Title starts 1 px right of it, both 100 px above
		// the bottom edge.
		guiTextureFinishRetry.guiTexture.pixelInset = new Rect(Screen.width / 2 - guiTextureFinishRetry.guiTexture.pixelInset.width - 1, 100, guiTextureFinishRetry.guiTexture.pixelInset.width, guiTextureFinishRetry.guiTexture.pixelInset.height);
		guiTextureFinishTitle.guiTexture.pixelInset = new Rect(Screen.width / 2 + 1, guiTextureFinishRetry.guiTexture.pixelInset.y, guiTextureFinishTitle.guiTexture.pixelInset.width, guiTextureFinishTitle.guiTexture.pixelInset.height);
		guiTextureFinishRetry.tag = "GameFinish";
		guiTextureFinishTitle.tag = "GameFinish";

		// Hides every element tagged for the pause menu; Pause() and Resume() later toggle the
		// same tag as a group.
		foreach (GameObject pausable in GameObject.FindGameObjectsWithTag("GamePause"))
		{
			if (pausable.guiText != null)
			{
				pausable.guiText.enabled = false;
			}

			if (pausable.guiTexture != null)
			{
				pausable.guiTexture.enabled = false;
			}
		}

		foreach (GameObject finishable in GameObject.FindGameObjectsWithTag("GameFinish"))
		{
			if (finishable.guiText != null)
			{
				finishable.guiText.enabled = false;
			}

			if (finishable.guiTexture != null)
			{
				finishable.guiTexture.enabled = false;
			}
		}

		// Adventure uses the score label for the key count, so it starts as "0 / 3". FreeRun hides
		// the time and score fields, TimeAttack keeps only the time, and ScoreAttack hides only
		// the key icon.
		switch (gameMode)
		{
		case GameMode.Adventure:
			guiTextureScore.guiTexture.enabled = false;
			guiTextScore.guiText.text = "0 / " + MAX_KEYS;
			break;
		case GameMode.FreeRun:
			guiTextureTime.guiTexture.enabled = false;
			guiTextureKey.guiTexture.enabled = false;
			guiTextureScore.guiTexture.enabled = false;
			guiTextTime.guiText.enabled = false;
			guiTextScore.guiText.enabled = false;
			guiTextTimeOver.guiText.enabled = false;
			break;
		case GameMode.TimeAttack:
			guiTextureKey.guiTexture.enabled = false;
			guiTextureScore.guiTexture.enabled = false;
			guiTextureCash.guiTexture.enabled = false;
			guiTextScore.guiText.enabled = false;
			guiTextCash.guiText.enabled = false;
			guiTextTimeOver.guiText.enabled = false;
			break;
		case GameMode.ScoreAttack:
			guiTextureKey.guiTexture.enabled = false;
			break;
		}
	}

	/// <summary>
	/// Turns off the keys, coins and markers the game mode does not use, then spawns the player
	/// pair and wires it to the camera and the Player component.
	/// </summary>
	void InitGameObjects()
	{
		switch (gameMode)
		{
		case GameMode.Adventure:
			foreach (GameObject marker in GameObject.FindGameObjectsWithTag("Markers"))
			{
				marker.SetActive(false);
			}
			break;
		case GameMode.FreeRun:
			foreach (GameObject key in GameObject.FindGameObjectsWithTag("Keys"))
			{
				key.SetActive(false);
			}
			foreach (GameObject marker in GameObject.FindGameObjectsWithTag("Markers"))
			{
				marker.SetActive(false);
			}
			break;
		case GameMode.TimeAttack:
			foreach (GameObject coin in GameObject.FindGameObjectsWithTag("Coins"))
			{
				coin.SetActive(false);
			}
			foreach (GameObject key in GameObject.FindGameObjectsWithTag("Keys"))
			{
				key.SetActive(false);
			}
			foreach (GameObject marker in GameObject.FindGameObjectsWithTag("Markers"))
			{
				// TimeAttack keeps only the first marker active.
				if (!marker.GetComponent<Marker>().isFirstMatker)
				{
					marker.SetActive(false);
				}
			}
			break;
		case GameMode.ScoreAttack:
			foreach (GameObject key in GameObject.FindGameObjectsWithTag("Keys"))
			{
				key.SetActive(false);
			}
			foreach (GameObject marker in GameObject.FindGameObjectsWithTag("Markers"))
			{
				marker.SetActive(false);
			}
			break;
		}

		switch (stageId)
		{
		case 1:
			break;
		case 2:
			break;
		case 4:
			break;
		case 3:
			// FindObjectsOfType only returns active objects, so this turns off every active object
			// named exactly "CanonBall" in stage 3.
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
			{
				if (go.name != "CanonBall")
				{
					continue;
				}
				go.SetActive(false);
			}
			break;
		}

		var skinGoatId = PlayerPrefsMaster.GetCurrentSkinGoat();
		var initialPosition = DefaultPlayerPositionByStage(stageId);
		var initialRotation = Quaternion.Euler(DefaultPlayerRotationByStage(stageId));
		// The prefab name is "GoatGame" followed by the skin id; for example, skin 2 loads
		// "GoatGame2". If no prefab has that name, Load returns null and the instantiation fails.
		var goatPrefab = Object.Instantiate(Resources.Load<GameObject>("GoatGame" + skinGoatId), initialPosition, initialRotation) as GameObject;
		goatPrefab.transform.localScale = new Vector3(.5f,.5f,.5f);
		// The drone spawns 0.6 above the goat, with the same rotation; the camera follows the
		// drone, not the goat.
		initialPosition.y += 0.6f;
		var dronePrefab = Object.Instantiate(Resources.Load<GameObject>("DroneGame" + PlayerPrefsMaster.GetCurrentSkinDrone()), initialPosition, initialRotation) as GameObject;
		var cameraPlayer = GameObject.Find("CameraPlayer").GetComponent<SmoothFollow>();
		cameraPlayer.target = dronePrefab.transform;
		var player = GameObject.Find("PlayerObject").GetComponent<Player>();
		player.myGoat = goatPrefab.transform;
		player.myDrone = dronePrefab.transform;
		// Only goat skin 6 gets 0.2 added to the Player's bringDistance.
		if(skinGoatId == 6) player.bringDistance += 0.2f;
	}

	/// <summary>
	/// Spawn point per stage; any other id returns the world origin.
	/// </summary>
	private Vector3 DefaultPlayerPositionByStage(int stageId)
	{
		switch (stageId)
		{
		case 1:
			return new Vector3(42.0f, 2.0f, 0.0f);
		case 2:
			return new Vector3(40.0f, 10.5f, 40.0f);
		case 3:
			return new Vector3(-3.0f, 1.4f, 3.0f);
		case 4:
			return new Vector3(0.0f, -2.0f, 0.0f);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Euler angles in degrees for the spawn facing; unknown ids face along the default axes.
	/// </summary>
	private Vector3 DefaultPlayerRotationByStage(int stageId)
	{
		switch (stageId)
		{
		case 1:
			return new Vector3(0, -90, 0);
		case 2:
			return new Vector3(0, -180, 0);
		case 3:
			return new Vector3(0, -45, 0);
		case 4:
			return Vector3.zero;
		}
		return Vector3.zero;
	}

	// Use this for initialization
	void Start()
	{
		// Stage 1 plays the Stage2 track and stage 2 the Stage1 track; ids outside 1 to 4 keep the
		// Stage1 default.
		var bgmId = SoundManager.BgmIds.Stage1;
		switch (stageId)
		{
		case 1:
			bgmId = SoundManager.BgmIds.Stage2;
			break;
		case 2:
			bgmId = SoundManager.BgmIds.Stage1;
			break;
		case 3:
			bgmId = SoundManager.BgmIds.Stage6;
			break;
		case 4:
			bgmId = SoundManager.BgmIds.Stage5;
			break;
		}

		SoundManager.PlayBGM(bgmId);
		LayerColor.GetInstance().Hide(1, delegate() {});
		StartCoroutine("CountDown");
	}

	/// <summary>
	/// Takes about four seconds: a one-second wait, then "3", "2" and "1" for one second each.
	/// Gravity stays zero and pausing stays true throughout, so nothing falls and no time is
	/// counted until the end.
	/// </summary>
	IEnumerator CountDown()
	{
		Physics.gravity = Vector3.zero;
		yield return new WaitForSeconds(1);
		HideSticks();
		underlay.guiTexture.enabled = true;
		guiTextTimeOver.guiText.enabled = true;
		guiTextTimeOver.guiText.text = "3";
		guiTextTimeOver.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextTimeOver.guiText.GetScreenRect().width / 2, Screen.height / 2 + guiTextTimeOver.guiText.GetScreenRect().height / 2);
		// Stage 3 splits the first second into 0.1 and 0.9 around a different sound effect and
		// plays none of the later countdown sounds.
		if (stageId == 3)
		{
			yield return new WaitForSeconds(0.1f);
			SoundManager.PlaySE(SoundManager.SeIds.Iyopon);
			yield return new WaitForSeconds(0.9f);
		}
		else
		{
			SoundManager.PlaySE(SoundManager.SeIds.Countdown3);
			yield return new WaitForSeconds(1);
		}
		guiTextTimeOver.guiText.text = "2";
		if (stageId != 3)
		{
			SoundManager.PlaySE(SoundManager.SeIds.Countdown2);
		}
		yield return new WaitForSeconds(1);
		guiTextTimeOver.guiText.text = "1";
		if (stageId != 3)
		{
			SoundManager.PlaySE(SoundManager.SeIds.Countdown1);
		}
		yield return new WaitForSeconds(1);
		if (stageId != 3)
		{
			SoundManager.PlaySE(SoundManager.SeIds.Goat2);
		}
		underlay.guiTexture.enabled = false;
		guiTextTimeOver.guiText.enabled = false;
		Physics.gravity = initialGravity;
		ShowSticks();
		// Only from this point does UpdateTime start adding to time.
		pausing = false;
	}

	/// <summary>
	/// Ends a time-attack run. The flags are set and the cash is banked at once, and the result
	/// screen follows in a coroutine.
	/// </summary>
	public void OnMarkerComplete()
	{
		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Show();
		}
		pausing = true;
		finished = true;
		HideSticks();
		PlayerPrefsMaster.AddCashBy(cash);
		SoundManager.PlaySE(SoundManager.SeIds.Applause);
		StartCoroutine("OnMarkerCompleteCoroutine");
	}

	/// <summary>
	/// Shows "GOAL !!" for three seconds, then the result for three seconds, then the buttons. A
	/// lower time is better: with a best of 45.20 and a time of 42.87, the text becomes "NEW RECORD
	/// : \n42.87" and the best record is updated; an equal time counts as not new.
	/// </summary>
	IEnumerator OnMarkerCompleteCoroutine()
	{
		underlay.guiTexture.enabled = true;
		guiTextTimeOver.guiText.text = "GOAL !!";
		guiTextTimeOver.guiText.fontSize = 64;
		guiTextTimeOver.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextTimeOver.guiText.GetScreenRect().width / 2, Screen.height / 2 + guiTextTimeOver.guiText.GetScreenRect().height / 2);
		guiTextTimeOver.guiText.enabled = true;
		yield return new WaitForSeconds(3);
		float bestRecord = PlayerPrefsMaster.GetBestRecord(stageId);
		if (bestRecord > time)
		{
			guiTextResult.guiText.text = "NEW RECORD : \n" + (time.ToString("F2"));
			// Stage unlocking and Game Center posts happen only when the OS string contains
			// "iPhone"; other platforms only get the extra line of text.
			if (SystemInfo.operatingSystem.Contains("iPhone"))
			{
				if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
				{
					guiTextResult.guiText.text += "\nUNLOCKED NEXT STAGE !";
				}
				PlayerPrefsMaster.UnlockStageIfNeeded(stageId + 1);
			}
			else
			{
				if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
				{
					guiTextResult.guiText.text += "\nMORE STAGES COMING SOON !";
				}
			}
			PlayerPrefsMaster.UpdateBestRecord(stageId, time);
			SoundManager.PlaySE(SoundManager.SeIds.Applause);

			if (SystemInfo.operatingSystem.Contains("iPhone"))
			{
				GameCenter.PostAchievement("GD_TimeAttack" + stageId, 100.0f);
			}
		}
		else
		{
			guiTextResult.guiText.text = "YOUR RECORD\n" + time.ToString("F2") + "\nBEST RECORD\n" + bestRecord.ToString("F2");
		}

		if (SystemInfo.operatingSystem.Contains("iPhone"))
		{
			if (time < PlayerPrefsMaster.GetDifficultBestRecord(stageId))
			{
				GameCenter.PostAchievement("GD_TimeAttack_D" + stageId, 100.0f);
			}
			// Posts the time in hundredths of a second; for example, 42.87 s is sent as about
			// 4287.
			GameCenter.PostTime("GD_TimeAttack" + stageId, time * 100);
		}

		guiTextResult.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextResult.guiText.GetScreenRect().width / 2, guiTextResult.guiText.pixelOffset.y);
		guiTextTimeOver.guiText.enabled = false;
		guiTextResult.guiText.enabled = true;
		yield return new WaitForSeconds(3);
		guiTextureFinishTitle.guiTexture.enabled = true;
		guiTextureFinishRetry.guiTexture.enabled = true;
		// Shows the Everyplay sharing screen only on iPhone and only while a recording is running.
		ShowEveryPlayModalIfNeeded("Time Attack Mode");
	}

	/// <summary>
	/// Runs once the key count reaches MAX_KEYS. Its setup runs before the first yield, so finished
	/// is already true when addKey returns, and the end screen cannot start twice.
	/// </summary>
	IEnumerator OnKeyComplete()
	{
		pausing = true;
		finished = true;
		HideSticks();
		PlayerPrefsMaster.AddCashBy(cash);
		underlay.guiTexture.enabled = true;
		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Show();
		}
		// Centered alignment keeps the two-line "GREAT !!" text centered.
		guiTextTimeOver.guiText.alignment = TextAlignment.Center;
		guiTextTimeOver.guiText.text = "GREAT !!";
		if (SystemInfo.operatingSystem.Contains("iPhone"))
		{
			if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
			{
				guiTextTimeOver.guiText.text += "\nUNLOCKED NEXT STAGE !";
			}
			PlayerPrefsMaster.UnlockStageIfNeeded(stageId + 1);
		}
		else
		{
			if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
			{
				guiTextTimeOver.guiText.text += "\nMORE STAGES COMING SOON !";
			}
		}
		guiTextTimeOver.guiText.fontSize = 64;
		guiTextTimeOver.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextTimeOver.guiText.GetScreenRect().width / 2, Screen.height / 2 + guiTextTimeOver.guiText.GetScreenRect().height / 2);

		if (SystemInfo.operatingSystem.Contains("iPhone"))
		{
			GameCenter.PostAchievement("GD_Key" + stageId, 100.0f);
		}

		SoundManager.PlaySE(SoundManager.SeIds.Applause);
		guiTextTimeOver.guiText.enabled = true;
		yield return new WaitForSeconds(3);
		ShowEveryPlayModalIfNeeded("Find The Keys Mode");
		guiTextureFinishTitle.guiTexture.enabled = true;
		guiTextureFinishRetry.guiTexture.enabled = true;
	}

	/// <summary>
	/// Started by UpdateTime when time reaches timeLimit. Shows "TIME OVER" for three seconds with
	/// gravity zeroed, then the mode's result for three seconds, then the buttons.
	/// </summary>
	IEnumerator OnTimedOut()
	{
		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Show();
		}
		pausing = true;
		finished = true;
		HideSticks();
		PlayerPrefsMaster.AddCashBy(cash);
		guiTextTimeOver.guiText.text = "TIME OVER";
		guiTextTimeOver.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextTimeOver.guiText.GetScreenRect().width / 2, Screen.height / 2 + guiTextTimeOver.guiText.GetScreenRect().height / 2);
		guiTextTimeOver.guiText.enabled = true;
		underlay.guiTexture.enabled = true;
		Physics.gravity = Vector3.zero;
		yield return new WaitForSeconds(3);
		guiTextTimeOver.guiText.enabled = false;
		switch (gameMode)
		{
		// The switch has cases only for Adventure and ScoreAttack; in other modes the result label
		// keeps its current text.
		case GameMode.Adventure:
			guiTextResult.guiText.text = "YOU FOUND " + keyIds.Count + " / " + MAX_KEYS + " KEYS";
			guiTextResult.guiText.fontSize = 42;
			SoundManager.PlaySE(SoundManager.SeIds.TimeOver);
			ShowEveryPlayModalIfNeeded("Find The Keys Mode");
			break;
		case GameMode.ScoreAttack:
			int currentHighScore = PlayerPrefsMaster.GetHighScore(stageId);
			guiTextResult.guiText.fontSize = 42;
			// Strictly greater wins: with a high score of 1200 and a score of 1200, the text is
			// "HIGH SCORE : 1200\nSCORE : 1200" and nothing is saved.
			if (currentHighScore < score)
			{
				guiTextResult.guiText.text = "NEW SCORE : " + score;
				if (SystemInfo.operatingSystem.Contains("iPhone"))
				{
					if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
					{
						guiTextResult.guiText.text += "\nNEXT STAGE UNLOCKED !";
					}
					PlayerPrefsMaster.UnlockStageIfNeeded(stageId + 1);
				}
				else
				{
					if (stageId < PlayerPrefsMaster.MAX_STAGE_ID)
					{
						guiTextResult.guiText.text += "\nMORE STAGES COMING SOON !";
					}
				}
				PlayerPrefsMaster.UpdateHighScore(stageId, score);
				SoundManager.PlaySE(SoundManager.SeIds.Applause);

				if (SystemInfo.operatingSystem.Contains("iPhone"))
				{
					GameCenter.PostAchievement("GD_ScoreAttack" + stageId, 100.0f);
				}
			}
			else
			{
				guiTextResult.guiText.text = "HIGH SCORE : " + currentHighScore + "\nSCORE : " + score;
			}

			if (SystemInfo.operatingSystem.Contains("iPhone"))
			{
				if (score > PlayerPrefsMaster.GetDifficultHighScore(stageId))
				{
					GameCenter.PostAchievement("GD_ScoreAttack_D" + stageId, 100.0f);
				}
				GameCenter.PostScore("GD_ScoreAttack" + stageId, score);
			}
			ShowEveryPlayModalIfNeeded("Score Attack Mode");
			break;
		}
		guiTextResult.guiText.pixelOffset = new Vector2(Screen.width / 2 - guiTextResult.guiText.GetScreenRect().width / 2, guiTextResult.guiText.pixelOffset.y);
		guiTextResult.guiText.enabled = true;
		yield return new WaitForSeconds(3);
		guiTextureFinishRetry.guiTexture.enabled = true;
		guiTextureFinishTitle.guiTexture.enabled = true;
	}

	/// <summary>
	/// Opens the pause menu. Zeroing gravity holds the physics objects in place, and pausing stops
	/// the timer.
	/// </summary>
	void Pause()
	{
		pausing = true;
		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Show();
		}
		Physics.gravity = Vector3.zero;
		underlay.guiTexture.enabled = true;
		foreach (GameObject pausable in GameObject.FindGameObjectsWithTag("GamePause"))
		{
			if (pausable.guiText != null)
			{
				pausable.guiText.enabled = true;
			}

			if (pausable.guiTexture != null)
			{
				pausable.guiTexture.enabled = true;
			}
		}
		HideSticks();
	}

	/// <summary>
	/// Reverses Pause(): gravity goes back to the value saved in Awake, and the on-screen sticks
	/// reappear.
	/// </summary>
	void Resume()
	{
		pausing = false;
		if (TitleGUI.banner != null)
		{
			TitleGUI.banner.Hide();
		}
		underlay.guiTexture.enabled = false;
		foreach (GameObject pausable in GameObject.FindGameObjectsWithTag("GamePause"))
		{
			if (pausable.guiText != null)
			{
				pausable.guiText.enabled = false;
			}

			if (pausable.guiTexture != null)
			{
				pausable.guiTexture.enabled = false;
			}
		}
		Physics.gravity = initialGravity;
		ShowSticks();
	}

	/// <summary>
	/// Fades the screen out, then goes through ShowAd; both ad paths end by reloading the current
	/// scene, and the Google interstitial path also requests a new interstitial first.
	/// </summary>
	void Retry()
	{
		ShowEveryPlayModalIfNeeded("");
		LayerColor.GetInstance().Show(1.0f, 1.0f, delegate() { ShowAd((sender, e) => { TitleGUI.interstitial.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().AddKeyword("game").Build()); Application.LoadLevelAsync(Application.loadedLevelName); }, (canceled) => { Application.LoadLevelAsync(Application.loadedLevelName); }); });
	}

	void Title()
	{
		ShowEveryPlayModalIfNeeded("");
		// Ads are offered only when at least 10 s of play were counted; for example, quitting
		// after 7.5 s fades straight to Title.
		if (time >= 10.0f )
		{
			LayerColor.GetInstance().Show(1.0f, 1.0f, delegate() { ShowAd((sender, e) => { TitleGUI.interstitial.LoadAd(new GoogleMobileAds.Api.AdRequest.Builder().AddKeyword("game").Build()); Application.LoadLevelAsync("Title"); }, (canceled) => { Application.LoadLevelAsync("Title"); }); });
		}
		else
		{
			LayerColor.GetInstance().Show(1.0f, 1.0f, delegate() { Application.LoadLevelAsync("Title"); });
		}
	}

	/// <summary>
	/// Chooses an ad by the counter TitleGUI.videoAdCall, which goes up by one on each call. If the
	/// session is finished, an AdColony video is ready and the count is divisible by 5, it plays
	/// the video and leaves the continuation to AdColony.OnVideoFinished. Otherwise, on an even
	/// count with a cached Chartboost interstitial, it shows that, with the continuation run on
	/// dismiss or load failure. Otherwise it shows a loaded Google interstitial, or none, and
	/// continues at once. For example, with a count of 4 the Chartboost branch is tried, and with 3
	/// the Google one.
	/// </summary>
	void ShowAd(System.EventHandler<System.EventArgs> interstitialCallback, AdColony.VideoFinishedDelegate videoCallback)
	{
		//ムービー広告が来ているかチェック

		if( finished && AdColony.IsVideoAvailable() && TitleGUI.videoAdCall % 5 == 0)
		{
			AdColony.OnVideoFinished = videoCallback;
			// BGM is paused before the video plays; this method does not resume it.
			SoundManager.PauseBGM();
			AdColony.ShowVideoAd();
		}
		else if (TitleGUI.videoAdCall % 2 == 0 && Chartboost.CBBinding.hasCachedInterstitial("Default"))
		{
			Chartboost.CBManager.didFailToLoadInterstitialEvent += (string location, Chartboost.CBManager.CBImpressionError e) =>
			{
				Chartboost.CBBinding.cacheInterstitial("Default");
				interstitialCallback(null, null);
			};
			Chartboost.CBManager.didDismissInterstitialEvent += (string location) =>
			{
				Chartboost.CBBinding.cacheInterstitial("Default");
				interstitialCallback(null, null);
			};
			Chartboost.CBBinding.showInterstitial("Default");
		}
		else
		{
			if (TitleGUI.interstitial.IsLoaded())
			{
				TitleGUI.interstitial.Show();
				interstitialCallback(null, null);
				
			}
			else
			{
				interstitialCallback(null, null);
			}
		}
		TitleGUI.videoAdCall++;
	}

	// Update is called once per frame
	void Update()
	{
		UpdateTime();
		UpdateTap();
	}

	void UpdateTime()
	{
		if (!pausing)
		{
			time += Time.deltaTime;
		}
		if (timeLimit > 0)
		{
			// Whole seconds left, updated only when that number changes. For example, with a limit
			// of 60, time moving from 49.98 to 50.01 gives 10 then 9, so the label shows "9" and,
			// being at or below 10, plays the warning sound; reaching 0 plays the time-over sound.
			int remainTime = (int)(timeLimit - time);
			if ((int)(timeLimit - (time - Time.deltaTime)) != remainTime)
			{
				guiTextTime.guiText.text = remainTime.ToString();
				if (remainTime <= 10)
				{
					switch(remainTime)
					{
					case 0:
						SoundManager.PlaySE(SoundManager.SeIds.TimeOver);
						break;
					default:
						SoundManager.PlaySE(SoundManager.SeIds.TimeLimit);
						break;
					}
				}
			}
			// The finished check stops a new OnTimedOut from starting on each later frame.
			if (time >= timeLimit && !finished)
			{
				StartCoroutine("OnTimedOut");
			}
		}
		else
		{
			guiTextTime.guiText.text = time.ToString("F2");
		}
	}

	/// <summary>
	/// Reads one screen position per frame: the first touch that began this frame on iPhone or
	/// Android, or a left mouse press elsewhere. It then tests the buttons in order, so pause wins
	/// over resume and title, and the first hit returns.
	/// </summary>
	void UpdateTap()
	{
		var systemInfo = SystemInfo.operatingSystem;
		Vector2 touchPoint = Vector2.zero;
		if (systemInfo.Contains("iPhone") || systemInfo.Contains("Android"))
		{
			// The Android back key first goes to Chartboost; if Chartboost does not consume it and
			// the pause menu is showing, it resumes play.
			if (systemInfo.Contains("Android") && Input.GetKeyUp(KeyCode.Escape))
			{
				if (Chartboost.CBBinding.onBackPressed())
				{
					return;
				}

				if (guiTexturePauseResume.guiTexture.enabled)
				{
					Resume();
				}
			}

			if (Input.touchCount <= 0)
			{
				return;
			}
			
			foreach (Touch touch in Input.touches)
			{
				if (touch.phase != TouchPhase.Began)
				{
					continue;
				}
                touchPoint = touch.position;
                break;
			}
			// A position of exactly (0,0) cannot be told apart from "no new touch", so a touch
			// there is ignored.
			if (touchPoint == Vector2.zero) return;
		}
		else
		{
			if (!Input.GetMouseButtonDown(0))
			{
				return;
			}
			touchPoint = Input.mousePosition;
		}

		if (!pausing)
		{
			if (guiTexturePause.guiTexture.GetScreenRect().Contains(touchPoint))
			{
				Pause();
				return;
			}
		}
		// The enabled check stands in for "menu visible", since hidden buttons keep their screen
		// rects.
		if (guiTexturePauseResume.guiTexture.enabled)
		{
			if (guiTexturePauseResume.guiTexture.GetScreenRect().Contains(touchPoint))
			{
				Resume();
				return;
			}
		}
		if (guiTexturePauseTitle.guiTexture.enabled)
		{
			if (guiTexturePauseTitle.guiTexture.GetScreenRect().Contains(touchPoint))
			{
				Title();
				return;
			}
		}
		if (guiTextureFinishRetry.guiTexture.enabled)
		{
			if (guiTextureFinishRetry.guiTexture.GetScreenRect().Contains(touchPoint))
			{
				Retry();
				return;
			}
		}
		if (guiTextureFinishTitle.guiTexture.enabled)
		{
			if (guiTextureFinishTitle.guiTexture.GetScreenRect().Contains(touchPoint))
			{
				Title();
				return;
			}
		}
	}

	void ShowSticks()
	{
		// Shows the texture of every registered ControllerStick; HideSticks does the opposite at
		// countdown, pause and session end.
		foreach (ControllerStick stick in ControllerStick.instances)
		{
			stick.guiTexture.enabled = true;
		}
	}

	void HideSticks()
	{
		foreach (ControllerStick stick in ControllerStick.instances)
		{
			stick.guiTexture.enabled = false;
		}
	}

	/// <summary>
	/// In Adventure the score label holds the key count, so the score total is kept but not
	/// displayed.
	/// </summary>
	public void addScore(int _score)
	{
		score += _score;
		if (gameMode != GameMode.Adventure)
		{
			guiTextScore.guiText.text = score.ToString();
		}
	}

	public void addCash(int _cash)
	{
		cash += _cash;
		guiTextCash.guiText.text = cash.ToString();
	}

	/// <summary>
	/// A repeated keyId is not added again but still refreshes the label. For example, picking up
	/// keys 1, 1 and 2 shows "2 / 3".
	/// </summary>
	public void addKey(int keyId)
	{
		if (!keyIds.Contains(keyId))
		{
			keyIds.Add(keyId);
		}

		guiTextScore.guiText.text = keyIds.Count + " / " + MAX_KEYS;
		if (keyIds.Count >= MAX_KEYS && !finished)
		{
			StartCoroutine("OnKeyComplete");
		}
	}

	/// <summary>
	/// Does nothing unless on iPhone with an Everyplay recording running. It stops the recording,
	/// tags it with the stage and mode, and adds the score, or the time in hundredths, for known
	/// mode names. An empty mode, as passed by Retry and Title, adds no metadata but still opens
	/// the sharing screen.
	/// </summary>
	void ShowEveryPlayModalIfNeeded(string mode)
	{
		if (!SystemInfo.operatingSystem.Contains("iPhone"))
		{
			return;
		}

		if (!Everyplay.IsRecording())
		{
			return;
		}

		Everyplay.StopRecording();

		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("stage", stageId);
		data.Add("mode", mode);

		if (mode.Equals("Score Attack Mode"))
		{
			data.Add("score", score);
			Everyplay.SetMetadata(data);
		}
		else if (mode.Equals("Time Attack Mode"))
		{
			data.Add("time", time * 100);
			Everyplay.SetMetadata(data);			
		}
		else if (mode.Equals("Find The Keys Mode"))
		{
			data.Add("time", time * 100);
			Everyplay.SetMetadata(data);			
		}

		Everyplay.ShowSharingModal();
	}

	/// <summary>
	/// Creates a GameObject with a GUIText at the screen origin, using the font loaded from
	/// Resources at fontName.
	/// </summary>
	private GameObject CreateGUIText(string objectName, string text, string fontName, int size, Color color)
	{
		var go = new GameObject(objectName);
		go.AddComponent<GUIText>();
		go.guiText.transform.position = new Vector3(0, 0, 0);
		go.guiText.font = Resources.Load<Font>(fontName);
		go.guiText.fontSize = size;
		go.guiText.color = color;
		go.guiText.text = text;
		return go;
	}

	private GameObject CreateGUITexture(string objectName, string textureName)
	{
		var go = new GameObject(objectName);
		go.AddComponent<GUITexture>();
		go.guiTexture.transform.position = new Vector3(0, 0, 0);
		// A zero x and y scale makes pixelInset alone decide the size on screen; the inset starts
		// at the texture's own pixel size, which callers read back to compute positions.
		go.guiTexture.transform.localScale = new Vector3(0, 0, 1);
		go.guiTexture.texture = Resources.Load<Texture>(textureName);
		go.guiTexture.pixelInset = new Rect(0f, 0f, go.guiTexture.texture.width, go.guiTexture.texture.height);
		return go;
	}
}
