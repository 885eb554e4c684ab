/*
 * Bindable description of one shortcut menu entry: its name, description and function type, status
 * flags, the dialog view model to show and the command run on click. Every setter stores the value
 * and raises OnPropertyChanged only on a real change.
 */
using System.Windows.Input;

namespace PC.Common
{
    public class ShortcutMeunVM : BaseVO
    {
        /// <summary>
        /// 功能名称
        /// </summary>
        public string FuncName { get { return funcName; } set { if (funcName != value) { funcName = value; OnPropertyChanged("FuncName"); } } }
        private string funcName;

        /// <summary>
        /// 功能描述
        /// </summary>
        public string FuncDesc { get { return funcDesc; } set { if (funcDesc != value) { funcDesc = value; OnPropertyChanged("FuncDesc"); } } }
        private string funcDesc;

        /// <summary>
        /// 功能类型
        /// </summary>
        public eFuncType FuncType { get { return funcType; } set { if (funcType != value) { funcType = value; OnPropertyChanged("FuncType"); } } }
        private eFuncType funcType;

        /// <summary>
        /// 是否已设置
        /// </summary>
        public bool IsHasSet { get { return isHasSet; } set { if (isHasSet != value) { isHasSet = value; OnPropertyChanged("IsHasSet"); } } }
        private bool isHasSet = false;

        /// <summary>
        /// 功能使用是否受限
        /// </summary>
        public bool IsPower { get { return isPower; } set { if (isPower != value) { isPower = value; OnPropertyChanged("IsPower"); } } }
        /// <summary>
        /// Starts true, while IsHasSet and IsShowExcept start false.
        /// </summary>
        private bool isPower = true;

        /// <summary>
        /// 工作弹框是否显示异常
        /// </summary>
        public bool IsShowExcept { get { return isShowExcept; } set { if (isShowExcept != value) { isShowExcept = value; OnPropertyChanged("IsShowExcept"); } } }
        private bool isShowExcept = false;

        /// <summary>
        /// 启用和禁用button的enable属性值
        /// </summary>
        public bool Enabled { get { return isEnabled; } set { if (isEnabled != value) { isEnabled = value; OnPropertyChanged("Enabled"); } } }
        /// <summary>
        /// The property is named Enabled while the field is isEnabled; the notification uses
        /// Enabled, which is the name bindings see.
        /// </summary>
        private bool isEnabled = true;

        /// <summary>
        /// 点击弹框
        /// </summary>
        public DialogViewModel FuncViewModel { get { return funcViewModel; } set { if (funcViewModel != value) { funcViewModel = value; OnPropertyChanged("FuncViewModel"); } } }
        /// <summary>
        /// FuncViewModel and ClickCommand stay null until a caller assigns them, so bindings must
        /// tolerate null.
        /// </summary>
        private DialogViewModel funcViewModel = null;

        /// <summary>
        /// 点击跳转到具体功能界面
        /// </summary>
        public ICommand ClickCommand { get { return clickCommand; } set { if (clickCommand != value) { clickCommand = value; OnPropertyChanged("ClickCommand"); } } }

        /// <summary>
        /// ICommand has no equality operator, so != compares references and any new command
        /// instance raises a notification.
        /// </summary>
        private ICommand clickCommand = null;

    }
}
