/*
 * Enumerates path types with numeric values; MIX is an alias for All, both zero.
 */
using GalaSoft.MvvmLight;
using PC.Common;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PC.Controls
{
    #region 类型枚举

    public enum JCusPathType
    {
        All = 0,
        WEB = 1,
        SysDic = 2,
        MIX = All
    }

    #endregion
}
