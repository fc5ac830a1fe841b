namespace TimeManager.AttendanceProcess
{
    // punches paired within their day
    public class clsSimpleProcess : AttendanceProcessor
    {
        /// <summary>
        /// Passes false, so a pair never spans two calendar days.
        /// </summary>
        public clsSimpleProcess(int vAccountId) : base(vAccountId, false)
        {
        }
    }
}
