/*
 * An NGUI health bar tied to an enemy. SetTarget registers the bar on the target's EnemyHealth.
 * UpdateHpBar tweens the slider from its last value to the new fraction over 0.5 s. Non-boss bars
 * become visible on each update and are cleared after 3 s without one. They also follow the
 * target's screen position each LateUpdate and destroy themselves when the target is gone, while
 * boss bars stay where they were placed.
 */
using UnityEngine;

public class HpBarFollow : MonoBehaviour {

    public UISlider hpBar;
    public UILabel nameLabel;
    public Vector3 offset;
    public bool boss;

    UI2DSprite thisSprite;

    Transform target;
    string m_name;

    bool showing;
    float time;

    /// <summary>
    /// Starts full at 1 and is updated on every tween step, so a new tween starts from wherever the
    /// last one stopped.
    /// </summary>
    float current = 1f;

    void Start() {
        if (!boss) {
            thisSprite = GetComponent<UI2DSprite>();
            thisSprite.color = Color.clear;
        }
    }

    void Update() {
        if (!boss && showing) {
            time += Time.deltaTime;
            // Show resets time, so the 3 s count from the latest update.
            if (time >= 3) {
                time = 0;
                showing = false;
                thisSprite.color = Color.clear;
            }
        }
    }

    void LateUpdate() {
        if (!boss) {
            if (target) {
                NGUIMath.OverlayPosition(transform, target.position + offset, Camera.main, UICamera.mainCamera);
                // OverlayPosition can leave a nonzero z, so z is reset to 0 to keep the bar on the
                // UI plane.
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
            }
            else {
                Destroy(gameObject);
            }
        }
    }

    public void SetTarget(Transform theTarget) {
        target = theTarget;
        // The target must carry EnemyHealth, or this line throws.
        target.GetComponent<EnemyHealth>().hpBar = this;
    }

    public void UpdateHpBar(float percent) {
        if (!boss) {
            Show();
        }
        try {
            // Stopping first keeps two tweens from driving the slider at once. Example: if a tween
            // is stopped at 0.7 on its way to 0.5, a new call for 0.3 tweens from 0.7.
            iTween.Stop(gameObject);
            iTween.ValueTo(gameObject, iTween.Hash("from", current, "to", percent, "time", 0.5f, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "UpdateValue"));
            
        }
        catch {

        }
    }

    void UpdateValue(float x) {
        current = x;
        hpBar.value = x;
    }

    public void DestroyHpBar() {
        Destroy(gameObject);
    }

    void Show() {
        try {
            if (thisSprite == null) {
                thisSprite = GetComponent<UI2DSprite>();
            }
            thisSprite.color = Color.white;
            showing = true;
            time = 0f;
        }
        catch {
        }
    }
}
