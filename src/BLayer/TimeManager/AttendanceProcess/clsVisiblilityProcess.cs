namespace TimeManager.AttendanceProcess
{
    // 24-hour branches with visibility processing: pairs run across midnight
    public class clsVisiblilityProcess : AttendanceProcessor
    {
        public clsVisiblilityProcess(int vAccountId) : base(vAccountId, true)
        {
        }
    }
}
