/*
 * Runs the credits scene. It fades in through LayerColor and keeps a global time that CreditText
 * objects read. It returns to the Title scene after forceEndDuration seconds or when the back
 * button built in Awake is pressed. The finishing flag lets only one fade and load start.
 */
using UnityEngine;

public class Credit : MonoBehaviour {
    public float forceEndDuration = 100f;
    /// <summary>
    /// Assigned in Awake, so the Credit that awakens last is the one returned.
    /// </summary>
    private static Credit instance;
    public GameObject backButton;

    private float time = 0f;
    private bool finishing = false;

    public static Credit GetInstance() {
        return Credit.instance;
    }

    public float GetGlobalTime() {
        return time;
    }

    void Awake() {
        instance = this;

        this.backButton = new GameObject("GUI/Back");
        this.backButton.AddComponent<GUITexture>();
        this.backButton.guiTexture.transform.position = new Vector3(0, 0, 0);
        // A zero x/y scale lets pixelInset alone set the button's size in pixels.
        this.backButton.guiTexture.transform.localScale = new Vector3(0, 0, 1f);
        this.backButton.guiTexture.texture = Resources.Load<Texture>("png/02_stageselect_bt_home_off");
        this.backButton.guiTexture.pixelInset = new Rect(0, 0, this.backButton.guiTexture.texture.width, this.backButton.guiTexture.texture.height);
        // Moves the button to 12 px from the right edge and 16 px from the bottom: on a 1280-wide
        // screen with a 100 px texture, x is 1168.
        this.backButton.guiTexture.pixelInset = new Rect(Screen.width - this.backButton.guiTexture.pixelInset.width - 12 , 16, this.backButton.guiTexture.pixelInset.width, this.backButton.guiTexture.pixelInset.height);
    }

    void Start() {
        LayerColor.GetInstance().Hide(2f, delegate {
        });
    }

    void Update() {
        // Taps are polled before the finishing check; once finishing, the back button does nothing.
        this.UpdateTap();

        if (finishing)
            return;
        
        time += Time.deltaTime;
        if (time >= forceEndDuration) {
            // Fades to full alpha over 1 second, then loads the Title scene.
            LayerColor.GetInstance().Show(1f, 1f, delegate {
                Application.LoadLevelAsync("Title");
            });

            // Set once so the fade and scene load start only once.
            finishing = true;
        }
    }

    void UpdateTap() {
        string os = SystemInfo.operatingSystem;
        Vector2 p = Vector2.zero;
        if (os.Contains("iPhone") || os.Contains("Android")) {
            if (Input.touchCount <= 0)
                return;

            foreach (Touch t in Input.touches) {
                if (t.phase != TouchPhase.Began)
                    continue;
                p = t.position;
                break;
            }

            // Vector2.zero means no new touch, so a touch exactly at the origin is ignored.
            if (p == Vector2.zero)
                return;

        } else {
            if (!Input.GetMouseButtonDown(0))
                return;

            p = Input.mousePosition;
        }

        // The back button uses a 2-second fade, against 1 second for the timeout.
        if (!finishing && this.backButton.guiTexture.GetScreenRect().Contains(p)) {
            LayerColor.GetInstance().Show(1f, 2f, delegate {
                Application.LoadLevelAsync("Title");
            });
            finishing = true;
        }
    }
}
