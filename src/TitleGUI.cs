/*
 * Runs the title scene. Awake does four things: it sets up the ad and store plugins once per
 * process, seeds the first-launch prefs, starts the install and access pings, and turns the goat
 * models into display models. It then builds every screen element as a GUITexture or GUIText and
 * groups the elements by tag. There are four groups: main menu, stage select, shop and coin-pack
 * list. Each is shown or hidden by enabling its tagged components, and Update sends each tap to
 * whichever screen is visible. The shop pages through goat skins four at a time, and on iPhone its
 * page 0 lists coin packs. Choosing a mode writes World's static fields, then loads the stage
 * scene behind a fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;
using Soomla.Store;
using Chartboost;
using Skin = PlayerPrefsMaster.Skin;
using SkinType = PlayerPrefsMaster.SkinType;

/// <summary>
/// Which screen is showing is not kept in a variable. UpdateTap reads it back from which tagged
/// components are enabled, so the show and hide methods must keep those flags consistent.
/// </summary>
public class TitleGUI : MonoBehaviour {
    /// <summary>
    /// These are static so the ad views outlive a scene reload. InitPlugins treats a non-null
    /// banner as a sign that the plugins are set up and skips all of its setup.
    /// </summary>
    public static BannerView banner;
    public static InterstitialAd interstitial;
    public static int videoAdCall;

    /// <summary>
    /// Skins per shop page and rows in each list. The shop, coin-pack and pager layouts are sized
    /// from it, and exactly four row objects of each kind are created to match, so the lists hold
    /// SHOP_PP entries.
    /// </summary>
    private const int SHOP_PP = 4;
    /// <summary>
    /// Static, so the store and its purchase handlers are set up once per process rather than on
    /// each return to the title scene. It is set only on the iPhone path.
    /// </summary>
    private static bool isStoreInitialized;

    // Goat & Drone Skin Database.
    private List<Skin> goatSkins;
    /// <summary>
    /// Both lists stay null until RefreshShop first fills them from Skin. Only goatSkins feeds the
    /// paged list.
    /// </summary>
    private List<Skin> droneSkins;
    /// <summary>
    /// Id of the skin shown in detail. Goat ids run from 1 to Skin.DRONE_ID_OFFSET and drone ids
    /// lie above it, so code subtracts the offset to get a drone's own number.
    /// </summary>
    private int shopViewingSkinId;

    /// <summary>
    /// Stage shown in stage select. RefreshStageSelect wraps it back into 1..unlockedStages after
    /// each arrow tap.
    /// </summary>
    private int currentStageId = 1;
    /// <summary>
    /// 0 stands for the coin-pack page, reached only through the iPhone branches of RespondAsShop.
    /// Values 1 and up are skin pages.
    /// </summary>
    private int currentShopPage = 1;
    /// <summary>
    /// Number of unlocked stages from prefs. A stored 0 is how InitPrefsIfNeeded spots a first
    /// launch.
    /// </summary>
    private int unlockedStages = 1;
    /// <summary>
    /// Set in Awake when no expansion file path exists and read every GUI pass by OnGUI.
    /// </summary>
    private bool noExternalStorage;
    /// <summary>
    /// Indexed by goat skin id minus one, in the order InitGameObjects adds them.
    /// </summary>
    private List<GameObject> goats = new List<GameObject>();
    private List<GameObject> drones = new List<GameObject>();
    /// <summary>
    /// Holds the equipped goat skin id and the equipped drone number (id minus DRONE_ID_OFFSET),
    /// mirrored to prefs. A 0 read from prefs is replaced by 1.
    /// </summary>
    private int selectedSkinGoat = 1;
    private int selectedSkinDrone = 1;

    /// <summary>
    /// Per-row objects, SHOP_PP of each, where index i is row i from the top. The plain backgrounds
    /// sit at a higher z than the highlighted ones, so hiding a plain one shows its row as
    /// selected.
    /// </summary>
    private List<GameObject> shopListItemBgs = new List<GameObject>();
    private List<GameObject> shopListItemBgSelecteds = new List<GameObject>();
    private List<GameObject> shopListItems = new List<GameObject>();
    private List<GameObject> shopListPrices = new List<GameObject>();
    /// <summary>
    /// Coin-pack rows reuse the shop row positions. Their backgrounds at z 1 and icons at z 2 draw
    /// over the shop row backgrounds.
    /// </summary>
    private List<GameObject> iapListBgs = new List<GameObject>();
    private List<GameObject> iapListIcons = new List<GameObject>();

    /// <summary>
    /// Full-screen backdrop at z -1, behind elements created at 0. It is untagged and toggled by
    /// hand only with stage select.
    /// </summary>
    private GameObject underlay;

    // Main
    private GameObject buttonStart;
    private GameObject buttonShop;
    private GameObject buttonCredit;
    private GameObject buttonInbox;
    private GameObject buttonGameCenter;
    private GameObject buttonEveryPlay;

    // Stage Select
    private GameObject stageSelectRight;
    private GameObject stageSelectLeft;
    private GameObject stageSelectNumber;
    private GameObject stageSelectName;
    private GameObject stageSelectHighScoreValue;
    private GameObject stageSelectBestRecordValue;
    private GameObject stageSelectAdventure;
    private GameObject stageSelectTimeAttack;
    private GameObject stageSelectScoreAttack;
    private GameObject stageSelectFreePlay;
    private GameObject stageSelectCancel;

    // Shop
    private GameObject shopHeader;
    private GameObject shopCancel;
    private GameObject shopListPagerRight;
    private GameObject shopListPagerLeft;
    private GameObject shopReward;
    private GameObject shopCash;
    private GameObject shopPurchase;

    /// <summary>
    /// Read by Awake to pick the frame rate. Because it is static, a value set before the scene
    /// loads is what Awake sees.
    /// </summary>
    public static bool LQ = false;

    void OnApplicationPause (bool paused) {
        CBBinding.pause(paused);
    }

    void OnDisable () {
        CBBinding.destroy();
    }

    /// <summary>
    /// Coroutine started by name on first launch. It stores the install timestamp, then requests
    /// the install endpoint with the device id, system language, OS and app version. StartCoroutine
    /// runs everything before the first yield, so the date is already in prefs when SendAccessLog
    /// starts right after.
    /// </summary>
    private IEnumerator SendInstallLog() {
        // iOS, Android,
        string osIdentifier = "Android";
        // 端末ID
        string uuid = SystemInfo.deviceUniqueIdentifier;
        // 国
        string countryCode = Application.systemLanguage.ToString();
        // OSバージョン
        float osVersion = -1;
        string osStr = SystemInfo.operatingSystem;
        // アプリバージョン
        float appVersion = 1;
        // OS取得
        string os = SystemInfo.operatingSystem;
        // iOS reports something like "iPhone OS 8.1". Only the major version is parsed, so "8.1"
        // gives 8 and "10.3" gives 10.
        if (os.Contains("iPhone")) {
            osIdentifier = "iOS";
            osStr = osStr.Replace("iPhone OS ", string.Empty);
            float.TryParse(osStr.Split(new char[] {'.'})[0], out osVersion);
        } else {
            // Take "Android OS 5.0 / API-21": the text before '/' is "Android OS 5.0 ", and
            // splitting it on spaces gives Android, OS, 5.0 and an empty token left by the
            // trailing space. The second-last token, 5.0, is the one taken.
            osStr = osStr.Split(new char[] {'/'})[0];
            string[] stringSplits = osStr.Split(new char[] {' '});
            if (stringSplits.Length >= 3) {
                osStr = stringSplits[stringSplits.Length - 2];
            } else {
                // With fewer than three tokens there is no trailing blank to skip, so the last
                // token is used.
                osStr = stringSplits[stringSplits.Length - 1];
            }
            // A token that does not parse leaves osVersion at 0, not -1, because TryParse writes 0
            // to its output on failure.
            float.TryParse(osStr, out osVersion);
        }

        DateTime now = DateTime.Now;
        // Slashes and the space are written already encoded (%2F and +), so the stored value can
        // go straight into the access URL's query string.
        PlayerPrefsMaster.SetInstallationDate(string.Format("{0:D4}%2F{1:D2}%2F{2:D2}+{3:D2}:{4:D2}:{5:D2}",
                                                            now.Year,
                                                            now.Month,
                                                            now.Day,
                                                            now.Hour,
                                                            now.Minute,
                                                            now.Second));

        // F2 gives two decimals, so an osVersion of 8 and an appVersion of 1 become ua_option
        // iOS_8.00 and version 1.00. The coroutine waits for the request to finish and ignores the
        // response.
        yield return new WWW(string.Format("http://203.0.113.10/goatdrone/install?source=new&id=" + uuid + "&device=SP_" + osIdentifier + "_Native&country_code=" + countryCode + "&ua_option=" + osIdentifier + "_{0:F2}&version={1:F2}",
                                           osVersion,
                                           appVersion));
    }

    /// <summary>
    /// Per-launch access ping, started by name on every Awake. It repeats SendInstallLog's OS
    /// parsing and sends the install date read from prefs as the install parameter.
    /// </summary>
    private IEnumerator SendAccessLog() {
        // iOS, Android,
        string osIdentifier = "Android";
        // 端末ID
        string uuid = SystemInfo.deviceUniqueIdentifier;
        // 国
        string countryCode = Application.systemLanguage.ToString();
        // OSバージョン
        float osVersion = -1;
        string osStr = SystemInfo.operatingSystem;
        // アプリバージョン
        float appVersion = 1;
        // OS取得
        string os = SystemInfo.operatingSystem;
        if (os.Contains("iPhone")) {
            osIdentifier = "iOS";
            osStr = osStr.Replace("iPhone OS ", string.Empty);
            float.TryParse(osStr.Split(new char[] {'.'})[0], out osVersion);
        } else {
            osStr = osStr.Split(new char[] {'/'})[0];
            string[] stringSplits = osStr.Split(new char[] {' '});
            if (stringSplits.Length >= 3) {
                osStr = stringSplits[stringSplits.Length - 2];
            } else {
                osStr = stringSplits[stringSplits.Length - 1];
            }
            float.TryParse(osStr, out osVersion);
        }

        yield return new WWW(string.Format("http://203.0.113.10/goatdrone/access?install=" + PlayerPrefsMaster.GetInstallationDate() + "&id=" + uuid + "&device=SP_" + osIdentifier + "_Native&country_code=" + countryCode + "&ua_option=" + osIdentifier + "_{0:F2}&version={1:F2}",
                                           osVersion,
                                           appVersion));
    }

    /// <summary>
    /// Resumes the title music when a video ad ends, whatever the cancel flag says.
    /// </summary>
    void OnVideoFinished(bool cancel) {
        SoundManager.ResumeBGM();
    }

    /// <summary>
    /// Draws the warning in a 20-pixel strip near the top-left on every GUI event while the flag is
    /// set.
    /// </summary>
    void OnGUI() {
        if (noExternalStorage)
            GUI.Label(new Rect(10, 10, Screen.width-10, 20),
                      "External storage is not available!");
    }

    /// <summary>
    /// Setup runs in a fixed order: plugins, prefs, models, then GUI. InitGameObjects reads
    /// selectedSkinGoat, which InitPrefsIfNeeded loads, so those two must stay in this order.
    /// </summary>
    void Awake() {
        // On Android, checks for the expansion files. If either the main or the patch OBB path is
        // missing, it asks the downloader to fetch them.
        if (GooglePlayDownloader.RunningOnAndroid()) {
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (expPath == null) {
                // GUI calls work only inside OnGUI, which shows the message.
                noExternalStorage = true;
            } else
            if (GooglePlayDownloader.GetMainOBBPath(expPath) == null ||
                GooglePlayDownloader.GetPatchOBBPath(expPath) == null) {
                GooglePlayDownloader.FetchOBB();
            }
        }

        if (LQ) {
            // 端末の処理能力が低いため、フレームレート20で動作
            Application.targetFrameRate = 20;
        } else {
            // 端末の処理能力が高いため、フレームレート60で動作
            Application.targetFrameRate = 60;
        }

        InitPlugins();
        InitPrefsIfNeeded();
        InitGameObjects();
        InitGUI();
    }

    /// <summary>
    /// Reads progress from prefs and seeds first-launch values, then starts both ping coroutines.
    /// Those are started by string, so the strings must match the method names or the coroutine
    /// silently never runs.
    /// </summary>
    private void InitPrefsIfNeeded() {
        /**
         * 初回起動時に必要なプリファレンスの初期設定を行います。
         */
        unlockedStages = PlayerPrefsMaster.GetUnlockedStages();

        // No unlocked stage marks a first launch. Stage 1 is unlocked and the install ping is
        // started ahead of the access ping below.
        if (unlockedStages == 0) {
            // 最初のステージをアンロック
            PlayerPrefsMaster.UnlockStage(1);
            unlockedStages = 1;

            StartCoroutine("SendInstallLog");
        }

        StartCoroutine("SendAccessLog");

        // Unlocks one starter goat skin and one starter drone skin when no skin is unlocked yet.
        // Both ids come from the one shared skin id range.
        if (PlayerPrefsMaster.GetUnlockedSkins() == 0) {
            // 最初のスキンをアンロック
            PlayerPrefsMaster.UnlockSkin(1);  // Goat
            PlayerPrefsMaster.UnlockSkin(22); // Drone
        }

        // Stage select opens on the highest unlocked stage, for example stage 3 when three are
        // unlocked.
        currentStageId = unlockedStages;
        selectedSkinGoat = PlayerPrefsMaster.GetCurrentSkinGoat();
        selectedSkinDrone = PlayerPrefsMaster.GetCurrentSkinDrone();
        // 0 means no selection was ever stored. It falls back to skin 1 and saves that, so later
        // reads agree.
        if (selectedSkinGoat == 0) {
            selectedSkinGoat = 1;
            PlayerPrefsMaster.SetCurrentSkinGoat(selectedSkinGoat);
        }
        if (selectedSkinDrone == 0) {
            selectedSkinDrone = 1;
            PlayerPrefsMaster.SetCurrentSkinDrone(selectedSkinDrone);
        }
    }

    /// <summary>
    /// Creates the banner and interstitial, configures the ad SDKs per platform, wires the ad
    /// events and starts the first loads. The static banner guard means it runs once per process,
    /// even though Awake runs on every title scene load.
    /// </summary>
    private void InitPlugins() {
        if (banner != null) {
            return;
        }

        string os = SystemInfo.operatingSystem;
        if (os.Contains("iPhone")) {
            // Only the iPhone path logs in to Game Center, initializes the push SDK, logs a Launch
            // event and clears the badge.
            GameCenter.LogIn();
            banner = new BannerView("YOUR_IOS_BANNER_AD_UNIT_ID",
                                    AdSize.Banner,
                                    AdPosition.Bottom);
            interstitial = new InterstitialAd("YOUR_IOS_INTERSTITIAL_AD_UNIT_ID");

            CBBinding.init("YOUR_IOS_CHARTBOOST_APP_ID", "YOUR_IOS_CHARTBOOST_APP_SIGNATURE");
            AdColony.Configure("version:0.1,store:google",
                               "YOUR_IOS_ADCOLONY_APP_ID",
                               new String[] {"YOUR_IOS_ADCOLONY_ZONE_ID"});

            GrowthPush.Initialize(0,
                                  "YOUR_GROWTHPUSH_CREDENTIAL_ID",
                                  GrowthPush.Environment.Development,
                                  true,
                                  string.Empty);
            GrowthPush.TrackEvent("Launch");
            GrowthPush.SetDeviceTags();
            GrowthPush.ClearBadge();
        } else {
            banner = new BannerView("YOUR_ANDROID_BANNER_AD_UNIT_ID",
                                    AdSize.Banner,
                                    AdPosition.Bottom);
            interstitial = new InterstitialAd("YOUR_ANDROID_INTERSTITIAL_AD_UNIT_ID");

            CBBinding.init("YOUR_ANDROID_CHARTBOOST_APP_ID", "YOUR_ANDROID_CHARTBOOST_APP_SIGNATURE");
            AdColony.Configure("version:0.1,store:google",
                               "YOUR_ANDROID_ADCOLONY_APP_ID",
                               new String[] {"YOUR_ANDROID_ADCOLONY_ZONE_ID"});
        }

        // エラー時の処理
        banner.AdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => {
            if (args != null) {
                Debug.Log("banner failed : " + args.Message);
            }
        };
        // 読み込み完了時の処理
        banner.AdLoaded += (object sender, EventArgs args) => {
            // The banner is shown only once its ad has loaded, not when the view is created.
            if (banner != null) {
                banner.Show();
            }
        };
        interstitial.AdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) => {
            if (args != null) {
                Debug.Log("interstitial failed : " + args.Message);
            }
        };

        // The handlers above are attached before LoadAd, so a load that completes quickly still
        // reaches them.
        banner.LoadAd(new AdRequest.Builder()
                      .AddKeyword("game")
                      .Build());
        interstitial.LoadAd(new AdRequest.Builder()
                            .AddKeyword("game")
                            .Build());

        // Prefetches a Chartboost interstitial for the Default location, so a later show need not
        // wait for a download.
        CBBinding.cacheInterstitial("Default");
    }

    /// <summary>
    /// Turns the scene's goat models into display models for the shop. For ids 1 to
    /// Skin.DRONE_ID_OFFSET it finds GoatGame&lt;i&gt; and centres it. It also turns it 180
    /// degrees, turns off its collider and gravity, scales it by 10 and renames it
    /// ShopGoat&lt;i&gt;, the name ShowShopDetail later matches on.
    /// </summary>
    private void InitGameObjects() {
        for (var i = 1; i <= Skin.DRONE_ID_OFFSET; i++) {
            // GameObject.Find sees only active objects, and the rename below drops the old name,
            // so this lookup works once per scene load. Each GoatGame<i> must exist, or go is null
            // and the next line throws.
            var go = GameObject.Find("GoatGame" + i);
            go.transform.position = Vector3.zero;
            go.transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
            go.collider.enabled = false;
            go.rigidbody.useGravity = false;
            go.name = "ShopGoat" + i;
            go.transform.localScale = new Vector3(10, 10, 10);
            // Only the equipped goat stays active, playing its stand animation with the orbit
            // camera on it. The others are deactivated but still kept in goats.
            if (i == selectedSkinGoat) {
                go.GetComponent<Animator>().CrossFade(Animator.StringToHash("stand"), 0);
                GameObject.Find("OrbitCamera").GetComponent<SmoothOrbit>().target = go.transform;
            } else {
                go.SetActive(false);
            }
            goats.Add(go);
        }
        drones.Add(GameObject.Find("drone1"));
    }

    /// <summary>
    /// Builds all four screens, tags each element with its group and hides every group except the
    /// main menu, then lays everything out in screen pixels. Each new GUITexture starts with a
    /// pixelInset of its texture's size, so the layout reads width and height back before replacing
    /// x and y. Moving a line above the one that places its reference object shifts the result.
    /// </summary>
    private void InitGUI() {
        string fontResource = "font/ariblk";
        Color white = Color.white;
        underlay = CreateGUITexture("GUIMain/Underlay", "png/underlay");
        // Among these GUI elements z sets draw order, with higher values in front. The underlay at
        // -1 draws behind everything created at 0.
        underlay.transform.position = new Vector3(0, 0, -1);
        GameObject logo = CreateGUITexture("GUIMain/Logo", "png/01_title_logo");

        buttonStart = CreateGUITexture("GUIMain/Start", "png/01_title_bt_start_off");
        buttonShop = CreateGUITexture("GUIMain/Shop", "png/01_title_bt_evolution_off");
        buttonCredit = CreateGUITexture("GUIMain/Share", "png/01_title_bt_credit_off");
        buttonInbox = CreateGUITexture("GUIMain/Inbox", "png/01_title_bt_wallad_off");
        buttonGameCenter = CreateGUITexture("GUIMain/GameCenter", "png/01_title_bt_gamecenter_off");
        buttonEveryPlay = CreateGUIText("GUIMain/Rec", "REC OFF", fontResource, 48, Color.white);

        // The Show and Hide methods find a screen's elements only through these tags. An element
        // without a group tag is left out of every toggle.
        logo.tag = "TitleMain";
        buttonStart.tag = "TitleMain";
        buttonShop.tag = "TitleMain";
        buttonCredit.tag = "TitleMain";
        buttonInbox.tag = "TitleMain";

        // On other platforms these two stay untagged and disabled, so the screen toggles never
        // turn them back on.
        if (SystemInfo.operatingSystem.Contains("iPhone")) {
            buttonGameCenter.tag = "TitleMain";
            buttonEveryPlay.tag = "TitleMain";
        } else {
            buttonGameCenter.guiTexture.enabled = false;
            buttonEveryPlay.guiText.enabled = false;
        }

        stageSelectNumber = CreateGUIText("GUIStageSelect/Number", "STAGE", fontResource, 48, white);
        stageSelectName = CreateGUIText("GUIStageSelect/Name", "STAGE", fontResource, 64, white);
        GameObject stageSelectHighScoreLabel = CreateGUIText("GUIStageSelect/HighScore", "HIGH SCORE", fontResource, 32, white);
        GameObject stageSelectBestRecordLabel = CreateGUIText("GUIStageSelect/BestRecord", "BEST RECORD", fontResource, 32, white);
        stageSelectHighScoreValue = CreateGUIText("GUIStageSelect/HighScoreValue", "0", fontResource, 40, white);
        stageSelectBestRecordValue = CreateGUIText("GUIStageSelect/BestRecordValue", "0", fontResource, 40, white);
        GameObject stageSelectHeaderBg = CreateGUITexture("GUIStageSelect/HeaderBg", "png/02_stageselect_header_bg");
        stageSelectAdventure = CreateGUITexture("GUIStageSelect/Adventure", "png/02_stageselect_bt_01FK_off");
        stageSelectTimeAttack = CreateGUITexture("GUIStageSelect/ScoreTimeAttack", "png/02_stageselect_bt_04TA_off");
        stageSelectScoreAttack = CreateGUITexture("GUIStageSelect/ScoreAttack", "png/02_stageselect_bt_03SA_off");
        stageSelectFreePlay = CreateGUITexture("GUIStageSelect/FreePlay", "png/02_stageselect_bt_02SS_off");
        stageSelectCancel = CreateGUITexture("GUIStageSelect/Cancel", "png/02_stageselect_bt_home_off");
        stageSelectRight = CreateGUITexture("GUIStageSelect/IdRight", "png/02_stageselect_bt_arrowR_on");
        stageSelectLeft = CreateGUITexture("GUIStageSelect/IdLeft", "png/02_stageselect_bt_arrowL_on");

        stageSelectNumber.guiText.alignment = TextAlignment.Center;
        stageSelectName.guiText.alignment = TextAlignment.Center;
        stageSelectHighScoreLabel.guiText.alignment = TextAlignment.Left;
        stageSelectBestRecordLabel.guiText.alignment = TextAlignment.Left;
        stageSelectHighScoreValue.guiText.alignment = TextAlignment.Right;
        stageSelectBestRecordValue.guiText.alignment = TextAlignment.Right;

        stageSelectNumber.tag = "TitleStageSelect";
        stageSelectName.tag = "TitleStageSelect";
        stageSelectHighScoreLabel.tag = "TitleStageSelect";
        stageSelectBestRecordLabel.tag = "TitleStageSelect";
        stageSelectHighScoreValue.tag = "TitleStageSelect";
        stageSelectBestRecordValue.tag = "TitleStageSelect";
        stageSelectHeaderBg.tag = "TitleStageSelect";
        stageSelectAdventure.tag = "TitleStageSelect";
        stageSelectTimeAttack.tag = "TitleStageSelect";
        stageSelectScoreAttack.tag = "TitleStageSelect";
        stageSelectFreePlay.tag = "TitleStageSelect";
        stageSelectCancel.tag = "TitleStageSelect";
        stageSelectRight.tag = "TitleStageSelect";
        stageSelectLeft.tag = "TitleStageSelect";

        shopCancel = CreateGUITexture("GUIShop/Cancel", "png/02_stageselect_bt_home_off");
        shopHeader = CreateGUITexture("GUIShop/Header", "png/03_game_header_bg");
        GameObject shopCashIcon = CreateGUITexture("GUIShop/CashIcon", "png/03_game_header_baa");
        shopReward = CreateGUITexture("GUIShop/Reward", "png/05_evolution_bt_getBaa_off");
        shopListPagerRight = CreateGUITexture("GUIShop/ListPagerRight", "png/05_evolution_bt_arrowR_off");
        shopListPagerLeft = CreateGUITexture("GUIShop/ListPagerLeft", "png/05_evolution_bt_arrowL_off");
        GameObject shopListPagerDisabledRight = CreateGUITexture("GUIShop/ListPagerDisabledRight", "png/05_evolution_bt_arrow_null");
        GameObject shopListPagerDisabledLeft = CreateGUITexture("GUIShop/ListPagerDisabledLeft", "png/05_evolution_bt_arrow_null");
        shopPurchase = CreateGUIText("GUIShop/Purchase", "BUY", fontResource, 48, white);
        GameObject shopHeaderTitle = CreateGUIText("GUIShop/HeaderTitle", "EVOLUTION", fontResource, 48, white);
        shopCash = CreateGUIText("GUIShop/Cash", "0", fontResource, 36, white);
        // Each row has two backgrounds with the same name: a bg04 plain one and a bg05 highlight
        // one. The highlight set is moved to z -1 below, so the plain one covers it until
        // ShowShopDetail hides the plain one.
        GameObject shopListItemBg11 = CreateGUITexture("GUIShop/ListItemBg1", "png/05_evolution_list_bg04");
        GameObject shopListItemBg12 = CreateGUITexture("GUIShop/ListItemBg2", "png/05_evolution_list_bg04");
        GameObject shopListItemBg13 = CreateGUITexture("GUIShop/ListItemBg3", "png/05_evolution_list_bg04");
        GameObject shopListItemBg14 = CreateGUITexture("GUIShop/ListItemBg4", "png/05_evolution_list_bg04");
        GameObject shopListItemBg21 = CreateGUITexture("GUIShop/ListItemBg1", "png/05_evolution_list_bg05");
        GameObject shopListItemBg22 = CreateGUITexture("GUIShop/ListItemBg2", "png/05_evolution_list_bg05");
        GameObject shopListItemBg23 = CreateGUITexture("GUIShop/ListItemBg3", "png/05_evolution_list_bg05");
        GameObject shopListItemBg24 = CreateGUITexture("GUIShop/ListItemBg4", "png/05_evolution_list_bg05");
        GameObject shopListItem1 = CreateGUIText("GUIShop/ListItem1", "ITEM1", fontResource, 36, white);
        GameObject shopListItem2 = CreateGUIText("GUIShop/ListItem2", "ITEM2", fontResource, 36, white);
        GameObject shopListItem3 = CreateGUIText("GUIShop/ListItem3", "ITEM3", fontResource, 36, white);
        GameObject shopListItem4 = CreateGUIText("GUIShop/ListItem4", "ITEM4", fontResource, 36, white);
        GameObject shopListPrice1 = CreateGUIText("GUIShop/ListPrice1", "0", fontResource, 36, white);
        GameObject shopListPrice2 = CreateGUIText("GUIShop/ListPrice2", "0", fontResource, 36, white);
        GameObject shopListPrice3 = CreateGUIText("GUIShop/ListPrice3", "0", fontResource, 36, white);
        GameObject shopListPrice4 = CreateGUIText("GUIShop/ListPrice4", "0", fontResource, 36, white);

        shopListItemBg21.transform.position = new Vector3(0, 0, -1);
        shopListItemBg22.transform.position = new Vector3(0, 0, -1);
        shopListItemBg23.transform.position = new Vector3(0, 0, -1);
        shopListItemBg24.transform.position = new Vector3(0, 0, -1);
        shopListPrice1.guiText.alignment = TextAlignment.Right;
        shopListPrice2.guiText.alignment = TextAlignment.Right;
        shopListPrice3.guiText.alignment = TextAlignment.Right;
        shopListPrice4.guiText.alignment = TextAlignment.Right;
        // Row names and prices at z 2 draw over both row backgrounds and over the coin-pack
        // backgrounds at z 1.
        shopListItem1.transform.position = new Vector3(0, 0, 2);
        shopListItem2.transform.position = new Vector3(0, 0, 2);
        shopListItem3.transform.position = new Vector3(0, 0, 2);
        shopListItem4.transform.position = new Vector3(0, 0, 2);
        shopListPrice1.transform.position = new Vector3(0, 0, 2);
        shopListPrice2.transform.position = new Vector3(0, 0, 2);
        shopListPrice3.transform.position = new Vector3(0, 0, 2);
        shopListPrice4.transform.position = new Vector3(0, 0, 2);

        shopListItemBgs.Add(shopListItemBg11);
        shopListItemBgs.Add(shopListItemBg12);
        shopListItemBgs.Add(shopListItemBg13);
        shopListItemBgs.Add(shopListItemBg14);

        shopListItemBgSelecteds.Add(shopListItemBg21);
        shopListItemBgSelecteds.Add(shopListItemBg22);
        shopListItemBgSelecteds.Add(shopListItemBg23);
        shopListItemBgSelecteds.Add(shopListItemBg24);

        shopListItems.Add(shopListItem1);
        shopListItems.Add(shopListItem2);
        shopListItems.Add(shopListItem3);
        shopListItems.Add(shopListItem4);

        shopListPrices.Add(shopListPrice1);
        shopListPrices.Add(shopListPrice2);
        shopListPrices.Add(shopListPrice3);
        shopListPrices.Add(shopListPrice4);

        shopCancel.tag = "TitleShop";
        // Off iPhone the reward button gets no tag and is disabled, so ShowShop does not show it
        // and RespondAsShop's enabled check keeps it from answering taps.
        if (SystemInfo.operatingSystem.Contains("iPhone")) {
            shopReward.tag = "TitleShop";
        } else {
            shopReward.guiTexture.enabled = false;
        }
        shopCash.tag = "TitleShop";
        shopListPagerRight.tag = "TitleShop";
        shopListPagerLeft.tag = "TitleShop";
        shopPurchase.tag = "TitleShop";
        shopHeaderTitle.tag = "TitleShop";
        shopHeader.tag = "TitleShop";
        shopCashIcon.tag = "TitleShop";
        shopListPagerDisabledRight.tag = "TitleShop";
        shopListPagerDisabledLeft.tag = "TitleShop";
        shopListItemBg11.tag = "TitleShop";
        shopListItemBg12.tag = "TitleShop";
        shopListItemBg13.tag = "TitleShop";
        shopListItemBg14.tag = "TitleShop";
        shopListItemBg21.tag = "TitleShop";
        shopListItemBg22.tag = "TitleShop";
        shopListItemBg23.tag = "TitleShop";
        shopListItemBg24.tag = "TitleShop";
        shopListItem1.tag = "TitleShop";
        shopListItem2.tag = "TitleShop";
        shopListItem3.tag = "TitleShop";
        shopListItem4.tag = "TitleShop";
        shopListPrice1.tag = "TitleShop";
        shopListPrice2.tag = "TitleShop";
        shopListPrice3.tag = "TitleShop";
        shopListPrice4.tag = "TitleShop";

        // Coin-pack layer: a panel at z -2 plus four row backgrounds and four icons that stack
        // over the shop rows. They all share the name GUIIAP/Bg and are reached only through their
        // lists and tag.
        GameObject iapBg = CreateGUITexture("GUIIAP/Bg", "png/06_getBaa_bg");
        GameObject iapBg0 = CreateGUITexture("GUIIAP/Bg", "png/05_evolution_list_bg03");
        GameObject iapBg1 = CreateGUITexture("GUIIAP/Bg", "png/05_evolution_list_bg03");
        GameObject iapBg2 = CreateGUITexture("GUIIAP/Bg", "png/05_evolution_list_bg03");
        GameObject iapBg3 = CreateGUITexture("GUIIAP/Bg", "png/05_evolution_list_bg03");
        GameObject iapIconA = CreateGUITexture("GUIIAP/Bg", "png/04_result_sns_baaIC");
        GameObject iapIconB = CreateGUITexture("GUIIAP/Bg", "png/04_result_sns_baaIC");
        GameObject iapIconC = CreateGUITexture("GUIIAP/Bg", "png/04_result_sns_baaIC");
        GameObject iapIconD = CreateGUITexture("GUIIAP/Bg", "png/04_result_sns_baaIC");

        iapBg.transform.position = new Vector3(0, 0, -2);
        iapBg0.transform.position = new Vector3(0, 0, 1);
        iapBg1.transform.position = new Vector3(0, 0, 1);
        iapBg2.transform.position = new Vector3(0, 0, 1);
        iapBg3.transform.position = new Vector3(0, 0, 1);
        iapIconA.transform.position = new Vector3(0, 0, 2);
        iapIconB.transform.position = new Vector3(0, 0, 2);
        iapIconC.transform.position = new Vector3(0, 0, 2);
        iapIconD.transform.position = new Vector3(0, 0, 2);

        iapListBgs.Add(iapBg0);
        iapListBgs.Add(iapBg1);
        iapListBgs.Add(iapBg2);
        iapListBgs.Add(iapBg3);

        iapListIcons.Add(iapIconA);
        iapListIcons.Add(iapIconB);
        iapListIcons.Add(iapIconC);
        iapListIcons.Add(iapIconD);

        iapBg.tag = "TitleIAP";
        iapBg0.tag = "TitleIAP";
        iapBg1.tag = "TitleIAP";
        iapBg2.tag = "TitleIAP";
        iapBg3.tag = "TitleIAP";
        iapIconA.tag = "TitleIAP";
        iapIconB.tag = "TitleIAP";
        iapIconC.tag = "TitleIAP";
        iapIconD.tag = "TitleIAP";

        // Start with only the main group visible. The underlay is untagged, so it is switched off
        // here by hand.
        underlay.guiTexture.enabled = false;
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleStageSelect")) {
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleShop")) {
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleIAP")) {
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
        }

        /**
         * GUI配置
         */

        // Common
        underlay.guiTexture.pixelInset = new Rect(
                                             0,
                                             0,
                                             Screen.width,
                                             Screen.height
                                         );

        // Main

        logo.guiTexture.pixelInset = new Rect(
                                         16,
                                         Screen.height - 16 - logo.guiTexture.pixelInset.height,
                                         logo.guiTexture.pixelInset.width,
                                         logo.guiTexture.pixelInset.height
                                     );
        // The shop button is centred vertically on the right edge, and the others stack from it:
        // start 16 px above, credit 16 px below, and inbox and the leaderboard button in a row to
        // the left. On a 1136 px tall screen with a 100 px button, shop is at y 518 and start at
        // 518 + 100 + 16 = 634.
        buttonShop.guiTexture.pixelInset = new Rect(
                                               Screen.width - buttonShop.guiTexture.pixelInset.width,
                                               Screen.height / 2 - buttonShop.guiTexture.pixelInset.height / 2,
                                               buttonShop.guiTexture.pixelInset.width,
                                               buttonShop.guiTexture.pixelInset.height
                                           );
        buttonStart.guiTexture.pixelInset = new Rect(
                                                Screen.width - buttonStart.guiTexture.pixelInset.width,
                                                buttonShop.guiTexture.pixelInset.y + buttonShop.guiTexture.pixelInset.height + 16,
                                                buttonStart.guiTexture.pixelInset.width,
                                                buttonStart.guiTexture.pixelInset.height
                                            );
        buttonCredit.guiTexture.pixelInset = new Rect(
                                                buttonStart.guiTexture.pixelInset.x + buttonStart.guiTexture.pixelInset.width - buttonCredit.guiTexture.pixelInset.width,
                                                buttonShop.guiTexture.pixelInset.y - 16 - buttonCredit.guiTexture.pixelInset.height,
                                                buttonCredit.guiTexture.pixelInset.width,
                                                buttonCredit.guiTexture.pixelInset.height
                                             );
        buttonInbox.guiTexture.pixelInset = new Rect(
                                                buttonCredit.guiTexture.pixelInset.x - 16 - buttonInbox.guiTexture.pixelInset.width,
                                                buttonCredit.guiTexture.pixelInset.y,
                                                buttonInbox.guiTexture.pixelInset.width,
                                                buttonInbox.guiTexture.pixelInset.height
                                            );
        buttonGameCenter.guiTexture.pixelInset = new Rect(
                                                     buttonInbox.guiTexture.pixelInset.x - 16 - buttonGameCenter.guiTexture.pixelInset.width,
                                                     buttonCredit.guiTexture.pixelInset.y,
                                                     buttonCredit.guiTexture.pixelInset.width,
                                                     buttonCredit.guiTexture.pixelInset.height
                                                 );
        // A GUIText offset is its upper-left anchor. Placing it at the text height plus 8 leaves
        // the REC label 8 px above the bottom edge, 12 px in from the left.
        buttonEveryPlay.guiText.pixelOffset = new Vector2(
                                                  12,
                                                  buttonEveryPlay.guiText.GetScreenRect().height + 8
                                              );

        // Stage Select

        stageSelectRight.guiTexture.pixelInset = new Rect(
                                                     Screen.width - stageSelectRight.guiTexture.pixelInset.width,
                                                     Screen.height - stageSelectRight.guiTexture.pixelInset.height,
                                                     stageSelectLeft.guiTexture.pixelInset.width,
                                                     stageSelectLeft.guiTexture.pixelInset.height
                                                 );
        // The arrows sit in the top corners, the header bar is centred along the top edge, and the
        // home button sits 12 px in from the bottom-right, 16 px up.
        stageSelectLeft.guiTexture.pixelInset = new Rect(
                                                    0,
                                                    Screen.height - stageSelectLeft.guiTexture.pixelInset.height,
                                                    stageSelectLeft.guiTexture.pixelInset.width,
                                                    stageSelectLeft.guiTexture.pixelInset.height
                                                );
        stageSelectHeaderBg.guiTexture.pixelInset = new Rect(
                Screen.width / 2 - stageSelectHeaderBg.guiTexture.pixelInset.width / 2,
                Screen.height - stageSelectHeaderBg.guiTexture.pixelInset.height,
                stageSelectHeaderBg.guiTexture.pixelInset.width,
                stageSelectHeaderBg.guiTexture.pixelInset.height
            );
        stageSelectCancel.guiTexture.pixelInset = new Rect(
                    Screen.width - stageSelectCancel.guiTexture.pixelInset.width - 12,
                    16,
                    stageSelectCancel.guiTexture.pixelInset.width,
                    stageSelectCancel.guiTexture.pixelInset.height
                );
        // The four mode buttons form a two-by-two block split at the screen's centre line, with 1
        // px on each side. Adventure and free play sit one row above score attack and time attack,
        // 2 px apart.
        stageSelectScoreAttack.guiTexture.pixelInset = new Rect(
                    Screen.width / 2 - stageSelectScoreAttack.guiTexture.pixelInset.width - 1,
                    stageSelectRight.guiTexture.pixelInset.y,
                    stageSelectScoreAttack.guiTexture.pixelInset.width,
                    stageSelectScoreAttack.guiTexture.pixelInset.height
                );
        stageSelectTimeAttack.guiTexture.pixelInset = new Rect(
                    Screen.width / 2 + 1,
                    stageSelectScoreAttack.guiTexture.pixelInset.y,
                    stageSelectTimeAttack.guiTexture.pixelInset.width,
                    stageSelectTimeAttack.guiTexture.pixelInset.height
                );
        stageSelectAdventure.guiTexture.pixelInset = new Rect(
                    Screen.width / 2 - stageSelectAdventure.guiTexture.pixelInset.width - 1,
                    stageSelectScoreAttack.guiTexture.pixelInset.y + stageSelectScoreAttack.guiTexture.pixelInset.height + 2,
                    stageSelectAdventure.guiTexture.pixelInset.width,
                    stageSelectAdventure.guiTexture.pixelInset.height
                );
        stageSelectFreePlay.guiTexture.pixelInset = new Rect(
                    Screen.width / 2 + 1,
                    stageSelectAdventure.guiTexture.pixelInset.y,
                    stageSelectFreePlay.guiTexture.pixelInset.width,
                    stageSelectFreePlay.guiTexture.pixelInset.height
                );

        // Labels hang 32 px above the upper mode row. The label height is added because the offset
        // is the text's top-left. High score starts 32 px in from adventure's left edge, and best
        // record starts 32 px right of centre.
        stageSelectHighScoreLabel.guiText.pixelOffset = new Vector2(
                    stageSelectAdventure.guiTexture.pixelInset.x + 32,
                    stageSelectFreePlay.guiTexture.pixelInset.y + stageSelectFreePlay.guiTexture.pixelInset.height + stageSelectHighScoreLabel.guiText.GetScreenRect().height + 32
                );
        stageSelectBestRecordLabel.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 + 32,
                    stageSelectHighScoreLabel.guiText.pixelOffset.y
                );
        // Values are right-aligned 32 px inside each half and raised by their height difference to
        // the label, so the bottoms line up. A value 10 px taller than its label is raised by 10.
        stageSelectHighScoreValue.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectHighScoreValue.guiText.GetScreenRect().width - 32,
                    stageSelectHighScoreLabel.guiText.pixelOffset.y + (stageSelectHighScoreValue.guiText.GetScreenRect().height - stageSelectHighScoreLabel.guiText.GetScreenRect().height)
                );
        stageSelectBestRecordValue.guiText.pixelOffset = new Vector2(
                    stageSelectFreePlay.guiTexture.pixelInset.x + stageSelectFreePlay.guiTexture.pixelInset.width - stageSelectBestRecordValue.guiText.GetScreenRect().width - 32,
                    stageSelectBestRecordLabel.guiText.pixelOffset.y + (stageSelectBestRecordValue.guiText.GetScreenRect().height - stageSelectBestRecordLabel.guiText.GetScreenRect().height)
                );

        // The stage number is centred 4 px below the top edge, with the name centred 16 px below
        // it. RefreshStageSelect centres both again once the real text is in.
        stageSelectNumber.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectNumber.guiText.GetScreenRect().width / 2,
                    Screen.height - 4
                );
        stageSelectName.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectName.guiText.GetScreenRect().width / 2,
                    stageSelectNumber.guiText.pixelOffset.y - 16 - stageSelectNumber.guiText.GetScreenRect().height
                );

        // Shop

        shopHeader.transform.position = new Vector3(0, 0, 0);
        // Shop draw order: the header is at 0. The title, home button, cash icon, reward button
        // and greyed arrows are at 1. The cash text, buy text and live pager arrows are at 2.
        shopHeaderTitle.transform.position = new Vector3(0, 0, 1);
        shopCancel.transform.position = new Vector3(0, 0, 1);
        shopCashIcon.transform.position = new Vector3(0, 0, 1);
        shopCash.transform.position = new Vector3(0, 0, 2);
        shopReward.transform.position = new Vector3(0, 0, 1);
        shopPurchase.transform.position = new Vector3(0, 0, 2);
        shopListPagerRight.transform.position = new Vector3(0, 0, 2);
        shopListPagerDisabledRight.transform.position = new Vector3(0, 0, 1);
        shopListPagerLeft.transform.position = new Vector3(0, 0, 2);
        shopListPagerDisabledLeft.transform.position = new Vector3(0, 0, 1);

        shopHeader.guiTexture.pixelInset = new Rect(
                                               0,
                                               Screen.height - shopHeader.guiTexture.pixelInset.height,
                                               shopHeader.guiTexture.pixelInset.width,
                                               shopHeader.guiTexture.pixelInset.height
                                           );
        // The title's top-left sits 4 px above the screen top, and the text hangs down from there
        // into the header.
        shopHeaderTitle.guiText.pixelOffset = new Vector2(
                12,
                Screen.height + 4
            );
        shopCancel.guiTexture.pixelInset = new Rect(
                                               Screen.width - shopCancel.guiTexture.pixelInset.width - 12,
                                               16,
                                               shopCancel.guiTexture.pixelInset.width,
                                               shopCancel.guiTexture.pixelInset.height
                                           );
        shopCashIcon.guiTexture.pixelInset = new Rect(
                                                 12,
                                                 shopHeader.guiTexture.pixelInset.y - 4 - shopCashIcon.guiTexture.pixelInset.height,
                                                 shopCashIcon.guiTexture.pixelInset.width,
                                                 shopCashIcon.guiTexture.pixelInset.height
                                             );
        // The height terms cancel: iconY + textH + (iconH - textH) = iconY + iconH, so the cash
        // text's top lines up with the icon's top.
        shopCash.guiText.pixelOffset = new Vector2(
                                           shopCashIcon.guiTexture.pixelInset.x + shopCashIcon.guiTexture.pixelInset.width + 12,
                                           shopCashIcon.guiTexture.pixelInset.y + shopCash.guiText.GetScreenRect().height + (shopCashIcon.guiTexture.pixelInset.height - shopCash.guiText.GetScreenRect().height)
                                       );
        shopReward.guiTexture.pixelInset = new Rect(
                                               0,
                                               shopCashIcon.guiTexture.pixelInset.y - shopReward.guiTexture.pixelInset.height - 4,
                                               shopReward.guiTexture.pixelInset.width,
                                               shopReward.guiTexture.pixelInset.height
                                           );
        // The BUY/EQUIP text hangs from 4 px under the reward button, 12 px in from the left edge.
        shopPurchase.guiText.pixelOffset = new Vector2(
                                               12,
                                               shopReward.guiTexture.pixelInset.y - 4
                                           );
        // The pager row sits under the header and SHOP_PP rows of height plus 2. With a 1136 px
        // screen, a 100 px header, 120 px rows and 80 px arrows, that is 1136 - 100 - 4 * 122 - 2
        // - 80 = 466. It uses shopListItemBg11's texture size, which is still in its inset because
        // rows are placed later in RefreshShop.
        shopListPagerRight.guiTexture.pixelInset = new Rect(
                    Screen.width - shopListPagerRight.guiTexture.pixelInset.width,
                    Screen.height - shopHeader.guiTexture.pixelInset.height - (shopListItemBg11.guiTexture.pixelInset.height + 2) * SHOP_PP - 2 - shopListPagerRight.guiTexture.pixelInset.height,
                    shopListPagerRight.guiTexture.pixelInset.width,
                    shopListPagerRight.guiTexture.pixelInset.height
                );
        shopListPagerLeft.guiTexture.pixelInset = new Rect(
                    shopListPagerRight.guiTexture.pixelInset.x - 2 - shopListPagerLeft.guiTexture.pixelInset.width,
                    shopListPagerRight.guiTexture.pixelInset.y,
                    shopListPagerLeft.guiTexture.pixelInset.width,
                    shopListPagerLeft.guiTexture.pixelInset.height
                );
        // The greyed arrows copy the live arrows' rects at a lower z, so they show only where a
        // live arrow is disabled.
        shopListPagerDisabledRight.guiTexture.pixelInset = new Rect(
                    shopListPagerRight.guiTexture.pixelInset.x,
                    shopListPagerRight.guiTexture.pixelInset.y,
                    shopListPagerRight.guiTexture.pixelInset.width,
                    shopListPagerRight.guiTexture.pixelInset.height
                );
        shopListPagerDisabledLeft.guiTexture.pixelInset = new Rect(
                    shopListPagerLeft.guiTexture.pixelInset.x,
                    shopListPagerLeft.guiTexture.pixelInset.y,
                    shopListPagerLeft.guiTexture.pixelInset.width,
                    shopListPagerLeft.guiTexture.pixelInset.height
                );

        // IAP

        iapBg.guiTexture.pixelInset = new Rect(
                                          0,
                                          0,
                                          iapBg.guiTexture.pixelInset.width,
                                          iapBg.guiTexture.pixelInset.height
                                      );
    }

    /// <summary>
    /// Starts the title music. On iPhone, the first time through, it also initializes the in-app
    /// store and subscribes to its purchase events.
    /// </summary>
    void Start() {
        SoundManager.PlayBGM(SoundManager.BgmIds.Title);

        if (!isStoreInitialized) {
            if (SystemInfo.operatingSystem.Contains("iPhone")) {
                isStoreInitialized = true;
                SoomlaStore.Initialize(new StoreAssets());

                // A completed purchase lifts the fade overlay shown when the row was tapped and
                // plays the coin sound. It then credits the pack's amount to prefs by matching the
                // item id, and an unmatched id credits nothing. The cash label is updated here
                // because the purchase finishes outside any tap.
                StoreEvents.OnItemPurchased += (
                PurchasableVirtualItem item,
                string payload
                ) => {
                    LayerColor.GetInstance().Hide(0.5f, () => {});
                    SoundManager.PlaySE(SoundManager.SeIds.Coin);
                    if (item.ItemId.Equals(StoreAssets.SMALL_PACK.ItemId)) {
                        PlayerPrefsMaster.AddCashBy(StoreAssets.SMALL_PACK.CurrencyAmount);
                    } else if (item.ItemId.Equals(StoreAssets.MEDIUM_PACK.ItemId)) {
                        PlayerPrefsMaster.AddCashBy(StoreAssets.MEDIUM_PACK.CurrencyAmount);
                    } else if (item.ItemId.Equals(StoreAssets.LARGE_PACK.ItemId)) {
                        PlayerPrefsMaster.AddCashBy(StoreAssets.LARGE_PACK.CurrencyAmount);
                    }
                    shopCash.guiText.text = PlayerPrefsMaster.GetCash().ToString();
                };

                // Errors and cancellations only lift the overlay, and cash is left as it was.
                StoreEvents.OnUnexpectedErrorInStore += (string message) => {
                    LayerColor.GetInstance().Hide(0.5f, () => {
                    });
                };
                StoreEvents.OnMarketPurchaseCancelled += (
                    PurchasableVirtualItem item
                ) => {
                    LayerColor.GetInstance().Hide(0.5f, () => {
                    });
                };
            }
        }
    }

    /// <summary>
    /// Wraps currentStageId into range, loads the stage's records or seeds them, then updates the
    /// stage text. With 3 stages unlocked, left from stage 1 gives 0, which becomes 3, and right
    /// from stage 3 gives 4, which becomes 1.
    /// </summary>
    private void RefreshStageSelect() {
        if (currentStageId < 1) {
            currentStageId = unlockedStages;
        }
        if (currentStageId > unlockedStages) {
            currentStageId = 1;
        }

        float bestRecord = PlayerPrefsMaster.GetBestRecord(currentStageId);
        int highScore = PlayerPrefsMaster.GetHighScore(currentStageId);
        // A best record of 1 or less, or a high score of 0 or less, counts as no record. The stage
        // default replaces it and is saved, so later reads return the default.
        if (bestRecord <= 1) {
            bestRecord = PlayerPrefsMaster.GetDefaultBestRecord(currentStageId);
            PlayerPrefsMaster.UpdateBestRecord(currentStageId, bestRecord);
        }
        if (highScore <= 0) {
            highScore = PlayerPrefsMaster.GetDefaultHighScore(currentStageId);
            PlayerPrefsMaster.UpdateHighScore(currentStageId, highScore);
        }

        stageSelectNumber.guiText.text = "STAGE " + currentStageId;
        stageSelectName.guiText.text = PlayerPrefsMaster.GetStageName(currentStageId);
        stageSelectHighScoreValue.guiText.text = highScore.ToString();
        // The best record is shown with two decimals, for example 45.5 as 45.50.
        stageSelectBestRecordValue.guiText.text = bestRecord.ToString("F2");

        // Refresh layout
        stageSelectNumber.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectNumber.guiText.GetScreenRect().width / 2,
                    Screen.height - 4
                );
        // The name and both values get a new x only, since their widths change with the text.
        // Their y stays where InitGUI put it.
        stageSelectName.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectName.guiText.GetScreenRect().width / 2,
                    stageSelectName.guiText.pixelOffset.y
                );
        stageSelectHighScoreValue.guiText.pixelOffset = new Vector2(
                    Screen.width / 2 - stageSelectHighScoreValue.guiText.GetScreenRect().width - 32,
                    stageSelectHighScoreValue.guiText.pixelOffset.y
                );
        stageSelectBestRecordValue.guiText.pixelOffset = new Vector2(
                    stageSelectFreePlay.guiTexture.pixelInset.x + stageSelectFreePlay.guiTexture.pixelInset.width - stageSelectBestRecordValue.guiText.GetScreenRect().width - 32,
                    stageSelectBestRecordValue.guiText.pixelOffset.y
                );
    }

    /// <summary>
    /// Loads the skin lists if needed, clamps the page and copies that page's goat skins into a
    /// SHOP_PP array. It then lays out each row's backgrounds, name and price. Unlocked skins get a
    /// grey name and SOLD; locked ones show the cost, in red when it exceeds current cash.
    /// </summary>
    private void RefreshShop() {
        if (goatSkins == null || goatSkins.Count == 0) {
            goatSkins = Skin.GetAllGoatSkins();
        }
        if (droneSkins == null || droneSkins.Count == 0) {
            droneSkins = Skin.GetAllDroneSkins();
        }

        Skin[] page = new Skin[SHOP_PP];
        int totalSkins = goatSkins.Count;
        int skinCurrentPage = 0;
        // Ceiling division: 8 skins give 7 / 4 + 1 = 2 pages, and 9 skins give 3.
        int totalPages = (totalSkins - 1) / SHOP_PP + 1;

        // Out-of-range pages, including the reward page's 0, are clamped into 1..totalPages and
        // written back. This lets callers step past either end and read the corrected page
        // afterwards.
        if (currentShopPage > totalPages) {
            currentShopPage = totalPages;
        }
        if (currentShopPage < 1) {
            currentShopPage = 1;
        }

        // The 0-based index of the page's first skin: page 3 starts at 8.
        int from = (currentShopPage - 1) * SHOP_PP;
        // When the page has fewer than SHOP_PP skins the rest of page keeps default skins with id
        // 0. With 21 skins, page 6 holds only skin 21, and the loop below blanks the other labels.
        for (int i = from; i <= from + SHOP_PP - 1; ++i) {
            if (i >= goatSkins.Count) {
                break;
            }
            page[skinCurrentPage++] = goatSkins[i];
        }

        GameObject.Find("OrbitCamera").GetComponent<SmoothOrbit>().ChangeDistance(-0.4f);

        skinCurrentPage = 0;
        foreach (Skin skin in page) {
            // Both background objects of a row get the same rect; rows differ only in which of the
            // two is enabled.
            GUITexture listItemBg = shopListItemBgSelecteds[skinCurrentPage].guiTexture;
            GUITexture listItemBgSelected = shopListItemBgs[skinCurrentPage].guiTexture;
            GUIText label = shopListItems[skinCurrentPage].guiText;
            GUIText priceLabel = shopListPrices[skinCurrentPage].guiText;

            label.text = (skin.id == 0) ? string.Empty : skin.name;
            if (PlayerPrefsMaster.IsSkinUnlocked(skin.id)) {
                label.color = Color.gray;
                priceLabel.color = Color.white;
                priceLabel.text = "SOLD";
            } else {
                label.color = Color.white;
                priceLabel.color = (skin.cost > PlayerPrefsMaster.GetCash()) ? Color.red : Color.white;
                priceLabel.text = skin.cost.ToString();
            }

            // Row k, counted from 0 at the top, sits (rowH + 2) * (k + 1) below the header,
            // right-aligned to the screen. With a 1136 px screen, a 100 px header and 120 px rows,
            // row 0 is at y 914 and row 1 at 792.
            listItemBgSelected.pixelInset = new Rect(
                                                Screen.width - listItemBgSelected.pixelInset.width,
                                                Screen.height - shopHeader.guiTexture.pixelInset.height - (2 + listItemBgSelected.pixelInset.height) * (skinCurrentPage + 1),
                                                listItemBgSelected.pixelInset.width,
                                                listItemBgSelected.pixelInset.height
                                            );
            listItemBg.pixelInset = listItemBgSelected.pixelInset;
            // Centres the text vertically: y + textH + (rowH - textH) / 2 equals y + (rowH +
            // textH) / 2, half the text height above the row's middle. The name starts 32 px in
            // from the row's left.
            label.pixelOffset = new Vector2(
                                    listItemBgSelected.pixelInset.x + 32,
                                    listItemBgSelected.pixelInset.y + label.GetScreenRect().height + (listItemBgSelected.pixelInset.height - label.GetScreenRect().height) / 2
                                );
            // The price is right-aligned 12 px from the screen edge, using the width of its
            // current text.
            priceLabel.pixelOffset = new Vector2(
                                         Screen.width - priceLabel.GetScreenRect().width - 12,
                                         listItemBgSelected.pixelInset.y + priceLabel.GetScreenRect().height + (listItemBgSelected.pixelInset.height - priceLabel.GetScreenRect().height) / 2
                                     );

            skinCurrentPage++;
        }

        shopCash.guiText.text = PlayerPrefsMaster.GetCash().ToString();
    }

    /// <summary>
    /// Swaps the main menu for the shop group. The buy text is hidden first and stays hidden unless
    /// ShowShopDetail finds the viewed skin buyable or equippable. The detail opens on the equipped
    /// goat skin.
    /// </summary>
    private void ShowShop() {
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleMain")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleShop")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = true;
            }
            if (x.guiText != null) {
                x.guiText.enabled = true;
            }
        }

        shopPurchase.guiText.enabled = false;

        RefreshShop();
        ShowShopDetail(Skin.Get(selectedSkinGoat));
    }

    /// <summary>
    /// Turns the shop list into the coin-pack list. It shows the coin-pack layer, hides the row
    /// backgrounds and the reward and buy controls, and fills three rows from the StoreAssets pack
    /// amounts with fixed price text. The fourth row is left blank.
    /// </summary>
    private void ShowReward() {
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleIAP")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = true;
            }
            if (x.guiText != null) {
                x.guiText.enabled = true;
            }
        }

        shopPurchase.guiText.enabled = false;
        shopReward.guiTexture.enabled = false;
        shopListPagerRight.guiTexture.enabled = true;
        shopListPagerLeft.guiTexture.enabled = true;

        shopListItems[0].guiText.text = StoreAssets.SMALL_PACK.CurrencyAmount.ToString();
        shopListItems[1].guiText.text = StoreAssets.MEDIUM_PACK.CurrencyAmount.ToString();
        shopListItems[2].guiText.text = StoreAssets.LARGE_PACK.CurrencyAmount.ToString();
        shopListItems[3].guiText.text = string.Empty;

        shopListPrices[0].guiText.text = "0.99";
        shopListPrices[1].guiText.text = "2.99";
        shopListPrices[2].guiText.text = "4.99";
        shopListPrices[3].guiText.text = string.Empty;

        for (int i = 0; i < SHOP_PP; ++i) {
            GUITexture listItemBg = shopListItemBgs[i].guiTexture;
            GUITexture iapListBg = iapListBgs[i].guiTexture;
            GUITexture iapListIcon = iapListIcons[i].guiTexture;
            GUIText label = shopListItems[i].guiText;
            GUIText priceLabel = shopListPrices[i].guiText;

            listItemBg.enabled = false;
            shopListItemBgSelecteds[i].guiTexture.enabled = false;

            // Pack rows use the shop row formula, sized from the plain background, so each pack
            // lines up with a shop row. The icon sits 16 px in and is centred vertically.
            iapListBg.pixelInset = new Rect(
                                       Screen.width - listItemBg.pixelInset.width,
                                       Screen.height - shopHeader.guiTexture.pixelInset.height - (2 + listItemBg.pixelInset.height) * (i + 1),
                                       listItemBg.pixelInset.width,
                                       listItemBg.pixelInset.height
                                   );
            iapListIcon.pixelInset = new Rect(
                                         iapListBg.pixelInset.x + 16,
                                         iapListBg.pixelInset.y + (iapListBg.pixelInset.height - iapListIcon.pixelInset.height) / 2,
                                         iapListIcon.pixelInset.width,
                                         iapListIcon.pixelInset.height
                                     );
            // Names move 32 px right of wherever they are, to clear the icon. HideReward moves
            // them 32 px back, and RefreshShop sets x outright, which removes any shift left over.
            label.pixelOffset = new Vector2(
                                    label.pixelOffset.x + 32,
                                    listItemBg.pixelInset.y + label.GetScreenRect().height + (listItemBg.pixelInset.height - label.GetScreenRect().height) / 2
                                );
            priceLabel.pixelOffset = new Vector2(
                                         Screen.width - priceLabel.GetScreenRect().width - 12,
                                         listItemBg.pixelInset.y + priceLabel.GetScreenRect().height + (listItemBg.pixelInset.height - priceLabel.GetScreenRect().height) / 2
                                     );

            label.color = Color.white;
            priceLabel.color = Color.white;
        }

        shopCash.guiText.text = PlayerPrefsMaster.GetCash().ToString();
    }

    /// <summary>
    /// Undoes ShowReward: hides the coin-pack layer, turns both background sets back on, moves
    /// names 32 px left, and restores the reward button (iPhone) and the buy text. RespondAsShop
    /// calls it before every skin-page refresh, even when the reward page was not showing.
    /// </summary>
    private void HideReward() {
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleIAP")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
        }

        for (int i = 0; i < SHOP_PP; ++i) {
            shopListItemBgs[i].guiTexture.enabled = true;
            shopListItemBgSelecteds[i].guiTexture.enabled = true;

            GUIText label = shopListItems[i].guiText;
            label.pixelOffset = new Vector2(
                                    label.pixelOffset.x - 32,
                                    label.pixelOffset.y
                                );
        }

        if (SystemInfo.operatingSystem.Contains("iPhone")) {
            shopReward.guiTexture.enabled = true;
        }

        shopPurchase.guiText.enabled = true;
    }

    /// <summary>
    /// Makes skin the viewed one. It shows only its model, points the camera at it, highlights its
    /// row and sets the buy/equip button. Goat models come from goats[id - 1].
    /// </summary>
    private void ShowShopDetail(Skin skin) {
        shopViewingSkinId = skin.id;

        // Resets every row to unhighlighted before one row is highlighted below.
        foreach (GameObject x in shopListItemBgs) {
            x.guiTexture.enabled = true;
        }
        foreach (GameObject x in goats) {
            x.SetActive(false);
        }
        foreach (GameObject x in drones) {
            x.SetActive(false);
        }

        int skinListPosition = 0;
        GameObject viewGo = null;
        bool equipped = false;

        if (skin.type == SkinType.Goat) {
            viewGo = goats[skin.id - 1];
            equipped = PlayerPrefsMaster.GetCurrentSkinGoat() == shopViewingSkinId;

            foreach (GameObject x in goats) {
                if (x.name.Equals("ShopGoat" + shopViewingSkinId)) {
                    x.SetActive(true);
                    break;
                }
            }

            // Row of the skin on its page: id 6 gives (6 - 1) % 4 = 1, the second row.
            skinListPosition = (shopViewingSkinId - 1) % SHOP_PP;
        } else {
            viewGo = drones[skin.id - Skin.DRONE_ID_OFFSET - 1];
            equipped = PlayerPrefsMaster.GetCurrentSkinDrone() == shopViewingSkinId - Skin.DRONE_ID_OFFSET;

            foreach (GameObject x in drones) {
                if (x.name.Equals("ShopDrone" + (shopViewingSkinId - Skin.DRONE_ID_OFFSET))) {
                    x.SetActive(true);
                    break;
                }
            }

            skinListPosition = (shopViewingSkinId - Skin.DRONE_ID_OFFSET) % SHOP_PP - 1;
        }

        viewGo.SetActive(true);
        // Hiding this row's plain background lets the highlight background underneath show.
        shopListItemBgs[skinListPosition].guiTexture.enabled = false;

        // An owned skin offers EQUIP unless it is already equipped. Any other skin offers BUY only
        // when cash covers its cost.
        if (PlayerPrefsMaster.IsSkinUnlocked(shopViewingSkinId)) {
            shopPurchase.guiText.text = "EQUIP";
            shopPurchase.guiText.enabled = !equipped;
        } else {
            shopPurchase.guiText.text = "BUY";
            shopPurchase.guiText.enabled = skin.cost <= PlayerPrefsMaster.GetCash();
        }

        if (skin.type == SkinType.Goat) {
            viewGo.GetComponent<Animator>().CrossFade(Animator.StringToHash("stand"), 0);
        }

        GameObject.Find("OrbitCamera").GetComponent<SmoothOrbit>().target = viewGo.transform;
    }

    /// <summary>
    /// Shows stage select over the underlay and hides the main menu. The arrows appear only with
    /// more than one unlocked stage, since with one stage both arrows just wrap back to stage 1.
    /// </summary>
    private void ShowStageSelect() {
        underlay.guiTexture.enabled = true;

        foreach (var x in GameObject.FindGameObjectsWithTag("TitleMain")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleStageSelect")) {
            if (x.guiText != null) {
                x.guiText.enabled = true;
            }
            if (x.guiTexture != null) {
                x.guiTexture.enabled = true;
            }
        }

        stageSelectRight.guiTexture.enabled = unlockedStages > 1;
        stageSelectLeft.guiTexture.enabled = unlockedStages > 1;

        RefreshStageSelect();
    }

    /// <summary>
    /// Leaves the shop: clears any reward-page layout, restores the main menu, hides the shop group
    /// and puts the equipped goat back on display.
    /// </summary>
    private void HideShop() {
        HideReward();

        foreach (var x in GameObject.FindGameObjectsWithTag("TitleMain")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = true;
            }
            if (x.guiText != null) {
                x.guiText.enabled = true;
            }
        }
        if (SystemInfo.operatingSystem.Contains("iPhone")) {
            buttonEveryPlay.guiText.enabled = true;
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleShop")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
        }
        foreach (GameObject x in goats) {
            x.SetActive(false);
        }
        // Index id - 1 matches the order in which InitGameObjects filled goats.
        GameObject go = goats[PlayerPrefsMaster.GetCurrentSkinGoat() - 1];
        go.SetActive(true);
        go.GetComponent<Animator>().CrossFade(Animator.StringToHash("stand"), 0);
        GameObject.Find("OrbitCamera").GetComponent<SmoothOrbit>().ChangeDistance(-0.5f);
    }

    private void HideStageSelect() {
        underlay.guiTexture.enabled = false;

        foreach (var x in GameObject.FindGameObjectsWithTag("TitleMain")) {
            if (x.guiTexture != null) {
                x.guiTexture.enabled = true;
            }
            if (x.guiText != null) {
                x.guiText.enabled = true;
            }
        }
        if (SystemInfo.operatingSystem.Contains("iPhone")) {
            buttonEveryPlay.guiText.enabled = true;
        }
        foreach (var x in GameObject.FindGameObjectsWithTag("TitleStageSelect")) {
            if (x.guiText != null) {
                x.guiText.enabled = false;
            }
            if (x.guiTexture != null) {
                x.guiTexture.enabled = false;
            }
        }
    }

    /// <summary>
    /// Every tap plays the goat sound, then goes to the visible screen. The stage name text is
    /// enabled only while stage select shows, and the shop's home button only while the shop shows;
    /// otherwise the main menu handles the tap.
    /// </summary>
    private void UpdateTap(Vector2 position) {
        SoundManager.PlaySE(SoundManager.SeIds.Goat1);

        if (stageSelectName.guiText.enabled) {
            RespondAsStageSelect(position);
        } else if (shopCancel.guiTexture.enabled) {
            RespondAsShop(position);
        } else { // main
            RespondAsMainMenu(position);
        }
    }

    private void RespondAsMainMenu(Vector2 position) {
        // A pixelInset works as a screen rect here because CreateGUITexture places each texture at
        // the origin with zero scale. Touch and mouse positions use the same bottom-left origin.
        if (buttonStart.guiTexture.pixelInset.Contains(position)) {
            ShowStageSelect();
        } else if (buttonShop.guiTexture.pixelInset.Contains(position)) {
            ShowShop();
        } else if (buttonInbox.guiTexture.pixelInset.Contains(position)) {
            if (SystemInfo.operatingSystem.Contains("iPhone")) {
                APUnityPlugin.ShowAppliPromotionWall(string.Empty, false, true);
            } else {
                // On Android the offer wall is opened through the Java bridge. The using blocks
                // release the Java references once the call returns.
                using (AndroidJavaClass unityPluginWall = new AndroidJavaClass("com.amoad.amoadsdk.unity.WallPlugin"))
                using (AndroidJavaClass unityMainClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject unityActivity = unityMainClass.GetStatic<AndroidJavaObject>("currentActivity")) {
                    unityPluginWall.CallStatic("showWall", unityActivity);
                }
            }
        } else if (buttonGameCenter.guiTexture.pixelInset.Contains(position)) {
            GameCenter.ShowLeaderboard();
        } else if (buttonCredit.guiTexture.pixelInset.Contains(position)) {
            // Fades out before loading the Credit scene asynchronously.
            LayerColor.GetInstance().Show(1, 1, () => {
                Application.LoadLevelAsync("Credit");
            });
        } else if (buttonEveryPlay.guiText.GetScreenRect().Contains(position) && buttonEveryPlay.guiText.enabled) {
            if (buttonEveryPlay.guiText.text.Equals("REC OFF")) {
                buttonEveryPlay.guiText.text = "REC ON";
            } else {
                buttonEveryPlay.guiText.text = "REC OFF";
            }
        }
    }

    /// <summary>
    /// Checks shop taps in priority order: back key or home, reward, right pager, left pager,
    /// buy/equip, then the list rows.
    /// </summary>
    private void RespondAsShop(Vector2 position) {
        if (Input.GetKeyUp(KeyCode.Escape) || shopCancel.guiTexture.GetScreenRect().Contains(position)) {
            HideShop();
        } else if (shopReward.guiTexture.enabled && shopReward.guiTexture.GetScreenRect().Contains(position)) {
            // Page 0 stands for the coin-pack page.
            currentShopPage = 0;
            ShowReward();
        } else if (shopListPagerRight.guiTexture.GetScreenRect().Contains(position)) {
            currentShopPage++;
            if (SystemInfo.operatingSystem.Contains("iPhone")) {
                // On iPhone, stepping right past the last skin page lands on the reward page. With
                // 9 skins there are 3 pages, so page 4 meets (9 - 1) / 4 + 2 = 4 and becomes 0;
                // from page 0 a right tap gives page 1.
                if (currentShopPage >= (goatSkins.Count - 1) / SHOP_PP + 2) {
                    currentShopPage = 0;
                    ShowReward();
                } else {
                    HideReward();
                    RefreshShop();
                    // Keeps the same row on the new page: viewing skin 6 (row 1) and moving to
                    // page 3 gives 4 * 2 + 1 + 1 = 10, capped at the highest goat id.
                    int oldPos = (shopViewingSkinId - 1) % SHOP_PP;
                    int newPos = SHOP_PP * (currentShopPage - 1) + oldPos + 1;
                    if (newPos > Skin.DRONE_ID_OFFSET) {
                        newPos = Skin.DRONE_ID_OFFSET;
                    }
                    ShowShopDetail(Skin.Get(newPos));
                }
            } else {
                // Off iPhone there is no reward page, so RefreshShop clamps a step past the last
                // page back to it. newPos then uses that clamped page, because RefreshShop writes
                // currentShopPage.
                HideReward();
                RefreshShop();
                int oldPos = (shopViewingSkinId - 1) % SHOP_PP;
                int newPos = SHOP_PP * (currentShopPage - 1) + oldPos + 1;
                if (newPos > Skin.DRONE_ID_OFFSET) {
                    newPos = Skin.DRONE_ID_OFFSET;
                }
                ShowShopDetail(Skin.Get(newPos));
            }
        } else if (shopListPagerLeft.guiTexture.GetScreenRect().Contains(position)) {
            currentShopPage--;
            if (SystemInfo.operatingSystem.Contains("iPhone")) {
                // On iPhone a left tap from page 1 reaches the reward page. From the reward page
                // it gives -1, which wraps to the last skin page.
                if (currentShopPage == 0) {
                    ShowReward();
                } else {
                    if (currentShopPage == -1) {
                        currentShopPage = (goatSkins.Count - 1) / SHOP_PP + 1;
                    }
                    HideReward();
                    RefreshShop();
                    int oldPos = (shopViewingSkinId - 1) % SHOP_PP;
                    int newPos = SHOP_PP * (currentShopPage - 1) + oldPos + 1;
                    if (newPos > Skin.DRONE_ID_OFFSET) {
                        newPos = Skin.DRONE_ID_OFFSET;
                    }
                    ShowShopDetail(Skin.Get(newPos));
                }
            } else {
                // Page -1 comes only from a start at page 0. From page 1 the step to 0 is clamped
                // back to 1 by RefreshShop, so the left arrow stops on the first page.
                if (currentShopPage == -1) {
                    currentShopPage = (goatSkins.Count - 1) / SHOP_PP + 1;
                }
                HideReward();
                RefreshShop();
                int oldPos = (shopViewingSkinId - 1) % SHOP_PP;
                int newPos = SHOP_PP * (currentShopPage - 1) + oldPos + 1;
                if (newPos > Skin.DRONE_ID_OFFSET) {
                    newPos = Skin.DRONE_ID_OFFSET;
                }
                ShowShopDetail(Skin.Get(newPos));
            }
        } else if (shopPurchase.guiText.enabled && shopPurchase.guiText.GetScreenRect().Contains(position)) {
            // Cash is checked again at tap time, and a shortfall ends the tap with nothing
            // unlocked. The skin is unlocked first, then its cost is deducted and the label
            // updated.
            if (!PlayerPrefsMaster.IsSkinUnlocked(shopViewingSkinId)) {
                int cost = Skin.Get(shopViewingSkinId).cost;
                if (PlayerPrefsMaster.GetCash() < cost) {
                    return;
                }

                SoundManager.PlaySE(SoundManager.SeIds.Coin);
                PlayerPrefsMaster.UnlockSkin(shopViewingSkinId);
                PlayerPrefsMaster.UseCash(cost);
                shopCash.guiText.text = PlayerPrefsMaster.GetCash().ToString();
            }

            // Buying and equipping share this path, so a purchase also equips the skin. Ids up to
            // DRONE_ID_OFFSET are goats; above it, the drone number is stored.
            if (shopViewingSkinId <= Skin.DRONE_ID_OFFSET) {
                selectedSkinGoat = shopViewingSkinId;
                PlayerPrefsMaster.SetCurrentSkinGoat(selectedSkinGoat);
            } else {
                selectedSkinDrone = shopViewingSkinId - Skin.DRONE_ID_OFFSET;
                PlayerPrefsMaster.SetCurrentSkinDrone(selectedSkinDrone);
            }

            RefreshShop();
            ShowShopDetail(Skin.Get(shopViewingSkinId));
        } else {
            for (int i = 0; i < SHOP_PP; ++i) {
                if (shopListItemBgs[i].guiTexture.GetScreenRect().Contains(position)) {
                    // On the reward page, rows 0 to 2 buy the three packs behind a fade overlay
                    // that Start's store handlers lift. The fourth row does nothing.
                    if (currentShopPage == 0) {
                        if (i >= 0 && i <= 2) {
                            LayerColor.GetInstance().Show(0.5f, 0.5f, () => {
                            });
                        }
                        switch (i) {
                        case 0:
                            StoreInventory.BuyItem("DG_BAA_S");
                            break;
                        case 1:
                            StoreInventory.BuyItem("GD_BAA_M");
                            break;
                        case 2:
                            StoreInventory.BuyItem("GD_BAA_L");
                            break;
                        }
                    } else {
                        // Maps the tapped row to a goat id: page 2, third row (i = 2) gives 4 + 3
                        // = 7. Ids past DRONE_ID_OFFSET are ignored.
                        int index = (currentShopPage - 1) * SHOP_PP + (i + 1);
                        if (index > Skin.DRONE_ID_OFFSET) {
                            break;
                        }
                        Skin skin = Skin.GetGoatSkin(index);
                        ShowShopDetail(skin);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stage select taps are checked in order: back key, arrows (wrapped by RefreshStageSelect),
    /// home, then the four modes.
    /// </summary>
    private void RespondAsStageSelect(Vector2 position) {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            HideStageSelect();
        } else if (stageSelectLeft.guiTexture.GetScreenRect().Contains(position)) {
            currentStageId--;
            RefreshStageSelect();
        } else if (stageSelectRight.guiTexture.GetScreenRect().Contains(position)) {
            currentStageId++;
            RefreshStageSelect();
        } else if (stageSelectCancel.guiTexture.GetScreenRect().Contains(position)) {
            HideStageSelect();
        } else if (stageSelectAdventure.guiTexture.GetScreenRect().Contains(position)) {
            // Adventure reads its time limit per stage from prefs. Score attack passes 90, and
            // time attack and free play pass 0.
            StartStage(PlayerPrefsMaster.GetAdventureTimeLimit(currentStageId), currentStageId, World.GameMode.Adventure);
        } else if (stageSelectScoreAttack.guiTexture.GetScreenRect().Contains(position)) {
            StartStage(90, currentStageId, World.GameMode.ScoreAttack);
        } else if (stageSelectTimeAttack.guiTexture.GetScreenRect().Contains(position)) {
            StartStage(0, currentStageId, World.GameMode.TimeAttack);
        } else if (stageSelectFreePlay.guiTexture.GetScreenRect().Contains(position)) {
            StartStage(0, currentStageId, World.GameMode.FreeRun);
        }
    }

    /// <summary>
    /// Writes the run settings to World's statics before the fade, so the stage scene finds them.
    /// The scene name is built from the id, so stage 3 loads Stage3.
    /// </summary>
    private void StartStage(float time, int stageId, World.GameMode mode) {
        World.timeLimit = time;
        World.stageId = stageId;
        World.gameMode = mode;
        LayerColor.GetInstance().Show(1, 1, () => {
            // Recording starts only if the user toggled REC ON, which is only on iPhone.
            if (buttonEveryPlay.guiText.text.Equals("REC ON") && SystemInfo.operatingSystem.Contains("iPhone")) {
                Everyplay.StartRecording();
            }
            string levelName = "Stage" + World.stageId;
            Application.LoadLevelAsync(levelName);
        });
    }

    /// <summary>
    /// Turns input into at most one tap per frame.
    /// </summary>
    void Update() {
        string os = SystemInfo.operatingSystem;
        // The back key leaves the shop or the stage select without a tap.
        if (Input.GetKeyUp(KeyCode.Escape) && (stageSelectName.guiText.enabled || shopCancel.guiTexture.enabled)) {
            // Vector2.zero reaches the Respond methods, which test GetKeyUp(Escape) first in this
            // same frame, so the back key wins over any hit test. On the main menu the key is not
            // routed at all.
            UpdateTap(Vector2.zero);
            return;
        }
        // Touch devices use the first touch that began this frame; other platforms use a left
        // mouse press.
        if (os.Contains("iPhone") || os.Contains("Android")) {
            if (Input.touchCount <= 0) {
                return;
            }
            foreach (var touch in Input.touches) {
                if (touch.phase != TouchPhase.Began) {
                    continue;
                }
                UpdateTap(touch.position);
                break;
            }
        } else {
            if (!Input.GetMouseButtonDown(0)) {
                return;
            }
            UpdateTap(Input.mousePosition);
        }
    }

    /// <summary>
    /// Makes a named GameObject with a GUIText at the origin, with its font loaded from Resources.
    /// Callers position it afterwards through pixelOffset.
    /// </summary>
    private GameObject CreateGUIText(
        string objectName,
        string text,
        string fontName,
        int size,
        Color color
    ) {
        GameObject go = new GameObject(objectName);
        go.AddComponent("GUIText");
        go.guiText.transform.position = new Vector3(0, 0, 0);
        go.guiText.font = Resources.Load<Font>(fontName);
        go.guiText.fontSize = size;
        go.guiText.color = color;
        go.guiText.text = text;

        return go;
    }

    /// <summary>
    /// Makes a GUITexture whose transform sits at the origin with zero x and y scale, so only
    /// pixelInset sets its screen rect. The inset starts at (0, 0) with the texture's pixel size,
    /// which InitGUI reads back for layout. A missing texture resource leaves texture null, and
    /// reading its size throws.
    /// </summary>
    private GameObject CreateGUITexture(
        string objectName,
        string textureName
    ) {
        GameObject go = new GameObject(objectName);
        go.AddComponent("GUITexture");
        go.guiTexture.transform.position = new Vector3(0, 0, 0);
        go.guiTexture.transform.localScale = new Vector3(0, 0, 1);
        go.guiTexture.texture = Resources.Load<Texture>(textureName);
        go.guiTexture.pixelInset = new Rect(
                                       0,
                                       0,
                                       go.guiTexture.texture.width,
                                       go.guiTexture.texture.height
                                   );

        return go;
    }
}
