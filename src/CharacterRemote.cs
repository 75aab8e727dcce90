/*
 * A component with empty Start and Update, so it adds no behaviour at runtime.
 */
using UnityEngine;

public class CharacterRemote : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
