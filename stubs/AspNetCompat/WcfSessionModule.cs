// Stand-in for what IIS/.NET does and Mono lacks: in ASP.NET compatibility mode .NET
// loads the session for WCF .svc requests. Mono's SvcHttpHandler is not
// IRequiresSessionState, so ASP.NET never acquires the session for it. This module wraps
// the handler in one that is. The wrapper stays for the whole request: Mono's
// SessionStateModule saves the session (and releases its lock) on ReleaseRequestState only
// if the handler is still IRequiresSessionState.
using System.Web;
using System.Web.SessionState;

namespace AspNetCompat
{
    public class WcfSessionModule : IHttpModule
    {
        public void Init(HttpApplication app)
        {
            app.PostMapRequestHandler += (s, e) =>
            {
                var ctx = app.Context;
                var h = ctx.Handler;
                if (h != null && !(h is IRequiresSessionState)
                    && ctx.Request.FilePath.EndsWith(".svc", System.StringComparison.OrdinalIgnoreCase))
                    ctx.Handler = new SessionHandler(h);
            };
        }

        public void Dispose() { }

        sealed class SessionHandler : IHttpHandler, IRequiresSessionState
        {
            readonly IHttpHandler inner;
            public SessionHandler(IHttpHandler inner) { this.inner = inner; }
            public bool IsReusable => false;
            public void ProcessRequest(HttpContext context) => inner.ProcessRequest(context);
        }
    }
}
