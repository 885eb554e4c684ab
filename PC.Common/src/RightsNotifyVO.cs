/*
 * Pairs a pay code with the HTTPS result returned for it.
 */
namespace PC.Common
{
    public class RightsNotifyVO:BaseVO
    {
        public ePayCode PayCode { get; set; }
        public HttpsResult PayResult { get; set; }
        public RightsNotifyVO()
        {

        }
    }
}
