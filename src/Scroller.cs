using UnityEngine;

public class Scroller : MonoBehaviour
{
    public float tileSizeZ = 1f;
    private Vector3 startPosition;
    public float scrollSpeed = 0;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Repeat wraps the offset into [0, tileSizeZ): speed 0.5, tile 1 and 3 s give 0.5.
        float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeZ);
        transform.position = startPosition + Vector3.up * newPosition;
    }
}
