// Stand-in for the back office's sign-in, which is not part of this page: puts the given user id
// (?user=) into Session["LoginUserId"], then sends the browser to the page.
using System.Web;
using System.Web.SessionState;

namespace Stubs
{
    public class SignIn : IHttpHandler, IRequiresSessionState
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            context.Session["LoginUserId"] = context.Request.QueryString["user"];
            context.Response.Redirect("~/e4/7sell_rpt5.aspx");
        }
    }
}
