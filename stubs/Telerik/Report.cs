// Stand-in for Telerik Reporting (commercial, not served): the Report base class of the project's report classes.
// A report fills DataSource (a DataTable) in its NeedDataSource handler; the renderer writes DocumentName and the rows out.
using System;

namespace Telerik.Reporting
{
    public interface IReportDocument
    {
    }

    public class Report : IReportDocument
    {
        public event EventHandler NeedDataSource;

        public object DataSource { get; set; }

        public string DocumentName { get; set; }

        internal void OnNeedDataSource()
        {
            NeedDataSource?.Invoke(this, EventArgs.Empty);
        }
    }
}
