/*
 * Drives a foldout's open and closed animation from a Toggle: on enable it snaps the Animator to
 * the toggle's current state, then passes each toggle change to the Animator's Open flag and to
 * onToggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FoldoutView : MonoBehaviour
{
    public Action<bool> onToggle;

    public Toggle toggle;
    public Animator animator;

    public bool isOn => toggle.isOn;

    /// <summary>
    /// Unity calls Reset in the editor when the component is added or reset, filling both
    /// references from the same object.
    /// </summary>
    private void Reset()
    {
        animator = GetComponent<Animator>();
        toggle = GetComponent<Toggle>();
    }

    private void OnEnable()
    {
        animator.SetBool("Open", toggle.isOn);
        if (toggle.isOn)
        {
            // The near-instant crossfade skips the transition, so a re-enabled foldout shows its
            // state at once.
            animator.CrossFade("Open", 0.01f);
        }
        else
        {
            animator.CrossFade("Closed", 0.01f);
        }
        toggle.onValueChanged.AddListener(OnToggle);
    }

    private void OnDisable()
    {
        toggle.onValueChanged.RemoveListener(OnToggle);
    }

    private void OnToggle(bool isOpen)
    {
        animator.SetBool("Open", isOpen);
        onToggle?.Invoke(isOpen);
    }
}
