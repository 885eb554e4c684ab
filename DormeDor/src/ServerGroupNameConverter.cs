using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using PC.Common;

namespace DormeDor
{
    /// <summary>
    /// A server's GroupID as the name of its group (MultiManage's group column); "-1" is the default
    /// group.
    /// </summary>
    public class ServerGroupNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string tmp_id = value as string;
            if (tmp_id == "-1")
            {
                return "默认分组";
            }
            ServerGroup tmp_group = MainCloudViewModel.CreateInstance().ItemSource.FirstOrDefault(A => A.id == tmp_id);
            return tmp_group == null ? tmp_id : tmp_group.name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
