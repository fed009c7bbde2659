/*
 * Data classes that describe a process flow chart and the small objects passed around while
 * editing it. An xProcess gathers one node's inputs, parameters, equipment and outputs, with
 * QtyBatch and QtyUnit carrying quantities as UOM-plus-value string pairs. XMLData rows, collected
 * in ParentXML, each carry an id and a parent string alongside display text, name and icon. The
 * remaining small classes are named for creating, deleting, copying and pasting nodes, plus a
 * Results message and value pair.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Sellerex.Models
{
    //FlowChart
    /// <summary>
    /// 
    /// Child models forming to make process flow chart
    /// </summary>
    public class Operation
    {
        public string title { get; set; }
        public string Name { get; set; }
        public string PLM_STAGE_ID { get; set; }
       
    }
    public class Procedure
    {
        public string title { get; set; }
        public string Name { get; set; }
        public string PLM_STAGE_ID { get; set; }
        /// <summary>
        /// Flag is the only member that separates Procedure from Operation.
        /// </summary>
        public bool Flag { get; set; }
    }
    public class Input
    {
        public string Id { get; set; }
        public string ANumber { get; set; }
        public string Description { get; set; }
        public string FuncCategory { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Declared bool here while BOMItem.IIGListed is a string, so copying between the two needs
        /// an explicit conversion.
        /// </summary>
        public bool IIGListed { get; set; }
        public string AlternateGroup { get; set; }
        public string Priority { get; set; }
        public string PriorityText { get; set; }
        public string OutputRefId { get; set; }
        public string Name { get; set; }
        public string Source { get; set; }
        /// <summary>
        /// Both quantity objects are unset by default, so readers must allow for null before
        /// reading UOM or Value.
        /// </summary>
        public QtyBatch QtBatch { get; set; }
        public QtyUnit QTUnit { get; set; }
    }
    public class Parameter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public string Target { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string UOM { get; set; }
        public string VType { get; set; }
        public string VTypeSelected { get; set; }
        /// <summary>
        /// InProcessControl is the only non-string member and defaults to false when not set.
        /// </summary>
        public bool InProcessControl { get; set; }
    }
    public class Equipment
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string EQNumber { get; set; }

    }
    public class Output
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string ANumber { get; set; }
        public string Description { get; set; }
        public string FuncCategory { get; set; }
        public string Type { get; set; }
        public QtyBatch QtBatch { get; set; }
        public string STAGE_ID { get; set; }
    }
    public class xProcess
    {
        /// <summary>
        /// AllowHtml lets the MVC model binder accept markup in this property instead of request
        /// validation rejecting the post.
        /// </summary>
        [System.Web.Mvc.AllowHtmlAttribute]
        public string nodeName { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string title { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string STAGE_ID { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string PLM_STAGE_ID { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string Icon { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public List<Input> Inps { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public List<Parameter> Params { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public List<Equipment> Eqps { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public List<Output> Outs { get; set; }
        /// <summary>
        /// Outs1 is the one member of xProcess without the AllowHtml attribute.
        /// </summary>
        public List<Output> Outs1 { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string textBx1 { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public string textBx2 { get; set; }
        [System.Web.Mvc.AllowHtmlAttribute]
        public Dictionary<string, string> DStates { get; set; }

        [System.Web.Mvc.AllowHtmlAttribute]
        public bool ViewMode { get; set; }
    }
    public class QtyBatch
    {
        public string UOM { get; set; }
        public string Value { get; set; }
    }
    public class QtyUnit
    {
        public string UOM { get; set; }
        public string Value { get; set; }
    }
    /// <summary>
    /// Carries the same five scalar fields as xProcess but none of its lists.
    /// </summary>
    public class CurrentProcess
    {
        public string nodeName { get; set; }
        public string title { get; set; }
        public string STAGE_ID { get; set; }
        public string PLM_STAGE_ID { get; set; }
        public string Icon { get; set; }
    }    
    public class ParentXML
    {
        /// <summary>
        /// Public field initialized to an empty list, so a new ParentXML can be appended to at
        /// once; it is not read-only, so it can still be replaced or set to null.
        /// </summary>
        public  List<XMLData> parentXML = new List<XMLData>();
    }

    public class XMLData
    {
        public string id { get; set; }
        public string text { get; set; }
        public string parent { get; set; }
        public string name { get; set; }
        public string node_name { get; set; }
        public string icon { get; set; }
    }

    public class CreateNode
    {
        public string id { get; set; }
        public string node_name { get; set; }
    }

    public class Results
    {
        public string Message { get; set; }
        public string Value { get; set; }
    }

    public class MFRDetails
    {
        public string Title { get; set; }
        public string Revision { get; set; }
    }

    public class DeleteNode
    {
        public string Id { get; set; }
        public string type { get; set; }
    }

    public class FuncCategory
    {
        public string Name { get; set; }
    }
    public class CopyArray
    {
        /// <summary>
        /// Pairs a Copy and a Paste, which have identical ID, Name and Parent fields, so one object
        /// carries both ends of the operation.
        /// </summary>
        public Copy Copy { get; set; }
        public Paste Paste { get; set; }
    }

    public class Copy
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Parent { get; set; }
    }
    public class Paste
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Parent { get; set; }
    }

    public class UserDetails
    {
        /// <summary>
        /// These four are public fields, not properties, unlike the other classes here; flag is
        /// also a string, unlike the bool Flag on Procedure.
        /// </summary>
        public string MFR_NO;
        public string UserName;
        public string flag;
        public string attachment;
    }

    public class OutputListAdd
    {
        /// <summary>
        /// All five values, including Qty, are strings.
        /// </summary>
        public string Number { get; set; }
        public string Name { get; set; }
        public string UOM { get; set; }
        public string Type { get; set; }
        public string Qty { get; set; }
    }
    public class ParameterListAdd
    {
        public string Name { get; set; }
    }
}
