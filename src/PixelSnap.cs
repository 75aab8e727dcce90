using System;
using UnityEngine;

/// <summary>
/// Moves the object onto the screen pixel grid just before each render and puts it back afterwards,
/// so gameplay code always sees the unsnapped position.
/// </summary>
public class PixelSnap : MonoBehaviour
{
    private Sprite sprite;
    private Vector3 actualPosition;
    private bool shouldRestorePosition;

    //keeps the sprite of the renderer, if any
    private void Start()
    {
        var sr = this.GetComponent<SpriteRenderer>();

        if (sr != null)
        {
            sprite = sr.sprite;
        }
        else
        {
            sprite = null;
        }
    }

    //modifies position to snap sprite pixels on rendering
    private void OnWillRenderObject()
    {
        var cam = Camera.current;

        if (!cam)
            return;

        PixelPerfectCamera pc = cam.GetComponent<PixelPerfectCamera>();

        // Snapping only happens when the rendering camera has a PixelPerfectCamera with retroSnap
        // set; any other camera draws the object where it is.
        bool retroMode = (pc != null) && pc.retroSnap;

        if (!retroMode)
        {
            return;
        }

        // The real position is saved before moving, so OnRenderObject can restore it.
        shouldRestorePosition = true;
        actualPosition = this.transform.position;

        //pixels to units
        //this is the orthographic size of the camera
        float h = cam.pixelHeight;
        var cameraOrthoSize = cam.orthographicSize;

        // World units per screen pixel: ortho size 5 at 1080 pixels high gives 10/1080 ≈ 0.00926,
        // so pixelsPerUnit is 108.
        var pixelratio = 2 * cameraOrthoSize / h;
        var pixelsPerUnit = 1f / pixelratio;

        //base pos
        var cameraPos = cam.transform.position.xy();
        var objPos = actualPosition.xy();
        var objToCam = objPos - cameraPos;

        var cameraBias = new Vector2(0f, 0f);
        // With an odd pixel count the camera centre falls mid-pixel, so the grid is shifted by
        // half a pixel.
        cameraBias.x = ((cam.pixelWidth % 2) == 0) ? 0f : 0.5f;
        cameraBias.y = ((cam.pixelHeight % 2) == 0) ? 0f : 0.5f;

        var spritePivotFractPosition = new Vector2(0f, 0f);
        var spriteBias = new Vector2(0f, 0f);
        if (sprite != null)
        {
            //finding part of pivot position
            var spritePivot = sprite.pivot;

            var spritePivotWholePosition = new Vector2(
                Mathf.Floor(sprite.pivot.x),
                Mathf.Floor(sprite.pivot.y));
            // Only the fractional part of the pivot matters; a pivot of 16.5 gives 0.5.
            var spritePivotPosition = spritePivot - spritePivotWholePosition;

            if (retroMode)
            {
                spritePivotFractPosition = spritePivotPosition ;
            }
            else
            {
                //ratio
                var spriteRatio = pixelsPerUnit / sprite.pixelsPerUnit;
                // In pixels
                spritePivotPosition *= spriteRatio;

                // Object's pivot point is at fractional pixel position

                // truncating spritePivotPosition to fraction of pixel
                spritePivotFractPosition = spritePivotPosition - new Vector2(
                    Mathf.Floor(spritePivotPosition.x),
                    Mathf.Floor(spritePivotPosition.y));

                // biasing position for pivot disparity
                spriteBias = spritePivotPosition - spritePivotFractPosition;
            }
        }

        if (retroMode)
        {
            //retro mode

            var desiredPixelWidth = pc.assetsPixelsPerUnit;
            var shotPixelWidth = 1f / desiredPixelWidth;
            var zoom = pixelsPerUnit / desiredPixelWidth;
            // The bias is in screen pixels and is converted to asset pixels: 108 screen over 18
            // asset pixels per unit is zoom 6, so 0.5 becomes about 0.083.
            cameraBias.x /= zoom;
            cameraBias.y /= zoom;

            // Position is accurate to a whole pixel.
            objToCam.x = (Mathf.Round(objToCam.x / shotPixelWidth - cameraBias.x - spritePivotFractPosition.x)
                        + cameraBias.x + spritePivotFractPosition.x) * shotPixelWidth;
            // Position is accurate to half a pixel.
            objToCam.y = (Mathf.Round(objToCam.y / shotPixelWidth - cameraBias.y - spritePivotFractPosition.y)
                        + cameraBias.y + spritePivotFractPosition.y) * shotPixelWidth;
        }
        else
        {
            // Position is accurate to a whole pixel.
            objToCam.x = (Mathf.Round(objToCam.x / pixelratio - cameraBias.x - spritePivotFractPosition.x)
                        + cameraBias.x + spritePivotFractPosition.x + spriteBias.x) * pixelratio;
            // Position is accurate to half a pixel.
            objToCam.y = (Mathf.Round(objToCam.y / pixelratio - cameraBias.y - spritePivotFractPosition.y)
                        + cameraBias.y + spritePivotFractPosition.y + spriteBias.y) * pixelratio;
        }

        var snappedPosition = objToCam + cameraPos;
        // Depth is kept so the sorting order is unchanged.
        this.transform.position = new Vector3(snappedPosition.x, snappedPosition.y, actualPosition.z);
    }

    // Resets position after render calls are finished to let sprite renderer
    // draw it using real position
    private void OnRenderObject()
    {
        // Restores only after a snap, and clears the flag so a later render without a snap cannot
        // overwrite the position.
        if (shouldRestorePosition)
        {
            shouldRestorePosition = false;
            this.transform.position = actualPosition;
        }
    }
}
