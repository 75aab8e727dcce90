/*
 * Holds a public color on the component and does nothing at runtime.
 */
using UnityEngine;

public class BucketPrefab : MonoBehaviour
{
    public Color color;

    void Start()
    {

    }

    void Update()
    {

    }
}
