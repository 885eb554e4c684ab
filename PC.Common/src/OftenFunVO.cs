/*
 * Pairs a function type with a visit count, both bindable; each setter notifies only on a real
 * change, and the count starts at 0.
 */
namespace PC.Common
{
    public class OftenFunVO : BaseVO
    {
        public eFuncType FuncType { get { return funcType; } set { if (funcType != value) { funcType = value; OnPropertyChanged("FuncType"); } } }
        private eFuncType funcType; //功能类型

        public int VisitCount { get { return visitCount; } set { if (visitCount != value) { visitCount = value; OnPropertyChanged("VisitCount"); } } }
        private int visitCount = 0;//访问次数
        
    }
}
