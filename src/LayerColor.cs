/*
 * Draws a full-screen (r, g, b) tint whose alpha fades over time, for scene transitions. Show and
 * Hide start coroutines that step fadeAlpha each frame and then call a callback. OnGUI draws only
 * while isDrawing is set. The first instance to awaken is the one GetInstance returns.
 */
using UnityEngine;
using System.Collections;

public class LayerColor : MonoBehaviour {
    public float r, g, b, a;
    public bool showFirst = false;
    private Texture2D texture;
    static private LayerColor instance;
    private float fadeAlpha;
    private bool isDrawing;

    public static LayerColor GetInstance() {
        return LayerColor.instance;
    }

    void Awake() {
        if (instance == null)
            instance = this;

        if (texture != null)
            Object.Destroy(texture);

        texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        texture.SetPixel(0, 0, Color.white);
        texture.Apply();

        if (showFirst) {
            isDrawing = true;
            // With showFirst, the layer starts fully opaque so the scene can fade out of it with
            // Hide.
            fadeAlpha = a = 1f;
        }
    }

    public void Show(float alpha, float interval, LayerColor.OnFadedIn callback) {
        StartCoroutine(FadeIn(alpha, interval, callback));
    }

    public void Hide(float interval, LayerColor.OnFadedOut callback) {
        StartCoroutine(FadeOut(interval, callback));
    }

    private IEnumerator FadeIn(float alpha, float interval, LayerColor.OnFadedIn callback) {
        this.a = alpha;
        this.isDrawing = true;
        
        float time = 0f;

        while (time <= interval) {
            // Linear in time: with interval 2 and time 0.5, alpha is a quarter of the target.
            fadeAlpha = Mathf.Lerp(0, this.a, time / interval);
            time += Time.deltaTime;
            yield return 0;
        }

        callback();
    }

    private IEnumerator FadeOut(float interval, LayerColor.OnFadedOut callback) {
        this.isDrawing = true;
        
        float time = 0f;

        while (time <= interval) {
            // Fades from the last target alpha a, not from the current fadeAlpha.
            fadeAlpha = Mathf.Lerp(this.a, 0, time / interval);
            time += Time.deltaTime;
            yield return 0;
        }

        // Drawing stops only after a fade-out; after a fade-in the overlay stays on screen.
        this.isDrawing = false;
        callback();
    }

    public void OnGUI() {
        if (this.isDrawing == false)
            return;

        // A higher depth is drawn behind GUI elements with lower depths.
        GUI.depth = 10;

        GUI.color = new Color(r, g, b, fadeAlpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), texture);
    }

    #region Delegate
    public delegate void OnFadedIn();
    public delegate void OnFadedOut();
    #endregion
}
