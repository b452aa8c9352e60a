/*
 * Abstract path line that adds no members to FPathLine.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal abstract class FLane : FPathLine,FILane
    {


    }
}
