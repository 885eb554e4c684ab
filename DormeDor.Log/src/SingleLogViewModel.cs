namespace DormeDor.Log
{
    /// <summary>
    /// Logs of the one server this view model is created for.
    /// </summary>
    public class SingleLogViewModel : LogBaseViewModel
    {
        public SingleLogViewModel(string machineId)
            : base(machineId)
        {
        }
    }
}
