/*
 * Holds one carousel entry for a content advertisement: its position, whether it is the selected
 * entry, and the image shown. Each setter stores the value and then raises change notification
 * through BaseVO.OnPropertyChanged, even when the new value equals the old one.
 */
using System;
using System.Windows.Media.Imaging;

namespace PC.Common
{
    /// <summary>
    /// ADIndexModel 用于内容广告
    /// </summary>
    public class ADIndexModel : BaseVO
    {
        private int _index;
        /// <summary>
        /// 轮播图索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                // The field is written before notification so that anything reacting to the change
                // reads the new index.
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        private bool _selected;
        /// <summary>
        /// 是否已选中轮播图索引
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        private BitmapImage _dataSource;
        /// <summary>
        /// 轮播图内容
        /// </summary>
        public BitmapImage DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                OnPropertyChanged("DataSource");
            }
        }
    }
}
