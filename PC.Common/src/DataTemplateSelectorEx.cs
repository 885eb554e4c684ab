/*
 * Picks one of three data templates for ListBoxItemExVO items according to their eColumnType, so
 * that normal, add and data rows can look different. Other items and unlisted types fall back to
 * the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace PC.Common
{
    public class DataTemplateSelectorEx : DataTemplateSelector
    {

        public DataTemplate NomalDataTemplate { get; set; }
        public DataTemplate AddDataTemplate { get; set; }
        public DataTemplate DataDataTemplate { get; set; }



        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            ListBoxItemExVO vo = item as ListBoxItemExVO;
            // Items that are not ListBoxItemExVO, null included, get the base selector's choice.
            if (vo == null) return base.SelectTemplate(item, container);

            switch (vo.type)
            {
                case eColumnType.Nomal:
                    return NomalDataTemplate;
                case eColumnType.Add:
                    return AddDataTemplate;
                case eColumnType.Data:
                    return DataDataTemplate;
                default:
                    return base.SelectTemplate(item, container);
            }
        }
    }
}
