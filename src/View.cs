/*
 * Drives the bird's Animator from gameplay calls. Paired methods set and clear a bool parameter,
 * so the state holds until its partner is called. Single calls fire triggers, which the Animator
 * consumes once.
 */
using UnityEngine;

/// <summary>
/// The bird's looks: states are animator bools, one-shots are triggers.
/// </summary>
public class View : MonoBehaviour
{
    [SerializeField] private Animator m_animator;

    /// <summary>
    /// These strings must match the controller's parameter names exactly, or Unity only logs a
    /// warning and the call has no effect.
    /// </summary>
    private const string m_flying = "Flying";
    private const string m_wingFlap = "WingFlap";
    private const string m_hit = "Hit";
    private const string m_pickUp = "PickUp";
    private const string m_drop = "Drop";
    private const string m_fire = "Fire";
    private const string m_menu = "Menu";
    private const string m_interactionAvailable = "InteractionAvailable";

    public Animator Animator => m_animator;

    public void OnTakeOff()
    {
        m_animator.SetBool(m_flying, true);
    }

    public void OnLand()
    {
        m_animator.SetBool(m_flying, false);
    }

    public void OnWingFlapPressed()
    {
        m_animator.SetBool(m_wingFlap, true);
    }

    public void OnWingFlapReleased()
    {
        m_animator.SetBool(m_wingFlap, false);
    }

    public void OnHit()
    {
        m_animator.SetTrigger(m_hit);
    }

    public void OnPickUp()
    {
        m_animator.SetTrigger(m_pickUp);
    }

    public void OnDrop()
    {
        m_animator.SetTrigger(m_drop);
    }

    public void Fire()
    {
        m_animator.SetTrigger(m_fire);
    }

    public void OnMenu(bool isOpen)
    {
        // Unlike the paired methods above, one call both opens and closes, depending on the
        // argument.
        m_animator.SetBool(m_menu, isOpen);
    }

    public void OnInteractionAvailable(bool available)
    {
        m_animator.SetBool(m_interactionAvailable, available);
    }
}
