using System.ServiceModel;
using ErrorHandler;
using Common;
namespace GaldaLia
{
    [ServiceContract]
    public interface IwcfManualAttendance
    {
        [OperationContract]
        string ManualAttendance(cManualAttendance objER);
    }
}
