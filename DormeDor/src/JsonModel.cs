namespace DormeDor
{
    /// <summary>
    /// State of the fortress lock (堡垒锁) as the agent returns it: JSON in WebAntiFileUpInfo.path.
    /// </summary>
    public class JsonModel
    {
        public bool power { get; set; }
    }
}
