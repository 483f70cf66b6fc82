/*
 * Fills a dictionary keyed by integer id from a Resources CSV, turning each data row into a new T
 * whose public fields take the row's later columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;
using System.Globalization;

namespace selneRo.Script.File
{
    class CSVReadMgr<T> where T:class
    {
        public static void ToGetDictionary(Dictionary<int,T> dict,string path)
        {
            string[] strLine = FS.ReadCSV(path);

            Type typeT = typeof(T);
            FieldInfo[] fs = typeT.GetFields();

            // A row that is only "\n", which is what a trailing CRLF leaves, ends the read.
            for (int i = 1; i < strLine.Length; i++)//首先去掉第一行
            {

                //行start
                if (strLine[i] == "\n")
                    return;

                string[] eleArr = strLine[i].Split(',');
                // Each row begins with the '\n' left by FS.ReadCSV, so "\n7,..." yields id 7; the
                // id goes to no field.
                int id = int.Parse(eleArr[0].Split('\n')[1]);

                if (dict.ContainsKey(id))
                {
                    Debug.Log("ToGetDictionary err!");
                    // A duplicate id logs and stops reading, and rows already added stay in the
                    // dictionary.
                    return;
                }
                T t = (T)Activator.CreateInstance(typeT);
                int nIndex = 1;
                foreach (FieldInfo f in fs)
                {
                    // Fields are filled in GetFields order from column 1 onward, and invariant
                    // culture parses decimals the same on any locale.
                    f.SetValue(t, Convert.ChangeType(eleArr[nIndex], f.FieldType, CultureInfo.InvariantCulture));
                    nIndex++;
                }
                dict.Add(id, t);
                //行end

            }
        }
    }
}
