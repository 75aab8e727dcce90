/*
 * Serializable data holder with an integer view id and an SPosition, with no behaviour.
 */
using System;
using UnityEngine;


[Serializable]
public class CTSSocketViewPlantGeneratingPetTriggerEnter
{
    public int ViewId;
    public SPosition Position;
}
