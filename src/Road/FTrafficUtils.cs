/*
 * Converts vectors, quaternions and arrays of vectors or ints to and from bracketed text,
 * formatting and parsing numbers in the invariant culture. Array writers join elements between '['
 * and ']'. The matching readers strip those brackets, split on the same separator and hand each
 * piece to the element parser.
 */
using UnityEngine;
using System.Globalization;

namespace DALLERO.Traffic.Road {
    public class FTrafficUtils {

        #region String转换
        /// <summary>
        /// Vectors are joined with ':' because ',' already separates their components. Two vectors
        /// (1,2.5,0) and (0,0,1) give [(1,2.5,0):(0,0,1)], and an empty array gives [].
        /// </summary>
        public static string ConvertVector3ArrayTOString(Vector3[] temp) {
            string str = "[";
            for (int i = 0; i < temp.Length; i++) {
                str += ConvertVector3TOString(temp[i]);
                if (i != temp.Length - 1)
                    str += ":";
            }
            str += "]";
            return str;
        }
        public static Vector3[] ConvertStringTOVector3Array(string temp) {
            // Every bracket anywhere is removed, and [] becomes an empty array. Any other text
            // must split into valid vector strings, or parsing throws.
            temp = temp.Replace("[", "");
            temp = temp.Replace("]", "");
            if (temp == "") return new Vector3[] { };
            string[] ss = temp.Split(':');
            Vector3[] vector3s = new Vector3[ss.Length];
            for (int i = 0; i < ss.Length; i++) {
                vector3s[i] = ConvertStringTOVector3(ss[i]);
            }
            return vector3s;
        }
        /// <summary>
        /// Ints use ',' because they have no inner separator; {1,2,3} gives [1,2,3].
        /// </summary>
        public static string ConvertIntArryTOString(int[] temp) {
            string str = "[";
            for (int i = 0; i < temp.Length; i++) {
                str += temp[i].ToString(CultureInfo.InvariantCulture);
                if (i != temp.Length - 1)
                    str += ",";
            }
            str += "]";
            return str;
        }
        public static int[] ConvertStringTOIntArray(string temp) {
            temp = temp.Replace("[", "");
            temp = temp.Replace("]", "");
            if (temp == "") return new int[] { };
            string[] ss = temp.Split(',');
            int[] ints = new int[ss.Length];
            for (int i = 0; i < ss.Length; i++) {
                ints[i] = int.Parse(ss[i], CultureInfo.InvariantCulture);
            }
            return ints;
        }
        public static string ConvertVector3TOString(Vector3 temp) {
            // The numbers are formatted in the invariant culture, and the parsers read them back
            // in the same culture, so ',' only ever separates them.
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", temp.x, temp.y, temp.z);
        }
        public static Vector3 ConvertStringTOVector3(string temp) {
            // All parentheses are removed, and the first three comma-separated parts become x, y
            // and z; any extra parts are ignored.
            temp = temp.Replace("(", "");
            temp = temp.Replace(")", "");
            string[] ss = temp.Split(',');
            Vector3 vector3 = new Vector3() {
                x = float.Parse(ss[0], CultureInfo.InvariantCulture),
                y = float.Parse(ss[1], CultureInfo.InvariantCulture),
                z = float.Parse(ss[2], CultureInfo.InvariantCulture)
            };
            return vector3;
        }
        public static string ConvertQuaternionTOString(Quaternion temp) {
            // Components are written in x, y, z, w order, the order in which the parser below
            // reads them back.
            return string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", temp.x, temp.y, temp.z, temp.w);
        }
        public static Quaternion ConvertStringTOQuaternion(string temp) {
            temp = temp.Replace("(", "");
            temp = temp.Replace(")", "");
            string[] ss = temp.Split(',');
            Quaternion quaternion = new Quaternion() {
                x = float.Parse(ss[0], CultureInfo.InvariantCulture),
                y = float.Parse(ss[1], CultureInfo.InvariantCulture),
                z = float.Parse(ss[2], CultureInfo.InvariantCulture),
                w = float.Parse(ss[3], CultureInfo.InvariantCulture),
            };
            return quaternion;
        }

        #endregion

    }
}
