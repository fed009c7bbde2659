/*
 * Passes a path and file name to PDFServiceLayer and returns its statusMessage result unchanged.
 */
using Sellerex.DataLayer;

namespace Sellerex.BusinessLogic
{
    public class PDFServiceLogic
    {
        public PDFServiceLayer.statusMessage PDFServiceIndex(string Path, string FileName)
        {
            return PDFServiceLayer.PDFServiceIndex(Path, FileName);
        }
    }
}
