namespace Lanvafen.Analytics.PivotGrid.Server.Mvc
{
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Routing;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;

    [PageVirtualPath("~/Server/Mvc/DynamicPivotGridWithAngular.cshtml")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    public class DynamicPivotGridWithAngular : System.Web.Mvc.WebViewPage<dynamic>
    {

        #line hidden
        public DynamicPivotGridWithAngular()
        {
        }
        public override void Execute()
        {


WriteLiteral("\r\n\r\n");


            
            #line 3 "Server/Mvc/DynamicPivotGridWithAngular.cshtml"
  
    Layout = null;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");


            
            #line 9 "Server/Mvc/DynamicPivotGridWithAngular.cshtml"
 var ControlId = Model.ControlId;

            
            #line default
            #line hidden
WriteLiteral("    <ranetdynamicpivotgridapp id=\"");


            
            #line 10 "Server/Mvc/DynamicPivotGridWithAngular.cshtml"
                                  Write(ControlId);

            
            #line default
            #line hidden
WriteLiteral("\" ng-app=\"sampleDynamicPivotGrid\"");

WriteLiteral("></ranetdynamicpivotgridapp>\r\n");

WriteLiteral("\r\n\r\n\r\n");

        }
    }
}
#pragma warning restore 1591
