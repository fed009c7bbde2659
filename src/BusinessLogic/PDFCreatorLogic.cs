/*
 * Forwards to PDFCreatorLayer: one call returns the PDFCreator index model, the other hands HTML
 * content on for saving.
 */
using Sellerex.DataLayer;
using Sellerex.Models;

namespace Sellerex.BusinessLogic
{
    public class PDFCreatorLogic
    {
        public PDFCreator PDFCreatorIndex()
        {
            return PDFCreatorLayer.PDFCreatorIndex();
        }

        public void SaveHTML(string htmlContent)
        {
            PDFCreatorLayer.SaveHTML(htmlContent);
        }
    }
}
