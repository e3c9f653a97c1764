using UnityEngine;

/**
 * GameObject destroy
 */
public class EL_CommonAnimationEvents : MonoBehaviour
{
    /// <summary>
    /// Intended as an animation event target, so a clip can remove its own object when it ends.
    /// </summary>
    private void Destroy()
    {
        // remove the animation object
        Object.Destroy(gameObject);
    }
}
