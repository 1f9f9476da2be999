using System.Data;

namespace Ice.Bpm.Context
{
    public static class CallContextFunctions
    {
        /// <summary>
        /// The flag's presence is what counts. The stored value is never read.
        /// </summary>
        private const string extKeyIP = "InfoPromptRequired";

        /// <summary>
        /// Check if the informational prompt is expected during the next inspection step.
        /// </summary>
        public static bool IsCallContextStepInfoPrompt(DataSet ds)
        {
            return (ds != null) && ds.ExtendedProperties.ContainsKey(extKeyIP);
        }

        /// <summary>
        /// Set or clear the flag that requests an informational prompt on the next inspection step.
        /// </summary>
        public static void SetCallContextStepInfoPrompt(DataSet ds, bool onOff)
        {
            // A null data set is ignored, which matches the read side reporting false for null.
            if (ds == null)
            {
                return;
            }

            // Checking first avoids the exception Hashtable.Add throws on a duplicate key, and
            // removal is done only when the key is there.
            bool isOn = IsCallContextStepInfoPrompt(ds);

            if (onOff && !isOn)
            {
                ds.ExtendedProperties.Add(extKeyIP, true);
            }
            else if(!onOff && isOn)
            {
                ds.ExtendedProperties.Remove(extKeyIP);
            }

        }
    }
}
