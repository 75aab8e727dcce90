/*
 * A map gift the local character can open when close. Update then shows its canvas and button and
 * registers TryOpenGift on the shared touch button, and the E key or a click opens it. Opening
 * sends RoomServerPrefab's interaction message, while guests get the restricted flow instead. Two
 * seconds after Start the gift's physics body stops being simulated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PrefabInteractiveGiftMap : RoomServerPrefab
{
    private bool IsGrounded;
    private bool isAvailable = false;

    public GameObject goCanvas;
    public GameObject goButtonGet;

    void Start()
    {
        StartCoroutine(IEStartCheckingIsGrounded());
        // The keyboard path also ends here, because E invokes this listener.
        goButtonGet.GetComponent<Button>().onClick.AddListener(() => { TryOpenGift(); });
    }

    private void Awake()
    {
        isAvailable = true;
    }

    void Update()
    {
        if(isMyCharacterNearBy())
        {
            if(isAvailable)
            {
                ButtonTouchMainAction.Instance?.SetActionAndShow(TryOpenGift);
                goCanvas.SetActive(true);
                goButtonGet.SetActive(true);

                // E is ignored while a text field has focus, so typing cannot open the gift.
                if (!CanvasInterface.IsSelectedInWritableArea() && Input.GetKeyDown(KeyCode.E))
                {
                    goButtonGet.GetComponent<Button>().onClick.Invoke();
                }
            } else
            {
                HideMyTouchAction();
                goCanvas.SetActive(false);
                goButtonGet.SetActive(false);
            }
        } else
        {
            HideMyTouchAction(); // another gift's action stays
            goCanvas.SetActive(false);
            goButtonGet.SetActive(false);
        }
    }

    bool TryOpenGift()
    {
        if (isAvailable)
        {
            if (!Engine.Main.IsMyPlayerGuestAndTriggerRestrictedFlowIfTrue())
            {
                MyCharacterInteracts();
                return true;
            }
            // Reached only by guests, after their restricted flow has run.
            Engine.Main.FocusGameView();
        }

        return false;
    }

    void FixedUpdate()
    {
    }

    void OnDestroy()
    {
        // The touch button hides when the gift it points at goes.
        HideMyTouchAction();
    }

    /// <summary>Hides the touch button unless it holds another gift's action.</summary>
    void HideMyTouchAction()
    {
        // The cast builds a new delegate, but delegate equality compares target and method, so it
        // matches only the delegate this instance registered in Update.
        if (ButtonTouchMainAction.Instance && (ButtonTouchMainAction.Instance.onTouchFunction == null || ButtonTouchMainAction.Instance.onTouchFunction == (System.Func<bool>)TryOpenGift))
        {
            ButtonTouchMainAction.Instance.Hide();
        }
    }


    IEnumerator IEStartCheckingIsGrounded()
    {
        yield return new WaitForSeconds(2);
        // This stops simulating the first Rigidbody2D on this object or its children and freezes
        // it in place. Such a body must exist.
        GetComponentInChildren<Rigidbody2D>().simulated = false;
    }
}
