/*
 * Declares the kinds used by an XML reader, namely token kinds, attribute-reading steps and node
 * kinds, plus the node contract. Nodes link to one parent, child nodes and attributes, forming a
 * tree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo.Utils
{
    public enum XMLTokenType
    {
        None,
        Declaration,
        EntityElement,
        StartElement,
        EndElement,
        Attribute,
        Text,
        Entity
    }

    /// <summary>
    /// The steps are declared in the order name, assignment, value.
    /// </summary>
    public enum XMLParserAttrbuteMode
    {
        Name,
        Assignment,
        Value     
    }

    public enum XMLNodeType
    {
        Text,
        Element
    }

    public interface IXMLNode
    {
        string value {
            get;
            set;
        }
        XMLNodeType type {
            get;
        }
        /// <summary>
        /// Parent has no setter here, while Children and Attributes can be replaced whole through
        /// their setters.
        /// </summary>
        IXMLNode Parent {
            get;
        }

        List<IXMLNode> Children {
            get;
            set;
        }
        List<XMLAttribute> Attributes {
            get;
            set;
        }
    }
}
