namespace ASP
{
    /// <summary>
    /// The application class ASP.NET would generate from a Global.asax. It is own code because a
    /// Global.asax would make ASP.NET generate this class a second time; the page names it.
    /// </summary>
    public class global_asax : System.Web.HttpApplication
    {
    }
}
