/*
 * Pedestrian entry whose data and behaviour all come from FEntry.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal sealed class FPedeEntry : FEntry
    {


    }
}
