/*
 * A map chest whose availability drives its animator, its particles and the nearby action button.
 * It starts unavailable. Opening sends a CTSOpenChest message for non-guests.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class InteractivePublicChest : MonoBehaviour
{
    public string StringId;

    private bool isAvailable = false;

    public GameObject particles;

    private GameObject goUIMapElementActionButton;

    private void Awake()
    {
        // Running SetAvailability here already touches particles, so it must be assigned with a
        // ParticleSystem before Awake.
        SetAvailability(false);
    }

    void Start()
    {

    }

    bool TryOpenBox()
    {
        if(isAvailable)
        {
            if (!Engine.Main.IsMyPlayerGuestAndTriggerRestrictedFlowIfTrue())
            {
                Engine.Main.SendClass(new CTSOpenChest() {});
            }
            Engine.Main.FocusGameView();
        }
        
        // Returns true even when nothing was sent, whether the chest is unavailable or the player
        // is a guest.
        return true;
    }

    void Update()
    {
        Engine.DisplayActionButtonIfNearby(gameObject, transform, 0.5f, isAvailable, TryOpenBox);
    }

    internal void SetAvailability(bool isPublicChestAvailable)
    {
        this.isAvailable = isPublicChestAvailable;
        GetComponent<Animator>().SetBool("isOpened", !isAvailable);
        if(isAvailable)
        {
            particles.GetComponent<ParticleSystem>().Play();
        }
        else
        {
            particles.GetComponent<ParticleSystem>().Stop();
        }

        // Refreshes the action button at once rather than waiting for the next Update.
        Engine.DisplayActionButtonIfNearby(gameObject, transform, 0.5f, isAvailable, TryOpenBox);
    }
}
