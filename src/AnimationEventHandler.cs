/*
 * Hides this GameObject when an animation event calls OnAnimationFinish, provided the object has
 * an Animator.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// eventNum is not read, so every event number has the same effect.
    /// </summary>
    public void OnAnimationFinish(int eventNum)
    {
        if (animator != null)
        {
            animator.gameObject.SetActive(false);
        }
    }
}
