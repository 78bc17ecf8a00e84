/*
 * Gives the Expander a design surface on which its content panel, not the expander itself, hosts
 * dropped child controls, and picks the resize grips shown from the expander's sizing and docking
 * flags. Initialize must run first, since it caches the expander that SelectionRules reads.
 */
namespace Solrilor.Controls.Containers
{
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	
	/// <summary>
	/// Designer for the <see cref="Expander"/> control.
	/// </summary>
	public class ExpanderDesigner : ParentControlDesigner
	{
		private Expander _expander;
		
		/// <inheritdoc />
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			
			if (Control is Expander)
			{
				_expander = (Expander)this.Control;
				// Registers the content panel as a nested design surface named "Content", so
				// controls dropped there become children of Content.
				EnableDesignMode(((Expander)this.Control).Content, "Content");
			}
		}
		
		/// <inheritdoc />
		public override bool CanParent(Control control)
		{
			return control != null;
		}
		
		/// <inheritdoc />
		public override bool CanParent(ControlDesigner controlDesigner)
		{
			if (controlDesigner != null && controlDesigner.Control != null)
				return true;
			return false;
		}
		
		/// <inheritdoc />
		public override SelectionRules SelectionRules
		{
			get
			{
				// Plain AutoSize with neither single-axis flag leaves no size to set by hand, so
				// only moving is offered.
				bool isNoneResizable = (!_expander.AutoSizeOnlyHorizontally &&
				                        !_expander.AutoSizeOnlyVertically &&
				                        _expander.AutoSize);
					
				if (isNoneResizable)
					return SelectionRules.Moveable | SelectionRules.Locked;
				// Width follows the content, so only top and bottom grips stay; Fill docking
				// removes every grip.
				if (_expander.AutoSizeOnlyHorizontally)
				{
					if (_expander.Dock == DockStyle.Fill)
						return SelectionRules.None;
					return SelectionRules.Moveable | SelectionRules.TopSizeable | SelectionRules.BottomSizeable;
				}
				if (_expander.AutoSizeOnlyVertically)
				{
					if (_expander.Dock == DockStyle.Fill)
						return SelectionRules.None;
					return SelectionRules.Moveable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
				}
				if (_expander.Dock == DockStyle.Fill)
					return SelectionRules.None;
				return SelectionRules.Moveable | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
			}
		}
		
		/// <inheritdoc />
		public override ICollection AssociatedComponents
		{
			get
			{
				// Ties the content panel's children to the expander, so the designer handles them
				// together with it.
				return ((Expander)Control).Content.Controls;
			}
		}
	}
}
