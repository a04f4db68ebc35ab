// Stand-in for System.Web.UI.WebControls.EntityDataSource (System.Web.Entity, absent from Mono): selects the
// EntitySetName table through the connection it is given, filtered by Where in its "it.COLUMN" form.
using System.Text.RegularExpressions;

namespace System.Web.UI.WebControls
{
    public class EntityDataSource : SqlDataSource
    {
        string entitySetName;
        string where;

        public string EntitySetName
        {
            get { return entitySetName; }
            set { entitySetName = value; Compose(); }
        }

        public string Where
        {
            get { return where; }
            set { where = value; Compose(); }
        }

        void Compose()
        {
            SelectCommand = "select * from dbo." + entitySetName
                + (string.IsNullOrEmpty(where) ? "" : " where " + Regex.Replace(where, @"\bit\.", ""));
        }
    }
}
