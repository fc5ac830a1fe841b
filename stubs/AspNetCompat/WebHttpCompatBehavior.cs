// Stand-in for what IIS/.NET does and Mono lacks. Used in Web.config as <aspNetCompatWebHttp/>
// (a behaviorExtension) in place of <webHttp/>: it is webHttp plus
// - HttpContext.Current during the operation (.NET's aspNetCompatibilityEnabled; Mono runs the
//   operation on a WCF thread without it): a message inspector takes it from Mono's
//   HttpRequestContext.context (AspNetHttpContextInfo) .ctx by reflection;
// - exceptions answered as a plain JSON 500 (404 for an unknown URI): Mono builds SOAP faults
//   for them, whose writing can throw on a thread pool thread and kill fastcgi-mono-server4.
//   Every invoker and formatter is wrapped so that any exception takes Mono's path that asks
//   the IErrorHandlers for the reply (that path only handles TargetInvocationException).
using System;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace AspNetCompat
{
    public class WebHttpCompatBehavior : WebHttpBehavior
    {
        public override void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher dispatcher)
        {
            base.ApplyDispatchBehavior(endpoint, dispatcher);
            var rt = dispatcher.DispatchRuntime;
            rt.MessageInspectors.Add(new HttpContextInspector());
            rt.InstanceContextProvider = new PerCallInstanceContextProvider();
            foreach (var op in rt.Operations) Guard(op);
            Guard(rt.UnhandledDispatchOperation);
            dispatcher.ChannelDispatcher.ErrorHandlers.Add(new PlainErrorHandler()); // last: its reply wins
        }

        static void Guard(DispatchOperation op)
        {
            if (op == null) return;
            if (op.Invoker != null) op.Invoker = new GuardedInvoker(op.Invoker);
            if (op.Formatter != null) op.Formatter = new GuardedFormatter(op.Formatter);
        }
    }

    public class WebHttpCompatElement : BehaviorExtensionElement
    {
        public override Type BehaviorType => typeof(WebHttpCompatBehavior);
        protected override object CreateBehavior() => new WebHttpCompatBehavior();
    }

    class HttpContextInspector : IDispatchMessageInspector
    {
        static FieldInfo contextField, ctxField;

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var ctx = Find(OperationContext.Current?.RequestContext);
            if (ctx != null) HttpContext.Current = ctx;
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState) => HttpContext.Current = null;

        // Mono: HttpRequestContext.context (HttpContextInfo) -> AspNetHttpContextInfo.ctx (HttpContext)
        static HttpContext Find(RequestContext rc)
        {
            if (rc == null) return null;
            var info = Get(ref contextField, rc, "context");
            return info == null ? null : Get(ref ctxField, info, "ctx") as HttpContext;
        }

        static object Get(ref FieldInfo f, object o, string name)
        {
            if (f == null || !f.DeclaringType.IsInstanceOfType(o))
                f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return f?.GetValue(o);
        }
    }

    // Mono keeps one instance context per channel, and ASP.NET hosting has a single reply channel:
    // without this every call would reach the same service instance (its constructor's HttpContext
    // and fields from the first request), as if InstanceContextMode were Single
    class PerCallInstanceContextProvider : IInstanceContextProvider
    {
        public InstanceContext GetExistingInstanceContext(Message message, IContextChannel channel) => null;
        public void InitializeInstanceContext(InstanceContext instanceContext, Message message, IContextChannel channel) { }
        public bool IsIdle(InstanceContext instanceContext) => true;
        public void NotifyIdle(InstanceContextIdleCallback callback, InstanceContext instanceContext) { }
    }

    class GuardedInvoker : IOperationInvoker
    {
        readonly IOperationInvoker inner;
        public GuardedInvoker(IOperationInvoker inner) { this.inner = inner; }
        public bool IsSynchronous => inner.IsSynchronous;
        public object[] AllocateInputs() => inner.AllocateInputs();
        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            try { return inner.Invoke(instance, inputs, out outputs); }
            catch (Exception e) when (!(e is TargetInvocationException)) { HttpContext.Current = null; throw new TargetInvocationException(e); }
            catch { HttpContext.Current = null; throw; }
        }
        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            try { return inner.InvokeBegin(instance, inputs, callback, state); }
            catch (Exception e) when (!(e is TargetInvocationException)) { throw new TargetInvocationException(e); }
        }
        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            try { return inner.InvokeEnd(instance, out outputs, result); }
            catch (Exception e) when (!(e is TargetInvocationException)) { throw new TargetInvocationException(e); }
        }
    }

    class GuardedFormatter : IDispatchMessageFormatter
    {
        readonly IDispatchMessageFormatter inner;
        public GuardedFormatter(IDispatchMessageFormatter inner) { this.inner = inner; }
        public void DeserializeRequest(Message message, object[] parameters)
        {
            try { inner.DeserializeRequest(message, parameters); }
            catch (Exception e) when (!(e is TargetInvocationException)) { throw new TargetInvocationException(e); }
        }
        public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
        {
            try { return inner.SerializeReply(messageVersion, parameters, result); }
            catch (Exception e) when (!(e is TargetInvocationException)) { throw new TargetInvocationException(e); }
        }
    }

    class PlainErrorHandler : IErrorHandler
    {
        public bool HandleError(Exception error) => false; // true would make Mono drop the reply

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            while (error is TargetInvocationException && error.InnerException != null) error = error.InnerException;
            var nf = error is EndpointNotFoundException;
            var text = nf ? "Endpoint not found." : error.GetType().Name + ": " + error.Message;
            Console.Error.WriteLine("[AspNetCompat] " + (nf ? text : error.ToString()));
            fault = Message.CreateMessage(MessageVersion.None, null, text, new DataContractJsonSerializer(typeof(string)));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            var hp = new HttpResponseMessageProperty { StatusCode = nf ? System.Net.HttpStatusCode.NotFound : System.Net.HttpStatusCode.InternalServerError };
            hp.Headers["Content-Type"] = "application/json; charset=utf-8";
            fault.Properties.Add(HttpResponseMessageProperty.Name, hp);
        }
    }
}
