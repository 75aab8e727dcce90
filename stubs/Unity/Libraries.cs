// Stand-ins for the client libraries the game uses: DOTween, LeanTween, the Joystick Pack,
// PixelPerfectCamera and RESTClient (each part below says what it stands in for).
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

// Stand-in for DOTween (namespace DG.Tweening): src calls none of its members, only the namespace must exist.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}

// Stand-in for LeanTween: every tween reaches its end value at once; the returned descriptor is inert.
public class LTDescr
{
}

public static class LeanTween
{
    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localScale = to;
        return new LTDescr();
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localPosition = to;
        return new LTDescr();
    }

    public static void cancel(GameObject gameObject)
    {
    }
}

// Stand-in for the Joystick Pack: the host feeds the stick's value with SetInput.
public enum JoystickType
{
    Fixed,
    Floating,
    Dynamic,
}

public class Joystick : MonoBehaviour
{
    private Vector2 input = Vector2.zero;

    public float Horizontal => input.x;
    public float Vertical => input.y;
    public Vector2 Direction => new Vector2(Horizontal, Vertical);

    // Stand-in only: the stick's position, each axis in -1..1 (clamped to the unit circle).
    public void SetInput(Vector2 value)
    {
        input = value.magnitude > 1f ? value.normalized : value;
    }
}

public class VariableJoystick : Joystick
{
    private JoystickType joystickType = JoystickType.Fixed;

    public void SetMode(JoystickType type) => joystickType = type;

    // Stand-in only: the mode SetMode set.
    public JoystickType Mode => joystickType;
}

// Stand-in for the pixel-perfect camera component (global namespace): holds its settings, renders nothing.
public class PixelPerfectCamera : MonoBehaviour
{
    public int assetsPixelsPerUnit = 100;
    public Vector2 nativeAssetResolution = new Vector2(1920f, 1080f);
    public bool retroSnap;
}

// Stand-in for the RESTClient library (namespace RESTClient): a request wraps a UnityWebRequest that the
// caller sends and yields; GetText then reads the finished request.
namespace RESTClient
{
    public enum Method
    {
        GET,
        HEAD,
        POST,
        PUT,
        DELETE,
        PATCH,
        OPTIONS,
    }

    public interface IRestResponse<T>
    {
        bool IsError { get; }
        long StatusCode { get; }
        string ErrorMessage { get; }
        string Content { get; }
    }

    public sealed class RestResult<T> : IRestResponse<T>
    {
        public bool IsError { get; internal set; }
        public long StatusCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public string Content { get; internal set; }
    }

    public class RestRequest
    {
        public RestRequest(string url, Method method)
        {
            Request = new UnityWebRequest(url, method.ToString()) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequest Request { get; private set; }

        public void AddHeader(string key, string value) => Request.SetRequestHeader(key, value);

        public void AddBody(string text, string contentType = "text/plain; charset=UTF-8")
        {
            Request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(text ?? "")) { contentType = contentType };
            Request.SetRequestHeader("Content-Type", contentType);
        }

        // Reads the finished request; call it after the request's operation is done.
        public void GetText(Action<IRestResponse<string>> callback)
        {
            UnityWebRequest r = Request;
            bool failed = !r.isDone || r.result != UnityWebRequest.Result.Success;
            RestResult<string> result = new RestResult<string>
            {
                IsError = failed,
                StatusCode = r.responseCode,
                ErrorMessage = failed ? r.error ?? "Request not finished" : null,
                Content = r.downloadHandler?.text,
            };
            callback?.Invoke(result);
        }
    }
}
