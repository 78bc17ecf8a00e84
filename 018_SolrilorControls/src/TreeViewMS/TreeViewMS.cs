using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TreeViewMS
{
	/// <summary>
	/// Keeps its own selected-node list in m_coll and shows it by setting each node's BackColor and
	/// ForeColor. The native TreeView still selects a single node.
	/// </summary>
	public class TreeViewMS : TreeView 
	{
		/// <remarks>see http://msdn.microsoft.com/en-us/library/windows/desktop/gg153182%28v=vs.85%29.aspx#WM_PRINTCLIENT </remarks>
		internal class NativeInterop
		{
			public const Int32 WM_PRINTCLIENT = 0x0318;
			public const Int32 PRF_CLIENT = 0x00000004;

			[DllImport("user32.dll", EntryPoint = "SendMessage")]
			public static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wParam, IntPtr lParam);

			/// <summary>
			/// True for NT 5.1 and for every major version above 5, so this is also true on Vista
			/// and later.
			/// </summary>
			public static Boolean IsWinXP
			{
				get
				{
					// MSDN: http://msdn.microsoft.com/en-us/library/system.environment.osversion(v=vs.80).aspx
					OperatingSystem os = System.Environment.OSVersion;

					// XP version is 5.1.xxxx.x :D
					return (os.Platform == PlatformID.Win32NT
							&& (os.Version.Major > 5 || (os.Version.Major == 5 && os.Version.Minor == 1)));
				}
			}

			public static Boolean IsWinVista
			{
				get
				{
					// MSDN: http://msdn.microsoft.com/en-us/library/system.environment.osversion(v=vs.80).aspx
					OperatingSystem os = System.Environment.OSVersion;

					return (os.Platform == PlatformID.Win32NT && os.Version.Major >= 6);
				}
			}
		}
		

		private const int TV_FIRST = 0x1100;
		private const int TVM_SETBKCOLOR = (TV_FIRST + 29);
		private const int TVM_SETEXTENDEDSTYLE = (TV_FIRST + 44);

		/// <summary>
		/// TVS_EX_DOUBLEBUFFER is an extended TreeView style sent with TVM_SETEXTENDEDSTYLE.
		/// </summary>
		private const int TVS_EX_DOUBLEBUFFER = 0x0004;

		// MSDN: http://msdn.microsoft.com/en-us/library/windows/desktop/gg153182%28v=vs.85%29.aspx#WM_PRINTCLIENT
		public const Int32 WM_PRINTCLIENT = 0x0318;
		
		public const Int32 PRF_CLIENT  = 0x00000004;

		protected ArrayList m_coll;
		protected TreeNode m_lastNode;
		protected TreeNode m_firstNode;

		public TreeViewMS()
		{
			m_coll = new ArrayList();
			// Added from web, see http://stackoverflow.com/questions/3486211/how-do-i-make-winforms-treeview-stop-flickering
			// It does help though, even without P/Invoke
			this.SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true );

			// When using modern Visual Styles (Windows Vista and later), Invalidate only the needed part (TV_EX_DOUBLEBUFFER)
			// This is the prefered method.
			if(NativeInterop.IsWinVista == false)
			{
				// According to https://connect.microsoft.com/VisualStudio/feedback/details/106251/user-paint-treeview-does-not-honor-themes-on-windows-xp-and-earlier-versions-of-windows-os-regardless-of-theme-settings-are-defined-in-the-manifest
				// Microsofts User Paint TreeView does not honor themes when using Windows XP or earlier versions of Windows OS regardless of theme settings are defined in the manifest. 
				// However it is correct and does work over Windows Vista and above because they wrote it for present and future time. 
				
				//Its basically a failed implementation of MSDN Example Code and their attempt to implement this example as per the URL below. 
				//Windows XP and earlier versions do not honor "User Paint" or "Owner Draw" on an app local basis, instead it must be on an application system wide basis which is not documented. 
				//This example firstly does not work anywhere and secondly because why implement and overwrite themes themselves for historic or legacy support - please grow up and smell the roses.

				this.SetStyle( ControlStyles.UserPaint, true );
			}
		}

		/// <summary>
		/// wParam is the mask of styles to change and lParam their new values. Nothing is sent when
		/// no flag is set. The OptimizedDoubleBuffer style set in the constructor makes
		/// DoubleBuffered true.
		/// </summary>
		private void UpdateExtendedStyles()
		{
			int flags = 0;
			if(DoubleBuffered)
				flags |= TVS_EX_DOUBLEBUFFER;

			if(flags != 0)
				NativeInterop.SendMessage(this.Handle, TVM_SETEXTENDEDSTYLE, (IntPtr)TVS_EX_DOUBLEBUFFER, (IntPtr)flags);
		}

		/// <summary>
		/// These messages need a window handle, so they are sent here. They are sent again whenever
		/// the handle is recreated.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			UpdateExtendedStyles();
			// Because IsWinXP is true for NT 5.1 and every later major version, this sends the
			// colour only on older systems.
			if(NativeInterop.IsWinXP == false)
				NativeInterop.SendMessage(Handle, TVM_SETBKCOLOR, IntPtr.Zero, (IntPtr)ColorTranslator.ToWin32(this.BackColor));
		}

		/// <summary>
		/// With UserPaint on, WM_PRINTCLIENT asks the default window procedure to render the tree
		/// into the paint HDC. The HDC must be released before base.OnPaint uses the Graphics
		/// again.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.GetStyle(ControlStyles.UserPaint))
			{
				// MSDN: Notifies a window that its client area must be painted.
				Message m = new Message();
				m.HWnd = this.Handle;
				m.Msg = NativeInterop.WM_PRINTCLIENT;
				m.WParam = e.Graphics.GetHdc();
				m.LParam = (IntPtr)NativeInterop.PRF_CLIENT;
				DefWndProc(ref m);
				e.Graphics.ReleaseHdc(m.WParam);
			}
			base.OnPaint (e);
		}

		/// <summary>
		/// The old list is emptied in place before it is replaced. A caller holding it sees it
		/// empty, unless the current list itself is passed back, which keeps it.
		/// </summary>
		public ArrayList SelectedNodes {
			get { return m_coll; }
			set { 
				removePaintFromNodes();
				if(m_coll != value)
					m_coll.Clear(); 
				m_coll = value;
				paintSelectedNodes();
			}
		}

		/// <summary>
		/// A plain click on a node that is already selected returns early, so the multi-selection
		/// survives. Any other plain click replaces the selection. Modifiers are compared for
		/// equality, so Ctrl+Shift counts as neither.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			//Get the state of the control and the shift keys
			bool bControl = (ModifierKeys == Keys.Control) ;
			bool bShift = (ModifierKeys == Keys.Shift);

			if(!bControl && !bShift)
			{
				//This is a new group of selected nodes, so first
				//remove the previous selections
				TreeNode n = this.GetNodeAt(e.X, e.Y);
				if(n != null)
				{
					foreach(TreeNode tn in m_coll)
					{
						if(n.Equals(tn))
						{
							return;
						}
					}
				
					if(m_coll != null && m_coll.Count > 0)
					{
						removePaintFromNodes();
						m_coll.Clear();
					}

					m_coll.Add(n);
					this.SelectedNode = n;
					paintSelectedNodes();
				}
			}
		}

		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect (e);

			//Get the state of the control and the shift keys
			bool bControl = (ModifierKeys == Keys.Control) ;
			bool bShift = (ModifierKeys == Keys.Shift);

			//If the control key is down and the node is already 
			//selected then we must want to remove it from
			//the selected nodes rather than select it.
			if(bControl && m_coll.Contains(e.Node))
			{
				//Stop the selection from changing
				e.Cancel = true;
				
				// Highlight is removed from all nodes before the removal so the removed node loses
				// its colours. The rest are repainted.
				removePaintFromNodes();
				m_coll.Remove(e.Node);
				paintSelectedNodes();
			}
			else
			{
				//Save the node so that we can check it next time
				//to see if the control key was down
				m_lastNode = e.Node;

				//If this is a regular selection (not shift) then 
				//save the node so that it can be used to draw from
				if(!bShift)
				{
					m_firstNode = e.Node;
				}
			}
		}

		/// <summary>
		/// Ctrl toggles the node, Shift adds a range from m_firstNode, and a plain selection
		/// replaces the list.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect (e);

			//Get the state of the control and the shift keys
			bool bControl = (ModifierKeys == Keys.Control) ;
			bool bShift = (ModifierKeys == Keys.Shift);

			
			if(bControl)
			{
				//We want to extend a non-contiguous selection from the
				//previous selection

				//If the node is already selected, then deselect it because
				//this is the windows way
				if(!m_coll.Contains(e.Node))
				{
					m_coll.Add(e.Node);
				}
				else
				{
					removePaintFromNodes();
					m_coll.Remove(e.Node);
				}
				paintSelectedNodes();
			}
			else
			{
				if(bShift)
				{
					//We want to extend a contiguous selection downwards from the
					//node of the first selection
					Queue q = new Queue();
					TreeNode n1 = m_firstNode != null ? m_firstNode : e.Node;
					TreeNode n2 = e.Node;
					//check to see if the first node is a child of the second node and draw that
					bool parent = isParent(n1, n2);
					if(!parent)
					{
						//or if the second node is a child of the first node and draw that
						parent = isParent(n2, n1);
						if(parent)
						{
							TreeNode temp = n1;
							n1 = n2;
							n2 = temp;
						}
					}
					//if parent:
					if(parent)
					{
						// Stopping at n1.Parent includes n1 itself. For a root n1 the walk ends at
						// null after the root.
						for(TreeNode n = n2; n != n1.Parent; n = n.Parent)
						{
							if(!m_coll.Contains(n))
							{
								q.Enqueue(n);
							}
						}
					}
					//check to see if the nodes are on the same level
					else if((n1.Parent == null && n2.Parent == null) || ((n1.Parent!=null) && (n1.Parent.Nodes.Contains(n2))))
					{
						int i = n1.Index;
						int j = n2.Index;
						//set temp node to n with lesser index:
						if(j<i)
						{
							TreeNode temp = n1;
							n1 = n2;
							n2 = temp;
							i = n1.Index;
							j = n2.Index;
						}
						//loop through and add all the selected nodes to the queue:
						for(TreeNode n = n1; i<=j; i++)
						{
							if(!m_coll.Contains(n))
							{
								q.Enqueue(n);
							}

							n = n.NextNode;
						}
		
					}
					//else one of the nodes is a parent of the other
					//currently the only option is to draw just the two nodes
					else
					{
						// Reached when the nodes are neither in one ancestor chain nor siblings.
						// Only the two endpoints are queued.
						if(!m_coll.Contains(n1))
						{
							q.Enqueue(n1);
						}
						if(!m_coll.Contains(n2))
						{
							q.Enqueue(n2);
						}
					}
					//Here we copy the nodes from the queue to the main collection
					m_coll.AddRange(q);
					//Now paint the nodes
					paintSelectedNodes();

					//Save the node so that we can work out the direction
					//of the next shift extended selection from it
					m_firstNode = e.Node;
				}
				else
				{
					//We want a standard non contiguous selection so
					//first remove the other selected nodes
					if(m_coll != null && m_coll.Count > 0)
					{
						removePaintFromNodes();
						m_coll.Clear();
					}

					//and add the newly selected node
					m_coll.Add(e.Node);
				}
				
			}
		}


		/// <summary>
		/// True when the nodes are the same or parentNode is an ancestor of childNode.
		/// </summary>
		protected bool isParent(TreeNode parentNode, TreeNode childNode)
		{
			//return true if the parent node is equal to the child node:
			if(parentNode == childNode)
				return true;

			//loop iteratively through all the nodes parents to see if the parent node is in the parent:
			TreeNode tn = childNode;
			bool found = false;
			while(!found && (tn != null))
			{
				tn = tn.Parent;
				found = (tn == parentNode);
			}
			return found;
		}

		/// <summary>
		/// Only sets colours. A node dropped from m_coll keeps them unless removePaintFromNodes ran
		/// before it was dropped.
		/// </summary>
		protected void paintSelectedNodes()
		{
			foreach(TreeNode t in m_coll)
			{
				t.BackColor = SystemColors.Highlight;
				t.ForeColor = SystemColors.HighlightText;
			}
		}

		/// <summary>
		/// Colours are read from the first node's tree. If that node is detached, nothing is reset.
		/// An empty list is a no-op.
		/// </summary>
		protected void removePaintFromNodes()
		{
			if(m_coll.Count == 0)
				return;

			TreeNode _tempNode = (TreeNode)m_coll[0];
			if(_tempNode.TreeView != null)
			{
				Color c1 = _tempNode.TreeView.BackColor;
				Color c2 = _tempNode.TreeView.ForeColor;

				foreach(TreeNode t in m_coll)
				{
					t.BackColor = c1;
					t.ForeColor = c2;
				}
			}

		}
	}
}
