/*
 * Shakes a camera transform around the local position captured in OnEnable, with shake as the
 * remaining time and shakeAmount as the offset radius. The public methods only raise or set these
 * two values, and LateUpdate applies and decays them each frame. The static instance points to the
 * last CamShaker to run Awake.
 */
using UnityEngine;

public class CamShaker : MonoBehaviour
{
    public static CamShaker instance;
    public Transform camTransform;
    public float shake;
    
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;
    
    
    Vector3 originalPos;
 
    void Awake()
    {
        instance = this;
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }
 
    void OnEnable()
    {
        originalPos = camTransform.localPosition;
    }
 
    void LateUpdate()
    {
        if (shake > 0)
        {
            // Each frame the position is rebuilt from originalPos, so offsets never accumulate;
            // shake 0.1 with decreaseFactor 1 lasts about 0.1 seconds.
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
            shake -= Time.deltaTime * decreaseFactor;
            if (shake <= 0)
                camTransform.localPosition = originalPos;
            if (shakeAmount > 0)
                {
                    // The radius shrinks by 0.3 per second and is set to zero on a later frame
                    // once it is no longer positive.
                    shakeAmount -= Time.deltaTime * 0.3f;
                    
                }
            else
                {
                    shakeAmount = 0f;
                }
              
        }
        else
        {
            shake = 0f;
        }
    }
    
    
    public void Shake(float magnitude, float duration)
    {
        
        // Only values below these minimums are raised, so a stronger shake that is already running
        // is kept.
        if (shake < 0.1f) {
            shake = 0.1f;
        }
        
        if (shakeAmount < 0.2f) {
            shakeAmount = 0.2f;
        }
    }
    
    public void HitShake()
    {
        
        if (shake < 0.1f) {
            shake = 0.1f;
        }
        
        if (shakeAmount < 0.2f) {
            shakeAmount = 0.2f;
        }
    }
    
     public void ShakeWithParam(float magnitude, float duration)
    {
        if (shake < magnitude) {
            shake = magnitude;
        }
        
        if (shakeAmount < duration) {
            shakeAmount = duration;
        }
    }
    
    /// <summary>
    /// Unlike the other entry points, this adds to the remaining time and overwrites the radius
    /// even with a smaller value.
    /// </summary>
    public void EarthQuake(float magnitude, float duration) {
        shake += duration;
        
        shakeAmount = magnitude;
    }
    
    public void ResetShake() {
        shake = 0;
        shakeAmount = 0;
    }
}
