/*
 * Bindable pair of string counts from the cloud, the total authorisations across users and the
 * number used, each notifying only on change.
 */
namespace PC.Common
{
    /// <summary>
    /// 获取所有用户的总授权数，已使用数（云）
    /// </summary>
    public class UserWlallCount : BaseVO
    {
        private string _allcount;
        public string allcount
        {
            get { return _allcount; }
            set
            {
                // Both counts are strings, so "10" and "010" are different values and any
                // arithmetic needs parsing first.
                if (_allcount != value)
                {
                    _allcount = value;
                    OnPropertyChanged("allcount");
                }
            }
        }

        private string _count;
        public string count
        {
            get { return _count; }
            set
            {
                if (_count != value)
                {
                    _count = value;
                    OnPropertyChanged("count");
                }
            }
        }
    }
}
