/*
 * Plain holder for four payload values: email, player name, uuid and an int timestamp.
 */
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class SvJwtPayload
{
    public string email;
    public string playername;
    public string uuid;
    public int timestamp;
}
