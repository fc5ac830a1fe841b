namespace TimeManager.AttendanceProcess
{
    // punches paired within their day
    public class PEIII : AttendanceProcessor
    {
        public PEIII(int vAccountId) : base(vAccountId, false)
        {
        }
    }
}
