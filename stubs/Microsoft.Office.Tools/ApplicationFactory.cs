// Stand-in for the VSTO runtime's Microsoft.Office.Tools.Excel.ApplicationFactory: what an Excel
// host hands the add-in's designer-generated constructor. Here it carries the host's Excel
// Application (typed object, as this runtime does not reference Excel).
namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory
    {
        public ApplicationFactory(object application)
        {
            Application = application;
        }

        public object Application { get; }
    }
}
