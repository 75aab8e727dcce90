using UnityEngine;

public class Camera2DMaxAreaView : MonoBehaviour
{
    private float minX, maxX;
    private float minY, maxY;

    //prev values
    private int camWidth;
    private int camHeight;

    private float RATIO_X_MOVEMENT_PARALIX = 0.06f;
    private float RATIO_Y_MOVEMENT_PARALIX = 0.05f;

    float maxPixelWidthMap = 1920;
    float maxPixelHeightMap = 1080;

    private float mapX = CommonSettings.MAP_X_SIZE_FLOAT;
    private float mapY = CommonSettings.MAP_Y_SIZE_FLOAT;

    private float prevSize;
    void Start()
    {
        camWidth = Camera.main.pixelWidth;
        camHeight = Camera.main.pixelHeight;
        Debug.Log("Camera resolution: " + camWidth + "x" + camHeight);
        Calibrate();
    }

    /// <summary>
    /// Useful when Resizing window
    /// </summary>
    public void Calibrate()
    {
        //1. Get camera dimentions in world coords
        float camSizeY = Camera.main.orthographicSize;
        // Half-width equals half-height times the aspect ratio. Example: size 5 at 1920x1080 gives
        // about 8.89.
        float camSizeX = (camSizeY * Screen.width) / Screen.height;

        //2. Calculate camera clamping values
        minX = (camSizeX - mapX / 2);
        // The camera centre may move only until a view edge meets a map edge. If the map is
        // narrower than the view, minX is greater than maxX.
        maxX = (mapX / 2 - camSizeX);

        minY = (camSizeY - mapY / 2);
        maxY = (mapY / 2 - camSizeY);
    }


    public void ForceClampCameraPosition(bool smoothClamp = true)
    {
        Calibrate();
        if (smoothClamp == true)
        {
            ClampCameraPositionSmooth();
        }
        else
        {
            ClampCameraPosition();
        }
    }

    void ClampCameraPosition()
    {
        float PIXEL_PER_UNIT = 100;
        float ControlledObjectPPU = GetComponent<PixelPerfectCamera>().assetsPixelsPerUnit;
        // Converts the map's reference pixels to the assets' PPU. Example: PPU 100 gives ratio 1,
        // so 1920 is compared to the native width.
        float RATIO_PPU = ControlledObjectPPU / PIXEL_PER_UNIT;

        //Even if the camera is not moving it must be clamped in the case it is covering more than the map (that is the case when window is resized and map is bigger than environment).
        Vector3 v3 = transform.position;

        // If the map is smaller than the native resolution on this axis, the camera is centred at
        // 0 on that axis instead of clamped.
        if (maxPixelWidthMap * RATIO_PPU < GetComponent<PixelPerfectCamera>().nativeAssetResolution.x)
        {
            v3.x = 0;
        }
        else
        {
            v3.x = Mathf.Clamp(v3.x, minX, maxX);
        }

        if (maxPixelHeightMap * RATIO_PPU < GetComponent<PixelPerfectCamera>().nativeAssetResolution.y)
        {
            v3.y = 0;
        }
        else
        {
            v3.y = Mathf.Clamp(v3.y, minY, maxY);
        }



        transform.position = v3;
    }

    void ClampCameraPositionSmooth()
    {
        float PIXEL_PER_UNIT = 100;
        float ControlledObjectPPU = GetComponent<PixelPerfectCamera>().assetsPixelsPerUnit;
        float RATIO_PPU = ControlledObjectPPU / PIXEL_PER_UNIT;

        //Even if the camera is not moving it must be clamped in the case it is covering more than the map (that is the case when window is resized and map is bigger than environment).
        Vector3 pos = transform.position;
        Vector3 v3 = pos;

        if (maxPixelWidthMap * RATIO_PPU < GetComponent<PixelPerfectCamera>().nativeAssetResolution.x)
        {
            v3.x = 0;
        }
        else
        {
            float clampedX = Mathf.Clamp(pos.x, minX, maxX);
            // Vérifier si on est proche de la zone où le clamp devrait s'appliquer
            if (pos.x < minX || pos.x > maxX)
            {
                // Appliquer Lerp seulement si on est à moins de 0.1 unités de la limite
                float distToLimit = (pos.x < minX) ? (minX - pos.x) : (pos.x - maxX);
                // Each call covers only part of the gap, so repeated calls converge on the bound.
                // Example: 1 unit past maxX with 0.6 leaves 0.4 past.
                float lerpSpeed = distToLimit < 0.1f ? 0.9f : 0.6f; // Vitesse plus rapide si proche
                v3.x = Mathf.Lerp(pos.x, clampedX, lerpSpeed);
            }
            else
            {
                v3.x = pos.x;
            }
        }

        if (maxPixelHeightMap * RATIO_PPU < GetComponent<PixelPerfectCamera>().nativeAssetResolution.y)
        {
            v3.y = 0;
        }
        else
        {
            float clampedY = Mathf.Clamp(pos.y, minY, maxY);
            // Vérifier si on est proche de la zone où le clamp devrait s'appliquer
            if (pos.y < minY || pos.y > maxY)
            {
                // Appliquer Lerp seulement si on est à moins de 0.1 unités de la limite
                float distToLimit = (pos.y < minY) ? (minY - pos.y) : (pos.y - maxY);
                float lerpSpeed = distToLimit < 0.1f ? 0.9f : 0.6f; // Vitesse plus rapide si proche
                v3.y = Mathf.Lerp(pos.y, clampedY, lerpSpeed);
            }
            else
            {
                v3.y = pos.y;
            }
        }

        transform.position = v3;
    }

    private void Update()
    {
        //if the resolution or zoom is changed then Calibrate the camera
        if (camWidth != Camera.main.pixelWidth || camHeight != Camera.main.pixelHeight || prevSize != Camera.main.orthographicSize)
        {
            Calibrate();
            camWidth = Camera.main.pixelWidth;
            camHeight = Camera.main.pixelHeight;
            prevSize = Camera.main.orthographicSize;
        }

        // Hard clamp every frame; this overrides any smooth clamp done in between.
        ClampCameraPosition();

        // Looked up by tag every frame; the parallax step is skipped when no Background exists.
        GameObject go = GameObject.FindGameObjectWithTag("Background");
        if (go != null)
        {
            Vector2 cameraPosition = this.transform.position;
            Vector2 backgroundPosition = go.transform.position;
            float relativeX = backgroundPosition.x - cameraPosition.x;
            float relativeY = backgroundPosition.y - cameraPosition.y;
            go.transform.position = new Vector2(relativeX * RATIO_X_MOVEMENT_PARALIX, relativeY * RATIO_Y_MOVEMENT_PARALIX);
        }
    }
}
