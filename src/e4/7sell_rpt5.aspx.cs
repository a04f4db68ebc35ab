/*
 * Builds a time-slot sales chart page. On first load, and on the query button or any change to the
 * measure, label, store or zoom controls, it reads the report dates, the selected store code and
 * the measure. It then queries SqlDataSource2 for per-slot rows and hands the resulting view to
 * GetTimeRptDate, which rebuilds every series of WebChartControl1. The store combo is filled from
 * SqlDataSource4, with extra "99" and "98" entries for users who have no store of their own. The
 * code before the semicolon in the chosen item drives both the query parameter and the row
 * filters. Code "98" charts one line per store plus an average line; any other code charts one
 * spline per ecr_no plus a flat daily-average spline.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using mainlib;
using dblib;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxClasses;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Web;
using System.Drawing;
using System.Collections.Generic;

public partial class UTL_RPT5 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.ScriptManager ScriptManager1;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbKIND;
    protected DevExpress.Web.ASPxEditors.ASPxCheckBox cbShowLabels;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbCOMNO;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbZoom;
    protected System.Web.UI.WebControls.Panel Panel6;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cbNO_STORE;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deBEGDT;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit deENDDT;
    protected DevExpress.Web.ASPxEditors.ASPxButton btnQUERY;
    protected System.Web.UI.WebControls.Panel Panel5;
    protected DevExpress.XtraCharts.Web.WebChartControl WebChartControl1;
    protected DevExpress.Web.ASPxPanel.PanelContent PanelContent1;
    protected DevExpress.Web.ASPxPanel.ASPxPanel ASPxPanel2;
    protected System.Web.UI.UpdatePanel UpdatePanel1;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource2;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource3;
    protected System.Web.UI.WebControls.SqlDataSource SqlDataSource4;
    protected System.Web.UI.WebControls.EntityDataSource edsPOS_storedat;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    private int COSNT_SUCCEED;
    private int COSNT_FAILURE = 1;

    #region Property
    /// <summary>
    /// The default profile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// The application instance.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    /// <summary>
    /// Finds the control.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="id">The id.</param>
    /// <returns></returns>
    public T FindControl<T>(string id) where T : System.Web.UI.Control
    {
        // Searches the whole page tree, starting from the page itself.
        T control = FindControl<T>(this.Page, id);
        return control;
    }

    /// <summary>
    /// Finds the control.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="startingControl">The starting control.</param>
    /// <param name="id">The id.</param>
    /// <returns></returns>
    public static T FindControl<T>(System.Web.UI.Control startingControl, string id) where T : System.Web.UI.Control
    {
        // Depth-first search in child order that returns the first control of type T whose ID
        // matches. A control of type T with a different ID is skipped without searching its
        // children; only controls not of type T are descended into. The result is null when
        // nothing matches or the start control has no children.
        T found = null;
        int controlCount = startingControl.Controls.Count;

        if (controlCount > 0)
        {
            for (int i = 0; i < controlCount; i++)
            {
                System.Web.UI.Control activeControl = startingControl.Controls[i];

                if (activeControl is T)
                {
                    found = startingControl.Controls[i] as T;
                    // The ID comparison ignores case, so "cbcomno" finds cbCOMNO.
                    if (String.Compare(id, found.ID, true) == 0)
                    {
                        break;
                    }
                    // Reset so that a control of the right type but the wrong ID is not returned
                    // if the loop ends here.
                    found = null;
                }
                else
                {
                    // Only controls of another type are searched recursively, and the first hit
                    // stops the loop.
                    found = FindControl<T>(activeControl, id);
                    if (found != null)
                    {
                        break;
                    }
                }
            }
        }

        return found;
    }
    #endregion

    #region Method
    public void showAlert(string mesg)
    {
        // The message goes between single quotes inside a JavaScript alert call. ASP.NET registers
        // a startup script only once per type and key, so if several alerts are raised in one
        // request, only the first one appears.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "ALERT", "alert('" + mesg + "');", true);
    }

    #endregion





    private Diagram3D Diagram { get { return (Diagram3D)WebChartControl1.Diagram; } }


    public void PerformShowLabelsAction()
    {
        // Acts only on series already in the chart, so it must run after GetTimeRptDate has added
        // them.
        foreach (Series s in WebChartControl1.Series)
        {
            s.LabelsVisibility = cbShowLabels.Checked ? DevExpress.Utils.DefaultBoolean.True : DevExpress.Utils.DefaultBoolean.False;
        }
        // Labels and crosshair move in opposite directions: checked shows labels and turns the
        // crosshair off, unchecked hides labels and turns it on.
        WebChartControl1.CrosshairEnabled = cbShowLabels.Checked ? DevExpress.Utils.DefaultBoolean.False : DevExpress.Utils.DefaultBoolean.True;
    }

    /// <summary>
    /// Title設定
    /// </summary>
    /// <param name="control">目標</param>
    /// <param name="isVisible"></param>
    /// <param name="text"></param>
    /// <param name="isWordWrop"></param>
    /// <param name="maxLineCount"></param>
    /// <param name="alignment"></param>
    /// <param name="dock"></param>
    /// <param name="isAntialiasing"></param>
    /// <param name="font"></param>
    /// <param name="textColor"></param>
    /// <param name="indent"></param>
    public void SetChartTitle(DevExpress.XtraCharts.Web.WebChartControl control, bool isVisible, string text, bool isWordWrop, int maxLineCount,
        System.Drawing.StringAlignment alignment, DevExpress.XtraCharts.ChartTitleDockStyle dock, bool isAntialiasing, Font font, Color textColor, int indent)
    {
        // Each call appends a new title rather than replacing existing ones, so repeated calls
        // stack titles.
        DevExpress.XtraCharts.ChartTitle title = new DevExpress.XtraCharts.ChartTitle();
        title.Visible = isVisible;
        title.Text = text;
        title.WordWrap = isWordWrop;
        title.MaxLineCount = maxLineCount;
        title.Alignment = alignment;
        title.Dock = dock;
        title.Antialiasing = isAntialiasing;
        title.Font = font;
        title.TextColor = textColor;
        title.Indent = indent;
        control.Titles.Add(title);
    }
    /// <summary>
    /// 設定直的X軸Title
    /// </summary>
    /// <param name="control">目標</param>
    /// <param name="isVisible"></param>
    /// <param name="aligment"></param>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="isAntialiasing"></param>
    /// <param name="font"></param>
    public void SetAxisX(DevExpress.XtraCharts.Web.WebChartControl control, bool isVisible, StringAlignment aligment, string text, Color color, bool isAntialiasing, Font font)
    {
        // The cast needs the chart's diagram to be an XYDiagram, which holds once a Line or Spline
        // series has been added. GetTimeRptDate therefore calls this after DrawChart. The X title
        // is placed at the far end of the axis.
        DevExpress.XtraCharts.XYDiagram xyDiagram = (DevExpress.XtraCharts.XYDiagram)control.Diagram;
        xyDiagram.AxisX.Title.Visible = isVisible;
        xyDiagram.AxisX.Title.Alignment = StringAlignment.Far;
        xyDiagram.AxisX.Title.Text = text;
        xyDiagram.AxisX.Title.TextColor = color;
        xyDiagram.AxisX.Title.Antialiasing = isAntialiasing;
        xyDiagram.AxisX.Title.Font = font;
    }
    /// <summary>
    /// 設定直的Y軸Title
    /// </summary>
    /// <param name="control">目標</param>
    /// <param name="isVisible"></param>
    /// <param name="aligment"></param>
    /// <param name="text"></param>
    /// <param name="color"></param>
    /// <param name="isAntialiasing"></param>
    /// <param name="font"></param>
    public void SetAxisY(DevExpress.XtraCharts.Web.WebChartControl control, bool isVisible, StringAlignment aligment, string text, Color color, bool isAntialiasing, Font font)
    {
        // Same cast requirement as SetAxisX; here the title alignment comes from the argument.
        DevExpress.XtraCharts.XYDiagram xyDiagram = (DevExpress.XtraCharts.XYDiagram)control.Diagram;
        xyDiagram.AxisY.Title.Visible = isVisible;
        xyDiagram.AxisY.Title.Alignment = aligment;
        xyDiagram.AxisY.Title.Text = text;
        xyDiagram.AxisY.Title.TextColor = color;
        xyDiagram.AxisY.Title.Antialiasing = isAntialiasing;
        xyDiagram.AxisY.Title.Font = font;
    }

    /// <summary>
    /// 加入一條線: 每列一點, 參數欄為X, 數值欄為Y
    /// </summary>
    /// <param name="control">目標</param>
    /// <param name="seriesName"></param>
    /// <param name="viewType"></param>
    /// <param name="table"></param>
    /// <param name="argumentColumn"></param>
    /// <param name="valueColumn"></param>
    public Series DrawChart(DevExpress.XtraCharts.Web.WebChartControl control, string seriesName, ViewType viewType, DataTable table, string argumentColumn, string valueColumn)
    {
        Series series = new Series(seriesName, viewType);
        foreach (DataRow row in table.Rows)
        {
            series.Points.Add(new SeriesPoint(row[argumentColumn].ToString(), Convert.ToDouble(row[valueColumn])));
        }
        control.Series.Add(series);
        return series;
    }
    /// <summary>
    /// 加入一條以圓點標示的線
    /// </summary>
    public void DrawChart2Circle(DevExpress.XtraCharts.Web.WebChartControl control, string seriesName, ViewType viewType, DataTable table, string argumentColumn, string valueColumn)
    {
        // The cast requires the series view to be a LineSeriesView, which holds for ViewType.Line
        // as passed here. The line then gets circle markers at each point.
        LineSeriesView view = (LineSeriesView)DrawChart(control, seriesName, viewType, table, argumentColumn, valueColumn).View;
        view.MarkerVisibility = DevExpress.Utils.DefaultBoolean.True;
        view.LineMarkerOptions.Kind = MarkerKind.Circle;
    }

    public void GetTimeRptDate(string beg_date, string end_date, String KIND, string COMNO, DataView dvRPT2TIME)
    {
        // Every redraw starts from an empty chart, so an early return below leaves the chart
        // blank.
        WebChartControl1.Series.Clear();

        // Zoom text is parsed as an integer: "120" gives 650 pixels, and "140" or more gives 1000.
        // This runs outside the try block, so non-numeric zoom text throws to the calling handler.
        if (Convert.ToInt32(cbZoom.SelectedItem.Text) < 140)
        {
            WebChartControl1.Height = 650;
        }
        else
        {
            WebChartControl1.Height = 1000;
        }

        // "98" selects per-store mode; every other code takes the per-register branch further
        // down.
        if (COMNO == "98")
        {
            mainlib.mainfunc cmainfunc = new mainlib.mainfunc();
            int intTOTAL_QTY = 0;
            int intTOTAL_AMOUNT = 0;
            int intTOTAL_AVG = 0;

            try
            {
                // The new DataView is discarded, because dv becomes the same view object as
                // dvRPT2TIME. Setting RowFilter therefore changes the shared view, and every later
                // filter in this method overwrites it. Each ToTable snapshot must be taken right
                // after its own filter is set.
                DataView dv = new DataView();
                dv = dvRPT2TIME;
                // Rows with ecr_no 99, 98 and 97 are kept out of the totals and store list because
                // they feed the average lines drawn after the loop.
                dv.RowFilter = " comcode='" + COMNO + "' and not ecr_no in ('99','98','97')";

                DataTable dt0 = dv.ToTable();

                // Sums QTY and AMOUNT by parsing each cell's text. Empty, DBNull or fractional
                // text, or a sum past the int range, throws and ends in the catch alert.
                foreach (DataRow dr0 in dt0.Rows)
                {
                    foreach (DataColumn dc in dt0.Columns)
                    {
                        if (dc.ColumnName == "QTY")
                        {
                            intTOTAL_QTY += int.Parse(dr0[dc].ToString());
                        }

                        if (dc.ColumnName == "AMOUNT")
                        {
                            intTOTAL_AMOUNT += int.Parse(dr0[dc].ToString());
                        }
                    }
                }

                // Integer division: 10000 / 40 gives 250, and 1000 / 3 gives 333. If either total
                // is zero, the average stays 0.
                if ((intTOTAL_QTY > 0) && (intTOTAL_AMOUNT > 0))
                {
                    intTOTAL_AVG = intTOTAL_AMOUNT / intTOTAL_QTY;
                }

                // A zero average is treated as no sales. That also happens when AMOUNT is below
                // QTY, for example 30 / 40 = 0.
                if (intTOTAL_AVG == 0)
                {
                    showAlert("無業績");
                    return;
                }

                DataView dv2 = new DataView();
                dv2 = dvRPT2TIME;
                dv2.RowFilter = " comcode='" + COMNO + "' and not ecr_no in ('99','98','97')";

                DataTable dt2 = dv2.ToTable();

                // A code is added only when it differs from the previous row's code, so this
                // relies on rows arriving grouped by ecr_no. A,A,B,B gives [A,B], while A,B,A
                // gives [A,B,A] and draws A twice.
                List<string> ecrNoList = new List<string>();
                
                string currentecr_no = string.Empty;

                foreach (DataRow row in dt2.Rows)
                {
                    foreach (DataColumn col in dt2.Columns)
                    {
                        if (col.ColumnName == "ecr_no")
                        {
                            var ecr_no = row[col].ToString();
                            if (ecr_no != currentecr_no)
                            {
                                ecrNoList.Add(ecr_no);
                                currentecr_no = ecr_no;
                            }
                          
                        }
                    }
                }

                string store_no = string.Empty;
                string store_no_nm = string.Empty;

                for (int i = 0; i < ecrNoList.Count; i++)
                {
                    store_no = ecrNoList[i];

                    // Looks up the store's name by its code; the returned NM_STORE becomes the
                    // series name in the legend.
                    dblib.cPOS_NM_STORE pi = new dblib.cPOS_NM_STORE();
                    pi.MsgId = "";
                    pi.NO_STORE = store_no;
                    pi.NM_STORE = "";
                    pi.KEY_TEXT = "";
                    pi = cmainfunc.GetPOS_NM_STORE(pi);
                    store_no_nm = pi.NM_STORE;

                    DataView dvECR_NO = new DataView();
                    dvECR_NO = dvRPT2TIME;
                    // Per-store rows are taken by exact code; the reserved codes never reach here
                    // because the list above was built without them.
                    dvECR_NO.RowFilter = " comcode='" + COMNO + @"' AND ecr_no='" + ecrNoList[i] + @"'";

                    DataTable dtRPT2TIME = dvECR_NO.ToTable();


                    // KIND picks the measure: 金額 charts AMOUNT, 客數 charts QTY, and any other text
                    // charts AVG. The axis titles are reset on every iteration, so the last call
                    // wins. The Y title shows the grand total, for example 金額(10000).
                    if (KIND == "金額")
                    {
                        DrawChart(WebChartControl1, store_no_nm, ViewType.Line, dtRPT2TIME, "f_memo", "AMOUNT");

                        SetAxisX(WebChartControl1, true, System.Drawing.StringAlignment.Center, "時段", System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                        SetAxisY(WebChartControl1, true, System.Drawing.StringAlignment.Center, string.Format("金額({0})", intTOTAL_AMOUNT), System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                    }
                    else if (KIND == "客數")
                    {
                        DrawChart(WebChartControl1, store_no_nm, ViewType.Line, dtRPT2TIME, "f_memo", "QTY");

                        SetAxisX(WebChartControl1, true, System.Drawing.StringAlignment.Center, "時段", System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                        SetAxisY(WebChartControl1, true, System.Drawing.StringAlignment.Center, string.Format("客數({0})", intTOTAL_QTY), System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                    }
                    else
                    {
                        DrawChart(WebChartControl1, store_no_nm, ViewType.Line, dtRPT2TIME, "f_memo", "AVG");

                        SetAxisX(WebChartControl1, true, System.Drawing.StringAlignment.Center, "時段", System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                        SetAxisY(WebChartControl1, true, System.Drawing.StringAlignment.Center, string.Format("客單({0})", intTOTAL_AVG), System.Drawing.Color.Red, true, new Font("宋体", 12, FontStyle.Bold));
                    }

                }

                // After the store lines, one circle-marked average line is added from a reserved
                // row set: ecr_no 99 for amount, 98 for count, 97 for average, matching KIND.
                if (KIND == "金額")
                {
                    DataView dvEcr_noRPT2TIME = new DataView();
                    dvEcr_noRPT2TIME = dvRPT2TIME;
                    dvEcr_noRPT2TIME.RowFilter = " comcode='" + COMNO + @"' AND ecr_no='99'";

                    DataTable dtEcr_noRPT2TIME = dvEcr_noRPT2TIME.ToTable();

                    DrawChart2Circle(WebChartControl1, "時段平均金額", ViewType.Line, dtEcr_noRPT2TIME, "f_memo", "AMOUNT");

                }
                else if (KIND == "客數")
                {
                    DataView dvEcr_noRPT2TIME = new DataView();
                    dvEcr_noRPT2TIME = dvRPT2TIME;
                    dvEcr_noRPT2TIME.RowFilter = " comcode='" + COMNO + @"' AND ecr_no='98'";

                    DataTable dtEcr_noRPT2TIME = dvEcr_noRPT2TIME.ToTable();

                    DrawChart2Circle(WebChartControl1, "時段平均客數", ViewType.Line, dtEcr_noRPT2TIME, "f_memo", "QTY");
                }
                else
                {
                    DataView dvEcr_noRPT2TIME = new DataView();
                    dvEcr_noRPT2TIME = dvRPT2TIME;
                    dvEcr_noRPT2TIME.RowFilter = " comcode='" + COMNO + @"' AND ecr_no='97'";

                    DataTable dtEcr_noRPT2TIME = dvEcr_noRPT2TIME.ToTable();

                    DrawChart2Circle(WebChartControl1, "時段平均客單", ViewType.Line, dtEcr_noRPT2TIME, "f_memo", "AVG");
                }

            }
            catch (Exception ex)
            {
                // Any exception in the block shows the alert and returns, which skips
                // PerformShowLabelsAction. Series added before the failure remain in the chart.
                showAlert("無業績");
                return;
            }

        }
        else
        {
            // The "2" totals accumulate the same sums as the plain ones but are later divided by
            // the number of rows with sales, giving per-day averages. intNO_WDAY counts those
            // rows.
            int intTOTAL_QTY = 0;
            int intTOTAL_AMOUNT = 0;
            int intTOTAL_AVG = 0;

            int intTOTAL_QTY2 = 0;
            int intTOTAL_AMOUNT2 = 0;
            int intTOTAL_AVG2 = 0;
            int intNO_WDAY = 0;

            try
            {
                DataView dv = new DataView();
                dv = dvRPT2TIME;
                // Unlike per-store mode, no ecr_no is excluded, so the reserved codes also enter
                // the totals and the register list.
                dv.RowFilter = " comcode='" + COMNO + "'";

                DataTable dt0 = dv.ToTable();

                foreach (DataRow dr0 in dt0.Rows)
                {
                    foreach (DataColumn dc in dt0.Columns)
                    {
                        if (dc.ColumnName == "QTY")
                        {
                            intTOTAL_QTY += int.Parse(dr0[dc].ToString());
                            intTOTAL_QTY2 += int.Parse(dr0[dc].ToString());
                        }

                        if (dc.ColumnName == "AMOUNT")
                        {
                            intTOTAL_AMOUNT += int.Parse(dr0[dc].ToString());
                            intTOTAL_AMOUNT2 += int.Parse(dr0[dc].ToString());

                            // Counts rows whose AMOUNT is positive; amounts 500, 0 and 300 give a
                            // count of 2.
                            if (int.Parse(dr0[dc].ToString()) > 0)
                            {
                                intNO_WDAY++;
                            }
                        }

                        if (dc.ColumnName == "AVG")
                        {
                            intTOTAL_AVG2 += int.Parse(dr0[dc].ToString());
                        }
                    }
                }

                if ((intTOTAL_QTY > 0) && (intTOTAL_AMOUNT > 0))
                {
                    intTOTAL_AVG = intTOTAL_AMOUNT / intTOTAL_QTY;
                }

                // Each total is divided by the positive-amount row count: 800 / 2 gives 400. QTY
                // and AVG sums include rows with zero amount but use the same divisor. If no row
                // has a positive amount, this divides by zero and the catch shows the alert.
                intTOTAL_QTY2 = intTOTAL_QTY2 / intNO_WDAY;
                intTOTAL_AMOUNT2 = intTOTAL_AMOUNT2 / intNO_WDAY;
                intTOTAL_AVG2 = intTOTAL_AVG2 / intNO_WDAY;

                // The no-sales check comes after the averaging, so a division failure above is
                // reported through the catch instead.
                if (intTOTAL_AVG == 0)
                {
                    showAlert("無業績");
                    return;
                }

                DataView dv2 = new DataView();
                dv2 = dvRPT2TIME;
                dv2.RowFilter = " comcode='" + COMNO + "'";

                DataTable dt2 = dv2.ToTable();

                List<string> ecrNoList = new List<string>();

                string currentecr_no = string.Empty;

                foreach (DataRow row in dt2.Rows)
                {
                    foreach (DataColumn col in dt2.Columns)
                    {
                        if (col.ColumnName == "ecr_no")
                        {
                            var ecr_no = row[col].ToString();
                            if (ecr_no != currentecr_no)
                            {
                                ecrNoList.Add(ecr_no);
                                currentecr_no = ecr_no;
                            }

                        }
                    }
                }


                for (int i = 0; i < ecrNoList.Count; i++)
                {
                    DataView dvECR_NO = new DataView();
                    dvECR_NO = dvRPT2TIME;
                    dvECR_NO.RowFilter = " comcode='" + COMNO + @"' AND ecr_no='" + ecrNoList[i] + @"'";

                    // Two independent snapshots of the same filter. The first keeps the register's
                    // real values, and the second is overwritten below.
                    DataTable dtRPT2TIME = dvECR_NO.ToTable();

                    DataTable dtRPT2TIME2 = dvECR_NO.ToTable();

                    // Replaces AMOUNT, QTY and AVG in every row of the copy with the daily
                    // averages. This yields a flat line at the average over the same slot
                    // arguments as the register's own line. The first table is untouched because
                    // ToTable returns a new table.
                    foreach (DataRow dr2 in dtRPT2TIME2.Rows)
                    {
                        foreach (DataColumn dc in dtRPT2TIME2.Columns)
                        {
                            if (dc.ColumnName == "AMOUNT")
                            {
                                dr2[dc] = intTOTAL_AMOUNT2;
                            }

                            if (dc.ColumnName == "QTY")
                            {
                                dr2[dc] = intTOTAL_QTY2;
                            }

                            if (dc.ColumnName == "AVG")
                            {
                                dr2[dc] = intTOTAL_AVG2;
                            }
                        }
                    }

                    // The list entry is relabelled only after its filter has used the raw code.
                    // "99" becomes 所有門市彙總, and for example "3" becomes "3號收銀機".
                    if (ecrNoList[i].Equals("99"))
                        ecrNoList[i] = "所有門市彙總";
                    else
                        ecrNoList[i] = string.Format("{0}號收銀機", ecrNoList[i]);

                    // A series named 日均 is added for each register, so with three registers the
                    // chart holds three identically named flat series.
                    if (KIND == "金額")
                    {
                        DrawChart(WebChartControl1, ecrNoList[i], ViewType.Spline, dtRPT2TIME, "f_memo", "AMOUNT");
                        DrawChart(WebChartControl1, "日均", ViewType.Spline, dtRPT2TIME2, "f_memo", "AMOUNT");
                    }
                    else if (KIND == "客數")
                    {
                        DrawChart(WebChartControl1, ecrNoList[i], ViewType.Spline, dtRPT2TIME, "f_memo", "QTY");
                        DrawChart(WebChartControl1, "日均", ViewType.Spline, dtRPT2TIME2, "f_memo", "QTY");
                    }
                    else
                    {
                        DrawChart(WebChartControl1, ecrNoList[i], ViewType.Spline, dtRPT2TIME, "f_memo", "AVG");
                        DrawChart(WebChartControl1, "日均", ViewType.Spline, dtRPT2TIME2, "f_memo", "AVG");
                    }
                }


            }
            catch (Exception ex)
            {
                showAlert("無業績");
                return;
            }

        }

        // Reached only when neither branch returned early or failed, so labels and crosshair match
        // the checkbox only after a full draw.
        PerformShowLabelsAction();

    }

    public void ClearTimeRptDate()
    {
        WebChartControl1.Series.Clear();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();


        // The session must hold LoginUserId, or ToString throws. An empty store code marks a user
        // without a store of their own, handled as head office below.
        string varNO_STORE = cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString());
        // The optional COMNO query string value is used below to preselect the matching store
        // combo item.
        string strCOMNO = cmainfunc.ISDBNULLT(Request.QueryString["COMNO"]);

        if (!Page.IsPostBack)
        {

            bool isHQ = false;
            // Store users see only their store in edsPOS_storedat. Other users get their
            // head-office store code and are flagged isHQ.
            if (varNO_STORE.Length > 0)
            {
                this.edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", varNO_STORE);
            }
            else
            {
                varNO_STORE = cmainfunc.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());

                isHQ = true;
            }

            // cbNO_STORE starts on its first item. For head-office users it is locked, and the
            // store is chosen through cbCOMNO instead.
            ASPxComboBox cbx = this.FindControl<ASPxComboBox>("cbNO_STORE");
            if (cbx != null)
            {
                cbx.SelectedIndex = 0;
                if (isHQ)
                {
                    cbx.ReadOnly = true;
                    cbx.ToolTip = "請從過濾條件來選取門市";
                    cbx.Enabled = false;
                }

            }
            cbx.DataBind();

            // This local hides the field of the same name but finds the same control through the
            // recursive search.
            ASPxComboBox cbCOMNO = this.FindControl<ASPxComboBox>("cbCOMNO");
            if (cbCOMNO != null)
            {
                // Parameters are cleared before the command is chosen. Head-office users get every
                // store plus "99; 全部門市" and "98; 全部門市依門市". A store user gets only their own store
                // through @NO_STORE. Item text is "code; name" either way.
                SqlDataSource4.SelectParameters.Clear();
                if (isHQ)
                    SqlDataSource4.SelectCommand = @"select (NO_STORE+'; '+NM_STORE)'ecr_floor' from dbo.POS_storedat union all select '99; 全部門市' as ecr_floor union all select '98; 全部門市依門市' as ecr_floor order by ecr_floor";
                else
                {
                    SqlDataSource4.SelectCommand = @"select (NO_STORE+'; '+NM_STORE)'ecr_floor' from dbo.POS_storedat where NO_STORE=@NO_STORE";
                    SqlDataSource4.SelectParameters.Add("NO_STORE", varNO_STORE);
                }


                DataView dv = new DataView();
                dv = (DataView)SqlDataSource4.Select(DataSourceSelectArguments.Empty);
                // Each column value of each row becomes one item; the query returns the single
                // ecr_floor column.
                if (dv.Count > 0)
                {
                    DataTable dt = dv.ToTable();
                    foreach (DataRow dr in dt.Rows)
                    {
                        foreach (DataColumn dc in dt.Columns)
                        {
                            cbCOMNO.Items.Add(dr[dc].ToString());
                        }
                    }
                }

                // The loop selects items in turn until the code before ';' equals the query-string
                // COMNO; COMNO=98 stops on "98; 全部門市依門市". If nothing matches, the selection stays
                // on the last item.
                cbCOMNO.SelectedIndex = 0;
                {
                    bool isFind = false;
                    {
                        {
                            {
                                for (int i = 0; i < cbCOMNO.Items.Count; i++)
                                {
                                    cbCOMNO.SelectedIndex = i;
                                    string strTABLEID = cbCOMNO.SelectedItem.Text;
                                    string[] strSplit = strTABLEID.Split(';');
                                    strTABLEID = strSplit[0].Trim();

                                    if (strTABLEID.Equals(strCOMNO))
                                    {
                                        isFind = true;
                                    }

                                    if (isFind)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // Both dates default to today, giving a single-day range.
            this.deBEGDT.Date = DateTime.Now;
            this.deENDDT.Date = DateTime.Now;

            cbShowLabels.Checked = true;

            SetChartTitle(WebChartControl1,
                       true,
                       "時段業績",
                       true,
                       2,
                       System.Drawing.StringAlignment.Center,
                       ChartTitleDockStyle.Top,
                       true,
                       new Font("宋体", 12, FontStyle.Bold),
                       Color.Red,
                       10);


            // Empties the chart before the first draw; GetTimeRptDate clears it again.
            ClearTimeRptDate();


            // Parameters are cleared before adding so repeated selects do not accumulate
            // duplicates. The dates are passed as the editors' text.
            SqlDataSource2.SelectParameters.Clear();
            SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
            SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);
            // Takes the code before ';': "98; 全部門市依門市" gives "98".
            varNO_STORE = cbCOMNO.Text;
            {
                string[] strSplit = varNO_STORE.Split(';');
                varNO_STORE = strSplit[0].Trim();

                // Users without their own store always send STORE_NO "9999", while the selected
                // code is still what GetTimeRptDate filters comcode on and what decides its mode.
                if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
                }
                else
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
                }

                DataView dv = new DataView();
                dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

                GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
            }

            // Ends first-load handling, so the postback code below runs only on postbacks.
            return;
        }

        // On postbacks, the store user's Where filter is reapplied on each request before any
        // event handler runs.
        if (varNO_STORE.Length > 0)
        {
            this.edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", varNO_STORE);
        }
        else
        {
            varNO_STORE = cmainfunc.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());
        }
    }

    protected void btnQUERY_Click(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();

        // Editor text is parsed with Convert.ToDateTime outside any try, so unparseable text
        // throws.
        DateTime begT = Convert.ToDateTime(deBEGDT.Text);
        DateTime endT = Convert.ToDateTime(deENDDT.Text);
        // ts.Days counts whole days only, so 365 days and 23 hours gives 365 and passes, while 366
        // days is rejected.
        TimeSpan ts = new TimeSpan(endT.Ticks - begT.Ticks);
        int dayCount = ts.Days;
        // An end date before the start date is pulled back to the start date before the alert, so
        // the next query uses a one-day range.
        if (dayCount < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }
        if (dayCount > 365)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 不可超過365天");
            return;
        }

        

        // Head-office users have their own head-office store excluded from cbNO_STORE, which is
        // then rebound to that filter.
        string varNO_STORE = cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString());
        if (varNO_STORE.Length > 0)
        {
            this.edsPOS_storedat.Where = string.Format("it.NO_STORE = '{0}'", varNO_STORE);
        }
        else
        {
            varNO_STORE = cmainfunc.GetUserNO_STORE_HQ(Session["LoginUserId"].ToString());
            this.edsPOS_storedat.Where = string.Format("it.NO_STORE <> '{0}'", varNO_STORE);
        }
        cbNO_STORE.DataBind();


        // Same query build as first load: clear, then BEGDT, ENDDT and STORE_NO, read from the
        // current control values.
        SqlDataSource2.SelectParameters.Clear();
        SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
        SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);

        varNO_STORE = cbCOMNO.Text;
        {
            string[] strSplit = varNO_STORE.Split(';');
            varNO_STORE = strSplit[0].Trim();

            if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
            {
                SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
            }
            else
            {
                SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
            }

            DataView dv = new DataView();
            dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

            GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
        }
    }

    protected void SqlDataSource2_Selecting(object sender, SqlDataSourceSelectingEventArgs e)
    {
        // Allows the report query up to 600 seconds before the command times out.
        e.Command.CommandTimeout = 600;
    }

    protected void SqlDataSource2_Selected(object sender, SqlDataSourceStatusEventArgs e)
    {
    }

    /// <summary>
    /// 表格顯示變更
    /// </summary>
    protected void cbKIND_SelectedIndexChanged(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();

        // Repeats the query button's validation and query without rebinding cbNO_STORE. Switching
        // the measure re-queries the database rather than reusing the drawn data.
        DateTime begT = Convert.ToDateTime(deBEGDT.Text);
        DateTime endT = Convert.ToDateTime(deENDDT.Text);
        TimeSpan ts = new TimeSpan(endT.Ticks - begT.Ticks);
        int dayCount = ts.Days;
        if (dayCount < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }
        if (dayCount > 365)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 不可超過365天");
            return;
        }

        SqlDataSource2.SelectParameters.Clear();
        SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
        SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);
        string varNO_STORE = cbCOMNO.Text;
        {
            string[] strSplit = varNO_STORE.Split(';');
            varNO_STORE = strSplit[0].Trim();

            {
                if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
                }
                else
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
                }

            }

            DataView dv = new DataView();
            dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

            GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
        }
    }

    protected void cbShowLabels_CheckedChanged(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();

        // Toggling labels re-runs the full query and redraw; the new checkbox state is applied at
        // the end of GetTimeRptDate.
        DateTime begT = Convert.ToDateTime(deBEGDT.Text);
        DateTime endT = Convert.ToDateTime(deENDDT.Text);
        TimeSpan ts = new TimeSpan(endT.Ticks - begT.Ticks);
        int dayCount = ts.Days;
        if (dayCount < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }
        if (dayCount > 365)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 不可超過365天");
            return;
        }

        SqlDataSource2.SelectParameters.Clear();
        SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
        SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);
        string varNO_STORE = cbCOMNO.Text;
        {
            string[] strSplit = varNO_STORE.Split(';');
            varNO_STORE = strSplit[0].Trim();

            {
                if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
                }
                else
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
                }

            }

            DataView dv = new DataView();
            dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

            GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
        }
    }

    protected void cbCOMNO_SelectedIndexChanged(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();

        // Choosing another store re-queries with its code. Picking "98" switches GetTimeRptDate to
        // per-store mode.
        DateTime begT = Convert.ToDateTime(deBEGDT.Text);
        DateTime endT = Convert.ToDateTime(deENDDT.Text);
        TimeSpan ts = new TimeSpan(endT.Ticks - begT.Ticks);
        int dayCount = ts.Days;
        if (dayCount < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }
        if (dayCount > 365)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 不可超過365天");
            return;
        }

        SqlDataSource2.SelectParameters.Clear();
        SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
        SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);
        string varNO_STORE = cbCOMNO.Text;
        {
            string[] strSplit = varNO_STORE.Split(';');
            varNO_STORE = strSplit[0].Trim();

            {
                if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
                }
                else
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
                }

            }

            DataView dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

            GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
        }
    }

    protected void cbZoom_SelectedIndexChanged(object sender, EventArgs e)
    {
        mainlib.mainfunc cmainfunc = new mainlib.mainfunc();

        // Chart height is decided inside GetTimeRptDate from cbZoom, so a zoom change needs this
        // full re-query and redraw.
        DateTime begT = Convert.ToDateTime(deBEGDT.Text);
        DateTime endT = Convert.ToDateTime(deENDDT.Text);
        TimeSpan ts = new TimeSpan(endT.Ticks - begT.Ticks);
        int dayCount = ts.Days;
        if (dayCount < 0)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 日期迄天 不可小於 日期起天");
            return;
        }
        if (dayCount > 365)
        {
            deENDDT.Date = deBEGDT.Date;
            showAlert("查詢區間 不可超過365天");
            return;
        }

        SqlDataSource2.SelectParameters.Clear();
        SqlDataSource2.SelectParameters.Add("BEGDT", this.deBEGDT.Text);
        SqlDataSource2.SelectParameters.Add("ENDDT", this.deENDDT.Text);
        string varNO_STORE = cbCOMNO.Text;
        {
            string[] strSplit = varNO_STORE.Split(';');
            varNO_STORE = strSplit[0].Trim();

            {
                if (cmainfunc.GetUserNO_STORE(Session["LoginUserId"].ToString()).Length == 0)
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", "9999");
                }
                else
                {
                    SqlDataSource2.SelectParameters.Add("STORE_NO", varNO_STORE);
                }

            }

            DataView dv = new DataView();
            dv = (DataView)SqlDataSource2.Select(DataSourceSelectArguments.Empty);

            GetTimeRptDate(this.deBEGDT.Text, this.deENDDT.Text, cbKIND.Text, varNO_STORE, dv);
        }
    }

}
