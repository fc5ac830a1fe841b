namespace TimeManager.AttendanceProcess
{
    // 24-hour branches: an out punch may fall on the next day
    public class cls24HoursSimpleProcess : AttendanceProcessor
    {
        public cls24HoursSimpleProcess(int vAccountId) : base(vAccountId, true)
        {
        }
    }
}
