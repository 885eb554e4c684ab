/*
 * A JPathTreeView fixed to WEB mode, so it shows only the machine's web site tree.
 */
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// web站点选择
    /// </summary>
    public class JWebTreeView : JPathTreeView
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public JWebTreeView()
        {
            this.InitializeComponent();
            this.DefaultMode = JCusPathType.WEB;
        }
    }
}
