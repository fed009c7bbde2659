/*
 * Forwards node delete, rename, move, copy and paste requests to NodeOperationLayer and returns
 * its results unchanged. The class holds no state of its own. Of its methods, only
 * NodeOperationIndex touches the session directly: it copies the shared Data.ViewMode into the
 * session and clears the SystemException entry.
 */
using Sellerex.DataLayer;
using Sellerex.Models;
using System;
using System.Web;

namespace Sellerex.BusinessLogic
{
    public class NodeOperationLogic
    {
        public void NodeOperationIndex()
        {
            HttpContext.Current.Session["ViewMode"] = Data.ViewMode;
            // Clearing SystemException drops any message that HomeLogic.InitializeXML stored there
            // on an earlier failure.
            HttpContext.Current.Session["SystemException"] = null;
        }

        public string DeleteNode(string PLM_STAGE_ID)
        {
            return NodeOperationLayer.DeleteNode (PLM_STAGE_ID);
        }

        public void deleteProcess(string PLM_STAGE_ID)
        {
            NodeOperationLayer.deleteProcess (PLM_STAGE_ID);
        }

        public void renameProcess()
        {
            NodeOperationLayer.renameProcess ();
           
        }

        public string Move(string PLM_STAGE_ID, string Direction, string type)
        {
            return NodeOperationLayer.Move (PLM_STAGE_ID, Direction, type);
        }

        public string moveNode(string PLM_STAGE_ID, string Direction)
        {
            return NodeOperationLayer.moveNode (PLM_STAGE_ID, Direction);
        }

        /// <summary>
        /// Takes its input as a string, while copyProcessOperation, copyProcedureOperation and
        /// copyOpsOperation each receive a CopyArray object.
        /// </summary>
        public string PasteNode(string CopyArray)
        {
            return NodeOperationLayer.PasteNode (CopyArray);
        }

        public void copyProcessOperation(CopyArray result)
        {
            NodeOperationLayer.copyProcessOperation (result);
        }

        public int getStageID(string iD,bool flag,ref int StageID)
        {
            return StageID;
        }

        public int getStageIDCopy(string iD, bool flag, ref int StageID)
        {
            // StageID is passed on by reference, so the layer can update the caller's variable as
            // well as return a value.
            return NodeOperationLayer.getStageIDCopy(iD,flag,ref StageID);
        }

        public void copyProcedureOperation(CopyArray result)
        {
            NodeOperationLayer.copyProcedureOperation (result);
        }

        public void copyOpsOperation(CopyArray result)
        {
            NodeOperationLayer.copyOpsOperation (result);
        }

        public void MoveProcedure(string PLM_STAGE_ID, string Direction)
        {
            NodeOperationLayer.MoveProcedure (PLM_STAGE_ID,Direction);
        }
    }
}
