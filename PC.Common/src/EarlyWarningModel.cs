/*
 * Holds one early-warning threat record as settable properties with no logic of their own;
 * EarlyWarningModelParent carries a list of these in its threats property.
 */
namespace PC.Common
{
    public class EarlyWarningModel
    {
        public int _id { get; set; }
        public string company { get; set; }
        public string content { get; set; }
        public string title { get; set; }
        public string credibility { get; set; }
        public string domain { get; set; }
        public string kind { get; set; }
        public string threat_level { get; set; }
        public string time { get; set; }
        public int status { get; set; }
        public int type { get; set; }
        public string updateTime { get; set; }
    }
}
