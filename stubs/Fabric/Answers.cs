// Stand-in for Fabric Answers (Crashlytics' analytics for Unity), namespace Fabric.Answers: each event is
// one log line with its attributes instead of a report to Fabric's servers.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Fabric.Answers
{
    public class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Write("LogCustom", eventName, null, customAttributes);
        }

        public static void LogLevelStart(string levelName, Dictionary<string, object> customAttributes = null)
        {
            Write("LogLevelStart", levelName, null, customAttributes);
        }

        public static void LogLevelEnd(string levelName, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            List<string> extra = new List<string>();
            if (score.HasValue)
            {
                extra.Add("score=" + score.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (success.HasValue)
            {
                extra.Add("success=" + (success.Value ? "true" : "false"));
            }
            Write("LogLevelEnd", levelName, extra, customAttributes);
        }

        /// <summary>
        /// Nothing leaves the process: the event becomes one Debug.Log line such as "Answers
        /// LogLevelEnd Track {score=2.5, success=true}", where Fabric's own Answers reports it to
        /// its service.
        /// </summary>
        static void Write(string kind, string name, List<string> extra, Dictionary<string, object> attributes)
        {
            StringBuilder sb = new StringBuilder("Answers ");
            sb.Append(kind).Append(' ').Append(name);
            List<string> parts = new List<string>();
            if (extra != null)
            {
                parts.AddRange(extra);
            }
            if (attributes != null)
            {
                foreach (KeyValuePair<string, object> a in attributes)
                {
                    parts.Add(a.Key + "=" + (a.Value == null ? "null" : System.Convert.ToString(a.Value, CultureInfo.InvariantCulture)));
                }
            }
            if (parts.Count > 0)
            {
                sb.Append(" {").Append(string.Join(", ", parts.ToArray())).Append('}');
            }
            Debug.Log(sb.ToString());
        }
    }
}
