/*
 * A JPathTreeView fixed to SysDic mode, so it shows only the machine's file-system tree.
 */
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 系统文件路径选择
    /// </summary>
    public class JSysFileTreeView : JPathTreeView
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public JSysFileTreeView()
        {
            this.InitializeComponent();
            this.DefaultMode = JCusPathType.SysDic;
        }
    }
}
