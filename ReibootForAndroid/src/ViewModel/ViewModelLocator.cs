/*
 * Keeps a single RepairSelectedViewModel for the program, made on the first read of the property
 * and returned on every later one, so the choices set on one repair page are still there on the
 * next.
 */
namespace ReibootForAndroid.ViewModel
{
    /// <summary>
    /// Hands out the view models that several pages share.
    /// </summary>
    public class ViewModelLocator
    {
        private static readonly ViewModelLocator m_instance = new ViewModelLocator();

        private RepairSelectedViewModel m_repairSelectedViewModel;

        public static ViewModelLocator GetInstance()
        {
            return m_instance;
        }

        public RepairSelectedViewModel RepairSelectedViewModel
        {
            get
            {
                if (m_repairSelectedViewModel == null)
                {
                    m_repairSelectedViewModel = new RepairSelectedViewModel();
                }
                return m_repairSelectedViewModel;
            }
        }
    }
}
