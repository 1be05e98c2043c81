/*
 * Keeps a UI button's enabled state in step with the Google service connection by polling every
 * five seconds. Start sets the initial state and caches it in m_enabled. EnableButton and
 * DisableButton touch the button only when the cached state actually changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoogleServiceButton : MonoBehaviour
{
    GoogleServiceManager gsm;
    UIButton btn;

    bool m_enabled;

    // Use this for initialization
    void Start()
    {
        gsm = GoogleServiceManager.instance;
        btn = GetComponent<UIButton>();

        btn.isEnabled = gsm.connected;
        m_enabled = gsm.connected;

        StartCoroutine(CheckButton());
    }

    IEnumerator CheckButton()
    {
        while(true)
        {
            if (gsm.connected)
            {
                EnableButton();
            }
            else
            {
                DisableButton();
            }

            // The loop never ends by itself; it stops only when Unity halts the coroutine with its
            // object.
            yield return new WaitForSeconds(5f);
        }
    }

    void EnableButton()
    {
        // Returns early when the state is already enabled, so the poll does not reassign it every
        // tick.
        if (m_enabled) return;

        btn.isEnabled = true;
        m_enabled = true;
    }

    void DisableButton()
    {
        if (!m_enabled) return;

        btn.isEnabled = false;
        m_enabled = false;
    }
}
