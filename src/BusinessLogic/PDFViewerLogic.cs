/*
 * Stateless wrapper over PDFViewerLayer: each method calls the static method of the same name and
 * returns its result unchanged.
 */
using System.Web.Mvc;
using Sellerex.DataLayer;

namespace Sellerex.BusinessLogic
{
    public class PDFViewerLogic
    {
        /// <summary>
        /// Returns an MVC file result, so a controller action can return it directly.
        /// </summary>
        public FileContentResult getPDF(string FolderName)
        {
            return PDFViewerLayer.getPDF(FolderName);
        }

        public string DeleteFile()
        {
            return PDFViewerLayer.DeleteFile();
        }

        public string getPDFView()
        {
            return PDFViewerLayer.getPDFView();
        }

        public string SavePDF()
        {
            return PDFViewerLayer.SavePDF();
        }
    }
}
