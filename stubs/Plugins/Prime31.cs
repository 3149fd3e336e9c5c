// Stand-in for the shared Prime31 plugin pieces (P31RestKit) that the game names: P31Error, HTTPVerb and
// Utils.logObject. Offline; logObject writes the object to the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Prime31
{
    /// <summary>
    /// An error reported by a Prime31 plugin.
    /// </summary>
    public class P31Error
    {
        public string message { get; private set; }

        internal P31Error(string message)
        {
            this.message = message;
        }

        public override string ToString()
        {
            return "P31Error: " + message;
        }
    }

    public enum HTTPVerb
    {
        GET
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            StringBuilder text = new StringBuilder();
            Append(text, obj);
            UnityEngine.Debug.Log("[Prime31] logObject " + text);
        }

        // Writes dictionaries as { key: value, ... } and lists as [ a, b ].
        private static void Append(StringBuilder text, object obj)
        {
            IDictionary dictionary = obj as IDictionary;
            IList list = obj as IList;
            if (dictionary != null)
            {
                text.Append("{ ");
                bool first = true;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!first)
                        text.Append(", ");
                    first = false;
                    text.Append(entry.Key).Append(": ");
                    Append(text, entry.Value);
                }
                text.Append(" }");
            }
            else if (list != null)
            {
                text.Append("[ ");
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0)
                        text.Append(", ");
                    Append(text, list[i]);
                }
                text.Append(" ]");
            }
            else
            {
                text.Append(obj == null ? "null" : obj.ToString());
            }
        }
    }
}
