/*
 * Node types for a small XML tree that share the IXMLNode shape of value, type, Parent, Children
 * and Attributes. An element's value is its tag name, and a text node's value is its content.
 * Every constructor given a parent appends the new node to parent.Children, so a tree is built
 * from the root down by passing in each parent. Text nodes are leaves and carry no attributes.
 */
using System;
using System.Collections.Generic;

#region XMLParser

namespace Valbezo.Utils
{
/// <summary>
/// Name/value pair; the one-argument constructor gives an empty value, and ToString returns only
/// the value, not the name.
/// </summary>
[Serializable]
    public struct XMLAttribute
    {
        public string name;
        public string value;

        public XMLAttribute(string name, string value)
        {
            this.name = name;
            this.value = value;
        }
        public XMLAttribute(string name)
        {
            this.name = name;
            this.value = string.Empty;
        }
        public override string ToString()
        {
            return this.value;
        }
    }

    [Serializable]
    public class XMLText : IXMLNode
    {
        #region members
        protected string valueString;
        protected IXMLNode parentNode;
        #endregion
        #region constructors
        public XMLText(string text, IXMLNode parent)
        {
            this.valueString = text;
            this.parentNode = parent;
            // Registration goes through parent.Children, so under a text node parent the add lands
            // in a throwaway list and the node cannot be reached from that parent.
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }
        #endregion
        #region IXMLNode Implementation
        public string value
        {
            get { return this.valueString; }
            set { this.valueString = value; }
        }

        public XMLNodeType type
        {
            get { return XMLNodeType.Text; }
        }
        public IXMLNode Parent
        {
            get { return parentNode; }
        }

        /// <summary>
        /// Each get builds a new empty list and set ignores its input, so a text node always
        /// reports no children and anything added is dropped.
        /// </summary>
        public System.Collections.Generic.List<IXMLNode> Children
        {
            get
            {
                return new List<IXMLNode>();
            }
            set
            {

            }
        }

        public System.Collections.Generic.List<XMLAttribute> Attributes
        {
            get
            {
                return new List<XMLAttribute>();
            }
            set
            {

            }
        }
        #endregion

        public override string ToString()
        {
            return this.valueString ;
        }
    }

    [Serializable]
    public class XMLElement : IXMLNode
    {
        #region members
        protected string valueString;
        protected IXMLNode parentNode;
        protected List<IXMLNode> childList;
        protected List<XMLAttribute> attributeList;
        #endregion
        #region constructors
        /// <summary>
        /// The given lists are kept by reference, not copied, so the caller's later changes show up
        /// here; a null children list leaves Children null, and any child constructor naming this
        /// element as parent then throws.
        /// </summary>
        public XMLElement(string name, IXMLNode parent, List<IXMLNode> children, List<XMLAttribute> attributes)
        {
            this.valueString = name;
            this.parentNode = parent;
            this.childList = children;
            this.attributeList = attributes;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }
        public XMLElement(string name, IXMLNode parent, List<IXMLNode> children)
        {
            this.valueString = name;
            this.parentNode = parent;
            this.childList = children;
            this.attributeList = new List<XMLAttribute>();
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }
        /// <summary>
        /// Starts with empty, non-null child and attribute lists, so children can register into it
        /// at once.
        /// </summary>
        public XMLElement(string name, IXMLNode parent)
        {
            this.valueString = name;
            this.parentNode = parent;
            this.childList = new List<IXMLNode>();
            this.attributeList = new List<XMLAttribute>();
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }
        #endregion

        #region IXMLNode Implementation
        public string value
        {
            get { return this.valueString; }
            set { this.valueString = value; }
        }
        public XMLNodeType type
        {
            get { return XMLNodeType.Element; }
        }
        public IXMLNode Parent
        {
            get { return parentNode; }
        }

        public List<IXMLNode> Children
        {
            get { return this.childList; }
            set { this.childList = value; }
        }
        public List<XMLAttribute> Attributes
        {
            get { return this.attributeList; }
            set { this.attributeList = value; }
        }


        #endregion
    }
}
#endregion
