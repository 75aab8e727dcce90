/*
 * Static cursor-switching entry points; both return immediately and do nothing else.
 */
using UnityEngine;

public class CursorManager : MonoBehaviour
{
	public static void changeCursorToHand()
	{
		return;
	}

	public static void changeCursorToArrow()
	{
		return;
	}
}
