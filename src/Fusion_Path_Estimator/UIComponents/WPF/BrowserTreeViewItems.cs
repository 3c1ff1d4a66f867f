using System;
using System.IO;
using System.Windows.Controls;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
	/// <summary>
	/// A drive in the project browser's drive tree. The browser sets the Header itself.
	/// </summary>
	public class DriveTreeViewItem : TreeViewItem
	{
		/// <summary>
		/// The drive root, e.g. "C:\".
		/// </summary>
		public string TheDrive { get; set; }
		public TreeView TheTree { get; set; }
	}

	/// <summary>
	/// A folder in the project browser. The header shows TheText.
	/// </summary>
	public class FolderTreeViewItem : TreeViewItem
	{
		/// <summary>
		/// Public property: the browser sorts the items by this name.
		/// </summary>
		public string TheText { get { return Header as string; } set { Header = value; } }
		/// <summary>
		/// The full path of the folder.
		/// </summary>
		public string TheFolder { get; set; }
		public TreeView TheTree { get; set; }
		/// <summary>
		/// Sort key of the date column, so a folder sorts by date beside the files in it.
		/// </summary>
		public DateTime AccessDate { get { return Directory.GetLastWriteTime(TheFolder); } }
	}

	/// <summary>
	/// A configuration file in the project browser. The header shows TheText and TheDate in two
	/// columns, under the browser header's Name and Date.
	/// </summary>
	public class FileTreeViewItem : TreeViewItem
	{
		private readonly TextBlock NameBlock = new TextBlock { Width = 200 };
		private readonly TextBlock DateBlock = new TextBlock();
		/// <summary>
		/// Shown in the tooltip and searched. Nothing fills them, so they stay empty.
		/// </summary>
		public readonly string _Ident = "";
		public readonly string _PanelName = "";

		public FileTreeViewItem()
		{
			Header = new StackPanel { Orientation = Orientation.Horizontal, Children = { NameBlock, DateBlock } };
		}

		public FileInfo TheFile { get; set; }
		/// <summary>
		/// Public property: the browser sorts the items by this name.
		/// </summary>
		public string TheText { get { return NameBlock.Text; } set { NameBlock.Text = value; } }
		public string TheDate { get { return DateBlock.Text; } set { DateBlock.Text = value; } }
		/// <summary>
		/// Width of the name column.
		/// </summary>
		public double NameWidth { set { NameBlock.Width = value; } }
		/// <summary>
		/// Sort key of the date column: the last write time, the date TheDate shows.
		/// </summary>
		public DateTime AccessDate { get { return TheFile.LastWriteTime; } }
		public string Ident { get { return _Ident; } }
		public string PanelName { get { return _PanelName; } }
	}
}
