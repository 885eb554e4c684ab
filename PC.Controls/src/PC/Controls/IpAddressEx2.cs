/*
 * Extends IpScopeEx with an operation type and a text description; each setter raises
 * OnPropertyChanged only when the new value differs from the stored one.
 */
namespace PC.Controls
{
    public class IpAddressEx2 : PC.Common.IpScopeEx
    {
        public int OperateType
        {
            get { return this.operateType; }
            set
            {
                if (this.operateType == value) { return; }
                this.operateType = value;
                this.OnPropertyChanged("OperateType");
            }
        }
        public string OperateDesc
        {
            get { return this.operateDesc; }
            set
            {
                if (this.operateDesc == value) { return; }
                this.operateDesc = value;
                this.OnPropertyChanged("OperateDesc");
            }
        }

        private int operateType;

        /// <summary>
        /// Starts as the same label that JMultiIPListUI assigns when OperateType is the add
        /// operation.
        /// </summary>
        private string operateDesc = "新增";
    }
}
