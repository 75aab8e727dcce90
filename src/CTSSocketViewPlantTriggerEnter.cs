/*
 * Serializable data holder with two string fields, an integer view id and an SPosition.
 */
using System;
using UnityEngine;


[Serializable]
public class CTSSocketViewPlantTriggerEnter
{
    public string To;
    public string Data;
    public int ViewId;
    public SPosition Position;
}
