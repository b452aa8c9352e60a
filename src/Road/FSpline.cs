/*
 * Spline that stores user edit points and a derived array of game points sampled along a uniform
 * Catmull-Rom curve through them, together with the polyline length of those game points. Every
 * change to the edit points calls Build, which resamples the curve and recomputes the length, so
 * the game points always follow the edit points. Methods named Point read edit points, and methods
 * named GamePoint read the samples. Helper methods give directions and small areas of points
 * around the middle of the curve.
 */
using System;
using UnityEngine;

namespace DALLERO.Traffic.Road
{
    [System.Serializable]
    internal class FSpline : FISpline
    {
        /// <summary>
        /// Summed length of the game-point polyline, set only by CalcLength.
        /// </summary>
        [UnityEngine.SerializeField]
        private float m_splineLength;

        [UnityEngine.SerializeField]
        private UnityEngine.Vector3[] m_editpoints = new UnityEngine.Vector3[0];

        /// <summary>
        /// Derived by Build; it is overwritten whenever the edit points change.
        /// </summary>
        [UnityEngine.SerializeField]
        private UnityEngine.Vector3[] m_points = new UnityEngine.Vector3[0];

        #region Cons 
        public FSpline()
        {
        }

        public FSpline(params Vector3[] pts)
        {
            // Copies the array, so later changes to the caller's array do not affect the spline.
            m_editpoints = new Vector3[pts.Length];
            Array.Copy(pts, m_editpoints, m_editpoints.Length);
            Build();
        }
        #endregion

        #region Interp
        public Vector3 Interp(float t)
        {
            // Pads the edit points on every call, so each call allocates a new array; t runs from
            // 0 at the first edit point to 1 at the last.
            Vector3[] pts = CurvePoints(m_editpoints);
            return Interpolator(pts, t);
        }

        /// <summary>
        /// pts must be padded, so the number of sections is pts.Length - 3. The section is floor(t
        /// * sections), capped at the last section so that t = 1 ends at u = 1. Example with 4 edit
        /// points: 6 padded points and 3 sections; t = 0.5 gives section 1 and u = 0.5, which falls
        /// between pts[2] and pts[3].
        /// </summary>
        public static Vector3 Interpolator(Vector3[] pts, float t)
        {
            int numSections = pts.Length - 3;
            int tSec = (int)Math.Floor(t * numSections);
            int currPt = numSections - 1;
            if (currPt > tSec)
            {
                currPt = tSec;
            }
            float u = t * numSections - currPt;

            Vector3 a = pts[currPt];
            Vector3 b = pts[currPt + 1];
            Vector3 c = pts[currPt + 2];
            Vector3 d = pts[currPt + 3];
            return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
        }

        /// <summary>
        /// Repeats the first and last point so the curve starts and ends exactly on the end edit
        /// points. Fewer than 2 points gives an empty array.
        /// </summary>
        public static Vector3[] CurvePoints(Vector3[] pts)
        {
            if (pts.Length < 2)
                return new Vector3[0];

            Vector3[] cv = new Vector3[pts.Length + 2];
            for (int i = 0; i < pts.Length; i++)
                cv[i + 1] = pts[i];
            cv[0] = cv[1];
            cv[cv.Length - 1] = cv[cv.Length - 2];
            return cv;
        }

        #endregion


        #region Static

        /// <summary>
        /// Straight-line length; fewer than 2 points gives 0.
        /// </summary>
        public static float CurveLength(Vector3[] pts)
        {
            float len = 0;
            for (int i = 1; i < pts.Length; i++)
            {
                len += Vector3.Distance(pts[i], pts[i - 1]);
            }

            return len;
        }
        #endregion




        public float length
        {
            get { return m_splineLength; }
        }

        public int pointCountGame
        {
            get { return m_points.Length; }
        }

        public int pointCount
        {
            get { return m_editpoints.Length; }
        }



        public void SetPoints(UnityEngine.Vector3[] points)
        {
            Array.Resize(ref m_editpoints, points.Length);
            points.CopyTo(m_editpoints,0);
            Build();
        }

        public UnityEngine.Vector3[] GetPoints()
        {
            UnityEngine.Vector3[] res = new UnityEngine.Vector3[m_editpoints.Length];
            m_editpoints.CopyTo(res, 0);
            return  res;
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, unlike GetPoints.
        /// </summary>
        public UnityEngine.Vector3[] GetGamePoints()
        {
            return m_points;
        }

        public UnityEngine.Vector3 GetPoint(int index)
        {
            return m_editpoints[index];
        }

        public UnityEngine.Vector3 GetGamePoint(int index)
        {
            return m_points[index];
        }

        public void SetPoint(int index, Vector3 point)
        {
            // Each single-point change resamples the whole curve.
            m_editpoints[index] = point;
            Build();
        }

        public void CalcLength()
        {
            m_splineLength = 0;

            for (int i = 0; i < m_points.Length - 1; i++)
            {
                float d = Vector3.Distance(m_points[i], m_points[i + 1]);
                m_splineLength += d;
            }
        }

        public void Reverse()
        {
            Array.Reverse(m_editpoints);
            Build();
        }

        /// <summary>
        /// One game point per 0.5 units of edit-polyline length, plus the end point. Example: a
        /// length of 10 gives c = 20 and 21 points, with t stepping by 0.05. Edit points under 0.5
        /// units long, or fewer than 2 of them, are kept as the game points.
        /// </summary>
        public void Build()
        {
            int c = (int)(CurveLength(m_editpoints) / 0.5f);
            m_points = c > 0 ? new Vector3[c + 1] : GetPoints();
            for (int i = 0; c > 0 && i <= c; i++)
            {
                // t runs from 0 to 1 inclusive, so the first and last game points fall on the
                // first and last edit points.
                float t = (float)i / c;
                m_points[i] = Interp(t);
            }
            CalcLength();
        }

        /// <summary>
        /// Out-of-range indexes are ignored; later points move down one place.
        /// </summary>
        public void Remove(int pointIndex)
        {
            if (pointIndex < 0 || pointIndex >= pointCount)
                return;
            Vector3[] p = new Vector3[pointCount - 1];
            for (int i = 0; i < p.Length; i++)
            {
                if (i < pointIndex)
                    p[i] = m_editpoints[i];
                else
                    p[i] = m_editpoints[i + 1];
            }
            m_editpoints = p;
            Build();
        }

        /// <summary>
        /// Inserts after pointIndex: [A, B, C] with Add(0, X) becomes [A, X, B, C], and Add(2, X)
        /// appends. Nothing can be inserted before the first point, and an empty spline accepts
        /// nothing.
        /// </summary>
        public void Add(int pointIndex, Vector3 position)
        {
            if (pointIndex < 0 || pointIndex >= pointCount)
                return;
            Vector3[] p = new Vector3[pointCount + 1];
            for (int i = 0; i < p.Length; i++)
            {
                if (i <= pointIndex)
                    p[i] = m_editpoints[i];
                if (i == pointIndex + 1)
                    p[i] = position;
                if (i > pointIndex + 1)
                    p[i] = m_editpoints[i - 1];
            }
            m_editpoints = p;
            Build();
        }




        public Vector3 GetStart()
        {
            return GetPoint(0);
        }

        public Vector3 GetEnd()
        {
            return GetPoint(pointCount - 1);
        }



        public void SetStart(Vector3 start)
        {
            SetPoint(0, start);
        }

        public void SetEnd(Vector3 end)
        {
            SetPoint(pointCount - 1, end);
        }



        /// <summary>
        /// Points from the second edit point toward the first, away from the curve; at least 2 edit
        /// points are needed.
        /// </summary>
        public Vector3 GetStartForward()
        {
            return (GetPoint(0) - GetPoint(1)).normalized;
        }

        public Vector3 GetEndForward()
        {
            return (GetPoint(pointCount - 1) - GetPoint(pointCount - 2)).normalized;
        }

        /// <summary>
        /// Builds four points around the middle game point p1 = n / 2, using p2 = p1 - 1; with 10
        /// game points these are 5 and 4. v points back along the curve. pts[2] lies width units
        /// back from the middle point, and pts[1] and pts[3] lie width units to either side of
        /// pts[2]. At least 2 game points are needed.
        /// </summary>
        public Vector3[] GetGraphForwardArea(float width)
        {
            Vector3[] gp = GetGamePoints();
            int i = gp.Length;
            i /= 2;
            int p1 = i;
            int p2 = i - 1;

            Vector3[] pts = new Vector3[4];
            pts[0] = gp[p1];

            Vector3 v = gp[p2] - pts[0];
            Vector3 v2 = v.normalized * width + pts[0];
            pts[2] = v2;
            Quaternion q = Quaternion.LookRotation(v);
            Vector3 xv = q * Vector3.right;
            pts[1] = xv.normalized * width + v2;
            pts[3] = -xv.normalized * width + v2;


            return pts;
        }

        public Vector3[] GetGraphLinkArea(float width)
        {
            Vector3[] gp = GetGamePoints();
            int i = gp.Length;
            i /= 2;
            int p1 = i;
            int p2 = i - 1;

            Vector3[] pts = new Vector3[4];
            pts[0] = gp[p1];

            Vector3 v = gp[p2] - pts[0];
            Vector3 v2 = v.normalized * width + pts[0];
            pts[2] = v2;
            Quaternion q = Quaternion.LookRotation(v);
            Vector3 xv = q * Vector3.right;
            pts[1] = xv.normalized * width + v2;
            pts[3] = -xv.normalized * width + v2;
            // Moves 0.2 units further back along the curve, then steps half a width to each side
            // to give the two returned points.
            v2 = pts[2] + (pts[2] - pts[0]).normalized * 0.2f;
            Vector3 aL = v2 + (pts[1] - pts[2]) * 0.5f;
            Vector3 aR = v2 + (pts[3] - pts[2]) * 0.5f;

            return new Vector3[] { aL, aR };
        }

        public Vector3 GetForward(int index)
        {
            // The last game point has no following point, so it uses the direction of the segment
            // before it; at least 2 game points are needed.
            return index == pointCountGame - 1 ? GetForward(index - 1) : (GetGamePoint(index + 1) - GetGamePoint(index)).normalized;
        }

     
    }
}
