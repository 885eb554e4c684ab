/*
 * Carries a single signature string, with no validation or other behavior.
 */
namespace PC.Common
{
    public class SignModel
    {
        public string Sign { get; set; }
    }
}
