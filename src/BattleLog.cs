/*
 * Keeps a fixed set of on-screen log lines. Each new message fills the next empty slot and fades
 * it in through that slot's tween. Once every slot is showing, the texts scroll up one slot.
 */
using UnityEngine;

public class BattleLog : MonoBehaviour {
    public static BattleLog instance;

    public TweenAlpha[] logs;
    UILabel[] texts;
    int logCount;

    bool useLog;

	void Awake () {
        instance = this;
        useLog = false;
        texts = new UILabel[logs.Length];
        for (int i=0; i<logs.Length; i++) {
            // Each log object's first child must carry the UILabel that holds its text.
            texts[i] = logs[i].transform.GetChild(0).GetComponent<UILabel>();
        }
	}

    public void CreateLog(string text) {
        if (!useLog) return;
        // Example with 3 slots all showing: slot 0 takes slot 1's text, slot 1 takes slot 2's
        // text, and the new text goes into slot 2.
        if (logCount == logs.Length) {
            for (int i = 0; i < logCount - 1; i++) {
                texts[i].text = texts[i + 1].text;
            }
            texts[logCount - 1].text = text;
        } else {
            texts[logCount].text = text;
            logs[logCount].PlayForward();
            logCount++;
        }
    }

}
