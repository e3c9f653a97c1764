using UnityEngine;

/// <summary>
/// One shot se.
/// </summary>
public class OneShotSE : MonoBehaviour 
{
    public AudioClip SE;

    float mLength;
    float mSeconds;

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        mLength = SE.length;
        mSeconds = 0.0f;

        audio.PlayOneShot(SE);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // The check runs before the time is added, so destruction happens one frame after the
        // length is reached.
        if (mSeconds >= mLength)
        {
            GameObject.Destroy(this.gameObject);
        }
        mSeconds += Time.deltaTime;
    }	
}
