namespace DormeDor.Web.AntiTamper
{
    public static class Helper
    {
        public static bool IsFolder(this string param)
        {
            // Example: D:\www\* has length 8 and its last \* starts at index 6, which is 8 - 2, so
            // the path counts as a folder.
            if (param.Length > 2 && param.IndexOf(@"\*") != -1 && param.LastIndexOf(@"\*") == param.Length - 2)
            {
                return true;
            }
            if (param.Length > 2 && param.IndexOf(@"/*") != -1 && param.LastIndexOf(@"/*") == param.Length - 2)
            {
                return true;
            }
            return false;
        }
    }
}
