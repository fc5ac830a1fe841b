namespace ErrorHandler
{
    // The services' error logger: GaldaLia.WriteErrorLog, in the ErrorHandler namespace.
    public class ErrorHandlerClass : GaldaLia.WriteErrorLog
    {
    }
}
