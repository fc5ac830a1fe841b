namespace TimeManagerReport
{
    // P60 of the employees in EmpId (<Emp><id>..</id></Emp>): pay and tax of their last ended tax year
    public class RptP60MultiEmp : RptP45MultiEmp
    {
        public RptP60MultiEmp(int VaccountId) : base(VaccountId, "spGetP60Details", "P60")
        {
        }
    }
}
