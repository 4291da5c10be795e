using UnityEngine;
using System.Text;
using System;

/// <summary>
/// A minimal text builder: nodes close when their XMLBuilderNode is disposed, so nesting follows
/// the using blocks.
/// </summary>
public class XMLBuilder 
{
	public StringBuilder stringBuilder;
	
	public XMLBuilder() 
	{
		stringBuilder = new StringBuilder();
	}
}

public class XMLBuilderNode : IDisposable
{
	private XMLBuilder mXMLBuilder;
	private string mNodeName;
	
	public XMLBuilderNode(XMLBuilder xb, string nodeName) 
	{
		mXMLBuilder = xb;
		mNodeName = nodeName;
		xb.stringBuilder.AppendFormat("<{0}>\r\n", nodeName);
	}
	
	public void Dispose () 
	{
		mXMLBuilder.stringBuilder.AppendFormat("</{0}>\r\n", mNodeName);
	}
}

public static class XMLBuilderValue
{
	public static void Write(XMLBuilder xb, string valueName, string valueValue) 
	{
		// Names are inserted without escaping, so a "<" or "&" in a name would make the XML
		// unreadable on load. Values are escaped.
		xb.stringBuilder.AppendFormat("<{0}>{1}</{0}>\r\n", valueName, System.Security.SecurityElement.Escape(valueValue));
	}
}
