/*
 * Drives a skill button that stores up to three charges. Update counts remainingTime down and adds
 * a charge each time it runs out. Use and ResetCdUse spend all charges, and Init sets the cooldown
 * that the other methods reuse.
 */
using UnityEngine;

public class SkillButtonEdna : MonoBehaviour
{
    public int level;
    public GameObject readyFx;
    public GameObject maxFx;

    Collider button;
    UISprite sprite;
    UISprite icon;
    UILabel label;
    float cooldown;
    float fullCooldown;
    public float remainingTime;

	// Use this for initialization
	void Start () 
	{
        button = GetComponent<Collider>();
        icon = transform.FindChild("cooldown").GetComponent<UISprite>();
        sprite = transform.FindChild("charge").GetComponent<UISprite>();
        label = sprite.transform.FindChild("level").GetComponent<UILabel>();
        sprite.fillAmount = 0f;
        label.text = level.ToString();
    }
	
	// Update is called once per frame
	void Update () 
	{
        if(level == 3) { return; }
        
        // Time passes at 0.83 of Time.deltaTime, so a 10 second cooldown fills one charge in about
        // 12 seconds.
        remainingTime -= Time.deltaTime * 0.83f;
        if(level == 0)
        {
            icon.fillAmount = remainingTime / cooldown;
        }
        sprite.fillAmount = 1f - remainingTime / cooldown;

        if(remainingTime <= 0)
        {
            level += 1;
            label.text = level.ToString();
            // Restoring fullCooldown here undoes the short 0.5 cooldown set by ResetCdUse after a
            // single charge.
            remainingTime = cooldown = fullCooldown;
            button.enabled = true;
            icon.color = Color.clear;
            if (readyFx) readyFx.SetActive(true);
            if(level == 3 && maxFx)
            {
                maxFx.SetActive(true);
            }
        }
	}

    public void Use()
    {
        level = 0;
        // Charges drop to zero whatever the current level, and the wait restarts from the full
        // cooldown.
        remainingTime = cooldown;
        label.text = level.ToString();
        button.enabled = false;
        icon.color = new Color(0f, 0f, 0f, 0.7f);
        if(maxFx)
        {
            maxFx.SetActive(false);
        }
    }

    public void ResetCdUse ()
    {
        level = 0;
        cooldown = remainingTime = 0.5f;
        label.text = level.ToString();
        button.enabled = false;
        icon.color = new Color(0f, 0f, 0f, 0.7f);
        if (maxFx)
        {
            maxFx.SetActive(false);
        }
    }

    public void Init(float time)
    {
        level = 1;
        label.text = level.ToString();
        button.enabled = true;
        fullCooldown = cooldown = remainingTime = time;
        sprite.fillAmount = 0f;
    }

    public void Refresh()
    {
        if(level > 0)
        {
            return;
        }
        // A tiny remainder makes the next Update grant a charge at once; while any charge remains,
        // this does nothing.
        remainingTime = 0.01f;
    }

    public bool IsReady()
    {
        return level > 0;
    }
}
