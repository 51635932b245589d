/*
 * Implements an on-screen virtual stick drawn as a GUITexture. A press inside a slightly enlarged
 * hit rect grabs it, drags move the texture within inputThreshold pixels of its rest spot, and
 * release snaps it back. Touch devices follow one finger id; other platforms use mouse button 0.
 * Each stick registers in a static list in Start, so callers find it by type and read its
 * deflection through EntryPosition or EntryPercent.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerStick : MonoBehaviour {
    public static class StickType { public const int Move = 1, Go = 2; }
    /// <summary>
    /// Every Awake clears this list and every Start adds to it, so for sticks loaded together it
    /// ends up holding only those sticks.
    /// </summary>
    public static List<ControllerStick> instances = new List<ControllerStick>();
    public int type = 0;
    public float originalX;
    public float originalY;
    public float inputThreshold = 64f;
    public bool isNeutral = true;

    public Rect originalPixelInset;
    private Vector2 lastTouchPosition;
    private int currentFingerId;
    private Rect virtialScreenRect;

    /// <summary>
    /// Returns the first stick with a matching type, or null when none has registered yet, for
    /// example before Start.
    /// </summary>
    public static ControllerStick getInstance(int _type) {
        foreach (ControllerStick stick in instances) {
            if (stick.type == _type)
                return stick;
        }

        return null;
    }

    void Awake() {
        instances.Clear();

        // The Move stick anchors to the left edge. Other types mirror from the right: width 1280,
        // originalX 40, inset 128 gives x 1112.
        float x = type == StickType.Move ? this.originalX : Screen.width - this.originalX - guiTexture.pixelInset.width;

        guiTexture.pixelInset = new Rect(
            x,
            this.originalY,
            guiTexture.pixelInset.width,
            guiTexture.pixelInset.height);

        originalPixelInset = guiTexture.pixelInset;
        Rect r = guiTexture.GetScreenRect();
        // The hit area is padded by a tenth of the rect's size on each side: a 100x100 rect at
        // (50,50) becomes 120x120 at (40,40).
        virtialScreenRect = new Rect(
            r.x - r.width/10f,
            r.y - r.height / 10f,
            r.width + r.width / 10f * 2f,
            r.height + r.height / 10f * 2f);
    }

    void Start() {
        ControllerStick.instances.Add(this);
    }

    void UpdateTap() {
        if (Input.touchCount <= 0)
            return;

        // Only the finger that began inside the hit rect can move or release the stick; a later
        // press inside the rect takes it over.
        foreach (Touch t in Input.touches) {
            switch (t.phase) {
            case TouchPhase.Began:
                if (!virtialScreenRect.Contains(t.position))
                    continue;

                //store finger and position
                lastTouchPosition = new Vector2(t.position.x, t.position.y);
                isNeutral = false;
                this.currentFingerId = t.fingerId;
                break;
            case TouchPhase.Moved:
                if (isNeutral)
                    continue;

                if (t.fingerId != this.currentFingerId)
                    continue;

                // Moves by the per-frame finger delta. A step that would go past inputThreshold is
                // dropped, but lastTouchPosition still advances, so the overshoot is not stored.
                // At threshold 64, a stick 60 px out stays put on a further 10 px outward move.
                Vector2 value = t.position - lastTouchPosition;
                Vector2 newPosition = guiTexture.pixelInset.position + value;
                Vector2 originalPosition = new Vector2(originalPixelInset.x, originalPixelInset.y);

                if (Vector2.Distance(newPosition, originalPosition) <= inputThreshold)
                    this.guiTexture.pixelInset = new Rect(newPosition.x, newPosition.y, originalPixelInset.width, originalPixelInset.height);

                //eleminate accelaration
                lastTouchPosition = new Vector2(t.position.x, t.position.y);

                break;
            case TouchPhase.Canceled:
            case TouchPhase.Ended:
                if (t.fingerId != this.currentFingerId)
                    continue;

                //back to idle
                this.guiTexture.pixelInset = this.originalPixelInset;
                isNeutral = true;
                this.currentFingerId = 0;

                break;
            }
        }
    }

    /// <summary>
    /// Mirrors the touch path for the mouse, without finger ids.
    /// </summary>
    void UpdateClick() {
        if (Input.GetMouseButtonDown(0)) {
            if (!virtialScreenRect.Contains(Input.mousePosition))
                return;

            lastTouchPosition = Input.mousePosition;
            isNeutral = false;

        } else if (Input.GetMouseButton(0)) {
            if (isNeutral)
                return;

            Vector2 value = new Vector2(Input.mousePosition.x,Input.mousePosition.y) - lastTouchPosition;
            Vector2 newPosition = guiTexture.pixelInset.position + value;
            Vector2 originalPosition = new Vector2(originalPixelInset.x, originalPixelInset.y);

            if (Vector2.Distance(newPosition, originalPosition) <= inputThreshold)
                this.guiTexture.pixelInset = new Rect(newPosition.x, newPosition.y, originalPixelInset.width, originalPixelInset.height);

            lastTouchPosition = Input.mousePosition;

        } else if (Input.GetMouseButtonUp(0)) {
            //back to neutral
            this.guiTexture.pixelInset = this.originalPixelInset;
            isNeutral = true;
            this.currentFingerId = 0;
            return;
        }
    }

    void Update() {
        if (World.isPausing())
            return;

        // Chooses touch or mouse input from the operating system string every frame.
        string os = SystemInfo.operatingSystem;
        if (os.Contains("iPhone") || os.Contains("Android")) {
            UpdateTap();
        } else {
            UpdateClick();
        }
    }

    public Vector2 EntryPosition() {
        // Offset in pixels from the rest spot. Moves are only accepted within inputThreshold, so
        // its length stays within that.
        return this.guiTexture.pixelInset.position - this.originalPixelInset.position;
    }

    public Vector2 EntryPercent() {
        Vector2 v = EntryPosition();
        // Scales each axis to the range -1..1: an offset of (32,-64) at threshold 64 gives
        // (0.5,-1).
        return new Vector2(v.x / inputThreshold, v.y / inputThreshold);
    }
}
