/*
 * Pairs a list of EarlyWarningModel threat records with a url string.
 */
using System.Collections.Generic;

namespace PC.Common
{
    public class EarlyWarningModelParent
    {
        public List<PC.Common.EarlyWarningModel> threats { get; set; }

        public string url { get; set; }
    }
}
