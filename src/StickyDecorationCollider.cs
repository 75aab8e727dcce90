using UnityEngine;

/// <summary>
/// Represents collider areas where elements can stick/snap for decoration placement.
/// </summary>
public class StickyDecorationCollider : MonoBehaviour
{
    // Static method to check if any StickyDecorationCollider exists in the scene
    public static bool HasAnyStickyDecorationCollider()
    {
        // FindObjectsByType includes only active instances, so this is false while every snap area
        // is disabled.
        var colliders = GameObject.FindObjectsByType<StickyDecorationCollider>();
        return colliders != null && colliders.Length > 0;
    }

    // Static method to show/hide the mesh renderer of all StickyDecorationColliders
    public static void ShowAllStickyDecorationColliders(bool isShown = true)
    {
        // Each snap area is expected to have a MeshRenderer on itself or a child; Start hides it
        // and this call toggles it.
        var colliders = GameObject.FindObjectsByType<StickyDecorationCollider>();
        foreach (var collider in colliders)
        {
            var meshRenderer = collider.gameObject.GetComponentInChildren<MeshRenderer>();
            meshRenderer.enabled = isShown;
        }
    }

    // Static method to get the StickyDecorationCollider closest to a position
    public static StickyDecorationCollider GetStickyDecorationColliderCloserTo(float x, float y)
    {
        Vector2 position = new Vector2(x, y);
        var colliders = GameObject.FindObjectsByType<StickyDecorationCollider>();
        StickyDecorationCollider closestCollider = null;
        float closestDistance = float.MaxValue;

        foreach (var collider in colliders)
        {
            // Distance is measured to the nudged inner point, so an outside position scores about
            // 0.1 more than its distance to the edge.
            Vector2 closestPoint = GetClosestPointInsideCollider(collider, position);
            float distance = Vector2.Distance(position, closestPoint);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestCollider = collider;
            }
        }

        return closestCollider;
    }

    // Static method to get the closest point inside any StickyDecorationCollider
    public static Vector2 GetClosestPointInsideAnyCollider(Vector2 position)
    {
        var colliders = GameObject.FindObjectsByType<StickyDecorationCollider>();
        // With no snap areas the input position comes back unchanged.
        Vector2 closestPoint = position;
        float closestDistance = float.MaxValue;

        foreach (var collider in colliders)
        {
            Vector2 pointInside = GetClosestPointInsideCollider(collider, position);
            float distance = Vector2.Distance(position, pointInside);

            if (distance < closestDistance)
            {
                closestDistance = distance;
                closestPoint = pointInside;
            }
        }

        return closestPoint;
    }

    // Static method to get the closest point inside a collider
    public static Vector2 GetClosestPointInsideCollider(StickyDecorationCollider collider, Vector2 position)
    {
        // Fallbacks: with no collider the position is returned as is; with no Collider2D the
        // object's own position is used.
        if (collider == null)
            return position;

        Collider2D col2D = collider.GetComponent<Collider2D>();
        if (col2D == null)
            return collider.transform.position;

        // If position is already inside the collider, return it
        if (col2D.OverlapPoint(position))
        {
            return position;
        }

        // Otherwise, find the closest point on the collider's edge
        Vector2 closestPointOnEdge = col2D.ClosestPoint(position);

        // Push that point slightly inward towards the collider's center
        Vector2 colliderCenter = col2D.bounds.center;
        // Example: edge point (2,0) with the bounds centre at (0,0) gives direction (-1,0) and an
        // inner point of (1.9,0). If the edge point sits on the centre, normalized yields zero and
        // the edge point is kept.
        Vector2 directionToCenter = (colliderCenter - closestPointOnEdge).normalized;
        Vector2 pointInside = closestPointOnEdge + directionToCenter * 0.1f; // Push a small amount inward

        // Make sure the point is actually inside
        if (!col2D.OverlapPoint(pointInside))
        {
            // The bounds centre is the fallback when the nudge does not land inside.
            pointInside = colliderCenter;
        }

        return pointInside;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Snap areas start hidden and are only shown through ShowAllStickyDecorationColliders.
        MeshRenderer meshRenderer   = gameObject.GetComponentInChildren<MeshRenderer>();
        meshRenderer.enabled        = false;
    }

    void Update()
    {
    }
}
