/*
 * Holds a connector's cubic Bezier handle as four serialized points that are set once in the
 * constructor and can only be read after that.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    /// <summary>
    /// Bezier handle of a connector: its start and end points and their two control points.
    /// </summary>
    [System.Serializable]
    public class FBezier
    {
        [UnityEngine.SerializeField]
        private Vector3 m_st;

        [UnityEngine.SerializeField]
        private Vector3 m_en;

        [UnityEngine.SerializeField]
        private Vector3 m_ctrl1;

        [UnityEngine.SerializeField]
        private Vector3 m_ctrl2;

        /// <summary>
        /// The arguments are start, end and then the two control points, which is not curve order.
        /// Scene's Handle passes each endpoint minus its spline forward as the control points.
        /// </summary>
        public FBezier(Vector3 st, Vector3 en, Vector3 ctrl1, Vector3 ctrl2)
        {
            m_st = st;
            m_en = en;
            m_ctrl1 = ctrl1;
            m_ctrl2 = ctrl2;
        }

        public Vector3 st
        {
            get { return m_st; }
        }

        public Vector3 en
        {
            get { return m_en; }
        }

        public Vector3 ctrl1
        {
            get { return m_ctrl1; }
        }

        public Vector3 ctrl2
        {
            get { return m_ctrl2; }
        }
    }
}
