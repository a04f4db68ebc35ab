// Stand-in for the DevExpress ASP.NET editors, panel and XtraCharts, which no registry serves. The editors and
// the panel derive from the System.Web controls that do the same work. The chart is a plain renderer: it writes
// its titles, axis titles, height and each series' name, points and label state as HTML.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Utils;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { Default, True, False }
}

namespace DevExpress.Web.ASPxClasses
{
    // Gives the namespace that the page names a type; nothing calls it.
    public static class ASPxWebControl { }
}

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxComboBox : DropDownList
    {
        /// <summary>
        /// ReadOnly is only stored and nothing renders it, so the list stays changeable in the
        /// browser, unlike the DevExpress combo box, where a read-only editor takes no input.
        /// </summary>
        public bool ReadOnly { get; set; }

        // Mono's DropDownList marks a disabled list by its class alone: the browser is told too.
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }
    }

    public class ASPxCheckBox : CheckBox { }

    public class ASPxButton : Button { }

    public class ASPxDateEdit : TextBox
    {
        public DateTime Date
        {
            // Empty or unreadable text makes DateTime.Parse throw here, whereas the DevExpress
            // editor gives DateTime.MinValue when it holds no date.
            get { return DateTime.Parse(Text); }
            set { Text = value.ToString("yyyy-MM-dd"); }
        }

        // Like the editor, whatever date was typed reads back in the editor's one form.
        public override string Text
        {
            get { DateTime date; return DateTime.TryParse(base.Text, out date) ? date.ToString("yyyy-MM-dd") : base.Text; }
            set { base.Text = value; }
        }
    }
}

namespace DevExpress.Web.ASPxPanel
{
    public class ASPxPanel : Panel { }

    public class PanelContent : Panel { }
}

namespace DevExpress.XtraCharts
{
    public enum ViewType { Line, Spline }

    public enum ChartTitleDockStyle { Top }

    public enum MarkerKind { Square, Circle }

    public class Title
    {
        public bool Visible { get; set; }
        public string Text { get; set; }
        public StringAlignment Alignment { get; set; }
        public bool Antialiasing { get; set; }
        public Font Font { get; set; }
        public Color TextColor { get; set; }
    }

    public class ChartTitle : Title
    {
        public bool WordWrap { get; set; }
        public int MaxLineCount { get; set; }
        public ChartTitleDockStyle Dock { get; set; }
        public int Indent { get; set; }
    }

    public class Axis
    {
        public Title Title { get; } = new Title();
    }

    public class Diagram { }

    public class Diagram3D : Diagram { }

    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    public class SeriesPoint
    {
        public SeriesPoint(string argument, params double[] values)
        {
            Argument = argument;
            Values = values;
        }

        public string Argument { get; }
        public double[] Values { get; }
    }

    public class LineMarker
    {
        public MarkerKind Kind { get; set; }
    }

    public class SeriesViewBase { }

    public class LineSeriesView : SeriesViewBase
    {
        public DefaultBoolean MarkerVisibility { get; set; }
        public LineMarker LineMarkerOptions { get; } = new LineMarker();
    }

    public class SplineSeriesView : LineSeriesView { }

    public class Series
    {
        public Series(string name, ViewType viewType)
        {
            Name = name;
            View = viewType == ViewType.Spline ? new SplineSeriesView() : new LineSeriesView();
        }

        public string Name { get; set; }
        public SeriesViewBase View { get; }
        public List<SeriesPoint> Points { get; } = new List<SeriesPoint>();
        public DefaultBoolean LabelsVisibility { get; set; }
    }
}

namespace DevExpress.XtraCharts.Web
{
    public class WebChartControl : WebControl
    {
        public List<Series> Series { get; } = new List<Series>();
        public List<ChartTitle> Titles { get; } = new List<ChartTitle>();
        public Diagram Diagram { get; } = new XYDiagram();
        public DefaultBoolean CrosshairEnabled { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        // The page sets the titles on the first request only: they are kept across postbacks.
        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), Titles.Where(t => t.Visible).Select(t => t.Text).ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            foreach (string text in (string[])state.Second)
                Titles.Add(new ChartTitle { Visible = true, Text = text });
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ChartTitle title in Titles.Where(t => t.Visible))
                writer.Write("<h2>{0}</h2>", HttpUtility.HtmlEncode(title.Text));
            XYDiagram diagram = (XYDiagram)Diagram;
            foreach (Axis axis in new[] { diagram.AxisX, diagram.AxisY }.Where(a => a.Title.Visible))
                writer.Write("<p class=\"axis-title\">{0}</p>", HttpUtility.HtmlEncode(axis.Title.Text));
            writer.Write("<p class=\"crosshair\">{0}</p>", CrosshairEnabled);
            foreach (Series series in Series)
            {
                LineSeriesView view = (LineSeriesView)series.View;
                writer.Write("<table class=\"series\" data-view=\"{0}\" data-labels=\"{1}\" data-marker=\"{2}\"><caption>{3}</caption>",
                    view.GetType().Name, series.LabelsVisibility,
                    view.MarkerVisibility == DefaultBoolean.True ? view.LineMarkerOptions.Kind.ToString() : "None",
                    HttpUtility.HtmlEncode(series.Name));
                foreach (SeriesPoint point in series.Points)
                    writer.Write("<tr><th>{0}</th><td>{1}</td></tr>", HttpUtility.HtmlEncode(point.Argument), point.Values[0]);
                writer.Write("</table>");
            }
        }
    }
}
