using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class ShortcutManager : MonoBehaviour
{
    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
		
    }

    public static void ListenForShortcutOnClick(GameObject goExternalGameObjectButton, KeyCode keyCodeShortcut) // Actuellement, ShortCutManager enclenche des boutons qui appel Ui.ListenForShortcutOnClick 
    {
	    if (CanvasInterface.IsSelectedInWritableArea() == false)
	    {
		    if (goExternalGameObjectButton && goExternalGameObjectButton.activeSelf && Input.GetKeyDown(keyCodeShortcut))
		    {
			    goExternalGameObjectButton.GetComponentInChildren<Button>().onClick.Invoke();
		    }
	    }
    }


    // s'il existe un TooltipSourceHandler dans le scene active qui contient le shortcut key pressee, activer le component TooltipSourceHandler.onClickSimulation
    internal static void ListenForShortcutTooltipSourceHandler()
    {
	    TooltipSourceHandler[] allTooltipSourceHandlers = Object.FindObjectsByType<TooltipSourceHandler>();
	    if (CanvasInterface.IsSelectedInWritableArea() == false)
	    {
		    foreach (TooltipSourceHandler tooltipSourceHandler in allTooltipSourceHandlers)
		    {
			    if (tooltipSourceHandler.gameObject && tooltipSourceHandler.gameObject.activeSelf == true && Input.GetKeyDown(tooltipSourceHandler.keyCodeShortcut))
			    {
				    tooltipSourceHandler.gameObject.GetComponentInChildren<Button>().onClick.Invoke();
			    }
		    }
	    }
    }
}
