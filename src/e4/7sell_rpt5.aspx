<%@ Page Language="C#" AutoEventWireup="true" Inherits="UTL_RPT5" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>時段業績</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <dx:ASPxPanel ID="ASPxPanel2" runat="server">
                    <dx:PanelContent ID="PanelContent1" runat="server">
                        <asp:Panel ID="Panel5" runat="server">
                            門市
                            <dx:ASPxComboBox ID="cbNO_STORE" runat="server" DataSourceID="edsPOS_storedat" DataTextField="NO_STORE" DataValueField="NO_STORE" />
                            日期
                            <dx:ASPxDateEdit ID="deBEGDT" runat="server" />
                            ~
                            <dx:ASPxDateEdit ID="deENDDT" runat="server" />
                            <dx:ASPxButton ID="btnQUERY" runat="server" Text="查詢" OnClick="btnQUERY_Click" />
                        </asp:Panel>
                        <asp:Panel ID="Panel6" runat="server">
                            過濾條件
                            <dx:ASPxComboBox ID="cbCOMNO" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbCOMNO_SelectedIndexChanged" />
                            <dx:ASPxComboBox ID="cbKIND" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbKIND_SelectedIndexChanged">
                                <asp:ListItem>金額</asp:ListItem>
                                <asp:ListItem>客數</asp:ListItem>
                                <asp:ListItem>客單</asp:ListItem>
                            </dx:ASPxComboBox>
                            縮放
                            <dx:ASPxComboBox ID="cbZoom" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbZoom_SelectedIndexChanged">
                                <asp:ListItem>100</asp:ListItem>
                                <asp:ListItem>140</asp:ListItem>
                                <asp:ListItem>200</asp:ListItem>
                            </dx:ASPxComboBox>
                            <dx:ASPxCheckBox ID="cbShowLabels" runat="server" Text="顯示標籤" AutoPostBack="true" OnCheckedChanged="cbShowLabels_CheckedChanged" />
                        </asp:Panel>
                        <dxchartsui:WebChartControl ID="WebChartControl1" runat="server" Width="100%" />
                    </dx:PanelContent>
                </dx:ASPxPanel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <%-- Time-slot rows for @BEGDT..@ENDDT (whole days) and @STORE_NO ('9999': every store):
             per store and register; '99','99': every store; '98', store: per store;
             '98','99'/'98'/'97': the average over stores. --%>
        <asp:SqlDataSource ID="SqlDataSource2" runat="server" EnableViewState="false"
            ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>"
            OnSelecting="SqlDataSource2_Selecting" OnSelected="SqlDataSource2_Selected"
            SelectCommand="with s as (select NO_STORE, ECR_NO, strftime('%H', SOLD_AT) f, strftime('%H:00', SOLD_AT) f_memo, AMOUNT from dbo.POS_receipt
                    where date(SOLD_AT) between @BEGDT and @ENDDT and (@STORE_NO = '9999' or NO_STORE = @STORE_NO)),
                r as (select NO_STORE comcode, ECR_NO ecr_no, f, f_memo, count(*) QTY, sum(AMOUNT) AMOUNT from s group by NO_STORE, ECR_NO, f
                    union all select '99', '99', f, f_memo, count(*), sum(AMOUNT) from s group by f
                    union all select '98', NO_STORE, f, f_memo, count(*), sum(AMOUNT) from s group by NO_STORE, f),
                t as (select comcode, ecr_no, f, f_memo, QTY, AMOUNT, AMOUNT / QTY AVG from r),
                a as (select f, f_memo, cast(avg(QTY) as integer) QTY, cast(avg(AMOUNT) as integer) AMOUNT, cast(avg(AVG) as integer) AVG
                    from t where comcode = '98' group by f)
                select * from t
                union all select '98', e.ecr_no, f, f_memo, QTY, AMOUNT, AVG from a, (select '99' ecr_no union all select '98' union all select '97') e
                order by comcode, ecr_no, f" />
        <asp:SqlDataSource ID="SqlDataSource3" runat="server" EnableViewState="false"
            ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
        <asp:SqlDataSource ID="SqlDataSource4" runat="server" EnableViewState="false"
            ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
        <asp:EntityDataSource ID="edsPOS_storedat" runat="server" EnableViewState="false" EntitySetName="POS_storedat"
            ConnectionString="<%$ ConnectionStrings:POS %>" ProviderName="<%$ ConnectionStrings:POS.ProviderName %>" />
    </form>
</body>
</html>
