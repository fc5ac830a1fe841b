namespace ErrorHandler
{
    // The services' error logger: the first commit's GaldaLia.WriteErrorLog under the name they use.
    public class ErrorHandlerClass : GaldaLia.WriteErrorLog
    {
    }
}
