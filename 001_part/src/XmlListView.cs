/*
 * Loads a configuration XML file into an in-memory tree under a synthetic "content" element and
 * lists the children of its appSettings element as Name, Value and Comments rows. ReadConfig first
 * streams the file, copying elements, comments and whitespace under the current parent while a
 * stack tracks nesting, then walks the appSettings children, where whitespace and comments decide
 * which row a comment belongs to. Each row's Tag holds its position in appSettings.ChildNodes,
 * which GetItemNode uses to map rows back to elements. WriteConfig saves either that tree or the
 * clone made by PrepareToCopy, and RestoreFromCopy points appSettings back at the original.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

class XmlListView: ListViewEx
{
	private XmlNode content;
	/// <summary>
	/// Node that receives appended children while streaming; stackNodes keeps its ancestors.
	/// </summary>
	private XmlNode current;
	private XmlNode appSettings;
	private Encoding encoding;
	protected bool inReadig;
	private string comment;
	/// <summary>
	/// True when whitespace holding a newline followed the last row, so the next comment starts its
	/// own line.
	/// </summary>
	private bool isNewLine;
	/// <summary>
	/// Position of the child being listed; counts whitespace and comments too so Tag matches
	/// ChildNodes indices.
	/// </summary>
	private int innerCounter;
	/// <summary>
	/// Last row added, which trailing comments attach to; cleared after a blank line.
	/// </summary>
	private ListViewItem item;
	protected ListViewItem applyValues;
	protected bool forCopy;
	private XmlDocument document = new XmlDocument();
	private XmlNodeType prevNodeType = XmlNodeType.Whitespace;
	private Stack stackNodes = new Stack();

	public XmlListView()
	{
		Name[] cols = new Name[]{(Name)"Name", (Name)"Value", (Name)"Comments"};
		foreach(Name s in cols)
		{
			Columns.Add(s.ToString(), 60, HorizontalAlignment.Left);
		}
		columns = cols;
	}

	public bool ReadConfig(string path)
	{
		XmlTextReader reader = null;
		bool result = false;
		bool updating = false;
		try
		{
			reader = new XmlTextReader(path); // it opens the filenmae.
			reader.XmlResolver = null;
			// The node read here is not copied into the tree; WriteConfig writes its own
			// declaration with WriteStartDocument.
			reader.Read();
			appSettings = null;
			inReadig = true;
			GC.Collect();
			encoding = reader.Encoding;
			reader.Normalization = true;
			reader.WhitespaceHandling = WhitespaceHandling.All;
			Common.ModifyForFilePath = path;
			CanSort = false;
			BeginUpdate();
			updating = true;
			Items.Clear();
			// Only the children of this wrapper are written back, so its name never reaches the
			// file.
			current = content = document.CreateElement("content");
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
				case XmlNodeType.Whitespace:
					AddWhSpace(reader);
					break;
				case XmlNodeType.Comment:
					AddComment(reader);
					break;
				case XmlNodeType.Element:
					AddElement(reader);
					break;
				case XmlNodeType.EndElement:
					EndElement();
					break;
				case XmlNodeType.SignificantWhitespace:
					// Node types not listed here, such as text and CDATA, are left out of the tree
					// and so out of the saved file.
					break;
				}
			}
			// Rows are built only when an appSettings element was found; if several exist, the
			// last one is used.
			if(result = (appSettings != null))
			{
				innerCounter = 0;
				applyValues = null;
				IEnumerator e = appSettings.GetEnumerator();
				while(e.MoveNext())
				{
					XmlNode n = (XmlNode)e.Current;
					switch(n.NodeType)
					{
					case XmlNodeType.Element:
						AddElementItem(n);
						break;
					case XmlNodeType.Comment:
						AddCommentItem(n);
						break;
					case XmlNodeType.Whitespace:
						AddWhSpaceItem(n);
						break;
					}
					innerCounter ++;
					prevNodeType = n.NodeType;
				}
				// Pads rows to three cells before sizing, then lets the last column fill and
				// colors each column.
				AddLastColumnItems();
				SetColumnsMinWidth();
				SetLastColumnWidth();
				SetColumnForeColor(0, AppSettings.ItemNameColor);
				SetColumnForeColor(1, AppSettings.OldValueColor);
				SetColumnForeColor(2, AppSettings.CommentsColor);
			}
			result = true;
		}
		catch(Exception e)
		{
			MessageBox.Show(e.Message);
		}
		// EndUpdate only pairs with a BeginUpdate that was reached.
		if(updating)
		{
			EndUpdate();
		}
		if(reader != null)
		{
			reader.Close();
		}
		GC.Collect();
		inReadig = false;
		return result;
	}

	protected string GetValue(ListViewItem item)
	{
		return GetValue(GetItemNode(item));
	}

	protected static string GetName(XmlElement element)
	{
		// A missing key attribute throws here; inside ReadConfig that ends in the message box.
		return element.GetAttributeNode("key").Value;;
	}

	protected static string GetValue(XmlElement element)
	{
		return element.GetAttributeNode("value").Value;;
	}

	private void AddElementItem(XmlNode node)
	{
		XmlElement element = (XmlElement)node;

		ListViewItem lvItem;
		string name = GetName(element);
		item = lvItem = AddItem(name);
		string value = AddSubItem(lvItem, GetValue(element)).Text;
		if(value.Length > 20)
		{
			lvItem.ToolTipText = value;
		}
		// The row named ApplyValues is remembered for subclasses.
		if(name == "ApplyValues")
		{
			applyValues = lvItem;
		}

		// Needed so per-column colors from SetColumnForeColor show.
		lvItem.UseItemStyleForSubItems = false;
		lvItem.Tag = innerCounter;
	}

	protected XmlElement GetItemNode(ListViewItem item)
	{
		// After PrepareToCopy, appSettings points into the clone, so the same indices resolve to
		// copied elements.
		return (XmlElement)appSettings.ChildNodes[(int)item.Tag];
	}
	protected string GetItemName(ListViewItem item)
	{
		return GetName(GetItemNode(item));
	}

	private void AddWhSpaceItem(XmlNode node)
	{
		string value = node.Value;
		int index;
		// A newline ends the current line: a pending comment becomes the Comments cell of the last
		// row if it has none yet; a second newline, a blank line, detaches that row.
		if(isNewLine = (index = value.IndexOf('\n')) >= 0)
		{
			ListViewItem lvItem = item;
			if(comment != null && lvItem != null && lvItem.SubItems.Count < 3)
			{
				AddSubItem(lvItem, comment);
				comment = null;
			}
			if(value.IndexOf('\n', index + 1) >= 0)
			{
				item = null;
			}
		}
	}
	private void AddCommentItem(XmlNode node)
	{
		string value = node.Value;
		// A comment on the same line as a row is added to it directly; otherwise it waits for the
		// next newline.
		if(!isNewLine)
		{
			ListViewItem lvItem = item;
			if(lvItem != null)
			{
				AddSubItem(lvItem, value);
			}
			value = null;
		}
		comment = value;
	}
	private void AddWhSpace(XmlTextReader reader)
	{
		current.AppendChild(document.CreateWhitespace(reader.Value));
	}
	private void AddComment(XmlTextReader reader)
	{
		current.AppendChild(document.CreateComment(reader.Value));
	}

	private void AddElement(XmlTextReader reader)
	{
        XmlElement element = document.CreateElement(reader.Name);
        string name = element.Name;
        // Only non-empty elements become parents; supportedRuntime never does, even with content.
        bool complexElement = !reader.IsEmptyElement && name != "supportedRuntime";
        
        if(name == "appSettings")
        {
        	appSettings = element;
        }

        if(reader.MoveToFirstAttribute())
        {
        	do
        	{
				element.SetAttribute(reader.Name, reader.Value);
			}
			while(reader.MoveToNextAttribute());
        }
        
		current.AppendChild(element);

		if(complexElement)
		{
			// Pushed here and popped by EndElement, which skips the pop when the stack is empty.
			stackNodes.Push(current);
			current = element;
		}
	}

	private void EndElement()
	{
		Stack nodes = stackNodes;
		if(nodes.Count != 0)
		{
			current = (XmlNode)nodes.Pop();
		}
	}

	public bool CanInConfig(string path)
	{
		XmlTextWriter writer = null;
		bool can = false;
		try
		{
			// The file is opened for appending, so the check leaves its content intact.
			writer = new XmlTextWriter(new FileStream(path, FileMode.Append, FileAccess.Write), encoding);
			can = true;
		}
		catch(Exception e)
		{
			MessageBox.Show(e.Message);
		}
		if(writer != null)
		{
			writer.Close();
		}
		return can;
	}

	public void WriteConfig(string path)
	{
		XmlTextWriter writer = null;
		try
		{
			// The encoding captured by ReadConfig is reused.
			writer = new XmlTextWriter(path, encoding);
			writer.WriteStartDocument();
			if(forCopy)
			{
				copy.WriteContentTo(writer);
			}
			else
			{
				content.WriteContentTo(writer);
			}
		}
		catch(Exception e)
		{
			MessageBox.Show(e.Message);
		}
		if(writer != null)
		{
			writer.Close();
		}
		GC.Collect();
	}

	protected XmlNode copy, oldSettings;
	
	public void PrepareToCopy()
	{
		forCopy = true;
		// Deep clone of the whole tree; the lookup below requires a configuration root holding
		// appSettings, else the second indexer runs on null and throws.
		copy = content.Clone();
		oldSettings = appSettings;
		appSettings = copy["configuration"]["appSettings"];
	}
	
	public void RestoreFromCopy()
	{
		forCopy = false;
		// Returns row lookups to the original tree and drops the clone.
		appSettings = oldSettings;
		copy = oldSettings = null;
		GC.Collect();
	}
}
