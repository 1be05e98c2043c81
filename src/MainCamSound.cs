/*
 * Applies saved sound settings on Start: "usesound" sets the global listener volume, and "usebgm"
 * mutes or restores the child music source; both default to on. The source's starting volume is
 * kept as the normal level. ChangeBgm fades the current music out, swaps the clip and plays it at
 * that level.
 */
using UnityEngine;
using System.Collections;

public class MainCamSound : MonoBehaviour {

    public static MainCamSound instance;
    AudioSource m_audio;
    float normalVol;
    bool sound, bgm;

	void Awake () {
        instance = this;
	}

    void Start() {
        if (!PlayerPrefs.HasKey("usesound")) {
            PlayerPrefs.SetInt("usesound", 1);
        }
        sound = PlayerPrefs.GetInt("usesound") == 1;
        if (sound) {
            AudioListener.volume = 1;
        } else {
            AudioListener.volume = 0;
        }

        // If there is no child or no AudioSource on it, the exception is swallowed and the music
        // settings are skipped.
        try {
            m_audio = transform.GetChild(0).GetComponent<AudioSource>();
            normalVol = m_audio.volume;

            if (!PlayerPrefs.HasKey("usebgm")) {
                PlayerPrefs.SetInt("usebgm", 1);
            }
            bgm = PlayerPrefs.GetInt("usebgm") == 1;
            if (bgm) {
                m_audio.volume = normalVol;
            } else {
                m_audio.volume = 0;
            }
        } catch {
            // noop
        }
    }

    public void ChangeBgm(AudioClip clip) {
        // Does nothing while either sound or music is off, so the clip is never swapped while
        // muted.
        if (!bgm || !sound) return;
        StartCoroutine(ChangeSeq(clip));
    }

    IEnumerator ChangeSeq(AudioClip _clip) {
        // Lowers the volume by 0.1 every 0.05 s; from 0.5 that takes five steps, about 0.25 s.
        while (m_audio.volume > 0) {
            m_audio.volume -= .1f;
            yield return new WaitForSeconds(.05f);
        }
        m_audio.Stop();
        m_audio.clip = _clip;
        m_audio.volume = normalVol;
        m_audio.Play();
    }

}
