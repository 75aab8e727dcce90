using System.Linq;
using UnityEngine;

/// <summary>
/// The server's id of an interactive decor of the map (a plant plot).
/// </summary>
public class InteractiveDecorSID : MonoBehaviour
{
    public string IDSID;

    public static InteractiveDecorSID Find(string idsid)
    {
        return FindObjectsByType<InteractiveDecorSID>().FirstOrDefault(decor => decor.IDSID == idsid);
    }
}
