/*
 * Abstract path line that adds a serialized Bezier handle reference, readable and writable through
 * a plain property.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal abstract class FConnector : FPathLine,FIConnector
    {
        [SerializeField]
        private FBezier m_bezierHandle = null;

        public FBezier bezierHandle
        {
            get { return m_bezierHandle; }
            set { m_bezierHandle = value; }
        }
    }
}
