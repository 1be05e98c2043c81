// Stand-in for NGUI's TypewriterEffect: reveals its UILabel's text at charsPerSecond over the host's frames, then fires onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    UILabel mLabel;
    string mFullText = "";
    int mOffset;
    float mBudget;
    bool mActive;
    bool mReset = true;

    void OnEnable()
    {
        mReset = true;
        mActive = true;
    }

    void Update()
    {
        if (mActive) Step(Time.unscaledDeltaTime);
    }

    public void ResetToBeginning()
    {
        mReset = true;
        mActive = true;
        Step(0f);
    }

    public void Finish()
    {
        if (!mActive) return;
        if (mReset) Step(0f);
        if (!mActive) return;
        mOffset = mFullText.Length;
        Step(0f);
    }

    void Step(float dt)
    {
        if (mReset)
        {
            mReset = false;
            mLabel = GetComponent<UILabel>();
            mFullText = mLabel.text;
            mOffset = 0;
            mBudget = 1f;
        }
        if (string.IsNullOrEmpty(mFullText)) return;
        mBudget += dt * charsPerSecond;
        // Every character costs the same time here and appears at once; NGUI's effect can add
        // delayOnPeriod and delayOnNewLine pauses and fade characters in.
        while (mBudget >= 1f && mOffset < mFullText.Length)
        {
            // Markup such as [ffcc00] or [-] is revealed whole and costs no time.
            while (mOffset < mFullText.Length && mFullText[mOffset] == '[')
            {
                int end = mFullText.IndexOf(']', mOffset);
                if (end < 0 || end - mOffset > 9) break;
                mOffset = end + 1;
            }
            if (mOffset < mFullText.Length)
            {
                mOffset++;
                mBudget -= 1f;
            }
        }
        if (mOffset >= mFullText.Length)
        {
            mLabel.text = mFullText;
            mActive = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            mLabel.text = mFullText.Substring(0, mOffset);
        }
    }
}
