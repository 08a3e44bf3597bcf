/*
 * Decides each frame what the interact and use inputs do with the interactible in reach. Trigger
 * colliders set that target on enter. It is cleared on exit, when it is eaten, or after a
 * trigger-activated interaction. Bird.Init calls Init, which caches the layers and binds the food
 * event. With a target, ON_TRIGGER objects fire at once. ON_INPUT objects are picked up on an
 * interact press, or the carried item is dropped instead. The use trigger drives start, continue
 * and stop calls on the carried object. With no target, an interact press sings. Entering a
 * boundary fades the screen and turns the bird back after half a second.
 */
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractionHandler : MonoBehaviour
{
    [SerializeField] private Bird m_bird = null;

    [Header("Interaction")]
    [SerializeField][Range(0, 5)] private float m_dropTime = 1;
    [SerializeField][Range(0, 100)] private float m_strenght = 1;

    private float m_dropTimer = 0;
    private Interactible m_interactedObject = null;
    private bool m_buttonDown = false;
    /// <summary>
    /// True between a carried item's OnStartUsage and its OnStopUsage, so the start call happens
    /// once per use.
    /// </summary>
    private bool m_isUsingItem = false;
    private LayerManager m_layers;

    #region Public properties

    public float Strenght { get => m_strenght; set => m_strenght = value; }
    public float InteractTimeRatio => m_dropTimer/ m_dropTime;
    public Interactible InteractedObject => m_interactedObject;
    public bool InteractionAvailable => m_interactedObject != null;

    public void Init()
    {
        m_layers = m_bird.GameManager.LayerManager;
        this.BindUntilDestroy<Interactible>("FoodEaten", OnFoodEaten);
    }

    #endregion

    #region Unity methods

    private void Update()
    {
        if (m_interactedObject != null)
        {
            // Trigger-activated objects interact as soon as they are in reach, and the target is
            // cleared right away so they fire once.
            if (m_interactedObject.ActivationType == ActivationType.ON_TRIGGER)
            {
                m_interactedObject.Interact(m_bird, m_bird.AttachPoint);
                OnInteractionLost();
                return;
            }

            if (m_bird.InteractPressed && m_interactedObject.ActivationType == ActivationType.ON_INPUT)
            {
                // With an empty beak the press picks up; the return skips the usage checks on the
                // pickup frame.
                if (m_bird.CarriedObject == null)
                {
                    m_bird.Interact(m_interactedObject);
                    m_buttonDown = true;
                    return;
                }
                else
                {
                    Drop();
                }
            }
            // First trigger frame starts usage, later frames continue it, and the first frame
            // without the trigger while still carrying stops it.
            if(m_bird.IsUsingItem && !m_isUsingItem)
            {
                m_isUsingItem = true;
                m_bird.CarriedObject.OnStartUsage();
            }
            else if (m_bird.IsUsingItem && m_isUsingItem)
            {
                m_bird.CarriedObject.OnUsage();
            }
            else if(m_isUsingItem && !m_bird.IsUsingItem && m_bird.CarriedObject != null)
            {
                m_isUsingItem = false;
                m_bird.CarriedObject.OnStopUsage();
            }
        }
        else if (m_bird.InteractPressed)
        {
            Sing();
        }
    }

    #endregion

    #region Private methods

    private void OnTriggerEnter(Collider other)
    {
        // A new target is only accepted while nothing is carried.
        if (m_layers.Interaction.Contains(other.gameObject.layer) && m_bird.CarriedObject == null)
        {
            Interactible interactable = other.gameObject.GetComponentInParent<Interactible>();
            // Objects that are not allowed or are already carried never become the target.
            if (interactable == null || !interactable.IsAllowed || interactable.IsCarried)
                return;
            m_interactedObject = interactable;
            // The availability prompt is only shown while grounded.
            if (m_bird.IsOnGround)
                m_bird.View.OnInteractionAvailable(true);
        }
        else if (m_layers.Boundary.Contains(other.gameObject.layer))
        {
            UnibusEvent.Unibus.Dispatch("Fade", new float[4] { 1, 0.5f,0, 1 });
            // Boundary triggers turn the bird around after a delay.
            StartCoroutine(RedirectBird(other.transform.forward));
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Only the object in reach leaving clears it; other interactibles may leave around it.
        if (m_layers.Interaction.Contains(other.gameObject.layer) && m_bird.CarriedObject == null
            && other.gameObject.GetComponentInParent<Interactible>() == m_interactedObject)
        {
            OnInteractionLost();          
        }
    }

    public void OnInteractionLost()
    {
        m_interactedObject = null;
        // Clears the target and hides the availability prompt together.
        m_bird.View.OnInteractionAvailable(false);
    }

    private void Drop()
    {
        // An item dropped while used ends its usage first, as its stop phase needs it carried.
        if (m_isUsingItem)
        {
            m_isUsingItem = false;
            m_bird.CarriedObject.OnStopUsage();
        }
        m_bird.View.OnDrop();
        m_bird.CarriedObject.OnDrop(m_bird);
    }

    private IEnumerator RedirectBird(Vector3 vector)
    {
        yield return new WaitForSeconds(0.5f);
        // Faces the bird along the boundary's forward, then sets velocity opposite to it at 75% of
        // the current forward speed, so a speed of 20 becomes 15.
        m_bird.RotationMovement.AlignForwardToVector(vector);
        m_bird.Rigidbody.velocity = -vector * m_bird.Speed * 0.75f;
    }

    private void Sing()
    {
        m_bird.View.Animator.SetTrigger("Sing");

        // Above 0.1 forward speed the "coui" clip of the wing flap pack plays; otherwise the sing
        // pack plays.
        if (m_bird.Speed > 0.1f)
        {
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_bird.WingFlapSound, "coui", m_bird.Transform.position));
        }
        else
        {
            UnibusEvent.Unibus.Dispatch("PlaySound", new SoundData(m_bird.SingSoundpack, m_bird.Transform.position));
        }
    }

    private void OnFoodEaten(Interactible interactible)
    {
        // An eaten target is dropped so the handler stops pointing at it.
        if (interactible != null && interactible == m_interactedObject) OnInteractionLost();
    }

    #endregion
}
