/*
 * Edits an if / else-if / else structure as a vertical list of IfStatementBlock controls plus an
 * else checkbox. Setting Value stores the IfElseData in the base class and rebuilds the blocks
 * from it; reading Value writes the blocks back into that stored object before returning it.
 * Position in the panel decides the role: the first block is the if condition, with its close
 * button disabled, and later blocks are else-if conditions that can be closed.
 */
using Solrilor.MeasurementFlowControl.Sequences;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public partial class IfElseConstraintControl : AbstractConstraintControl
    {
        public IfElseConstraintControl()
        {
            InitializeComponent();

            ShowLabel = false;
        }

        #region Properties

        public override object Value
        {
            get
            {
                // Fills the object held by base.Value in place and returns that same object, so
                // each read clears and rebuilds its ElseIfConditions.
                CollectValues((IfElseData)base.Value);
                return base.Value;
            }
            set
            {
                // The value must be a non-null IfElseData, because SetBlocks casts and reads it.
                base.Value = value;
                // Existing blocks are removed first, so the panel shows only the new data.
                while (rflpStatements.Controls.Count > 0)
                {
                    // Index 0 is taken each time, because removal shifts the remaining blocks
                    // down; the handler is detached so a disposed block keeps no reference to this
                    // control.
                    IfStatementBlock oldBlock = (IfStatementBlock)rflpStatements.Controls[0];
                    oldBlock.CloseContainer.Close -= CloseContainer_Close;
                    rflpStatements.Controls.Remove(oldBlock);
                    oldBlock.Dispose();
                }
                SetBlocks((IfElseData)value);
            }
        }

        #endregion

        #region Events

        private void btAddIfStatement_Click(object sender, EventArgs e)
        {
            // The new block is appended after the existing ones, so CollectValues reads it as the
            // last else-if condition.
            AddStatement("", true);
        }

        private void CloseContainer_Close(object sender, EventArgs e)
        {
            // The sender is a block's CloseContainer, whose Parent is the block itself; detaching
            // the handler first means a repeated Close is not handled here again.
            Solrilor.Controls.Containers.CloseContainer closeContainer = (Solrilor.Controls.Containers.CloseContainer)sender;
            closeContainer.Close -= CloseContainer_Close;
            IfStatementBlock ifBlock = (IfStatementBlock)closeContainer.Parent;
            rflpStatements.Controls.Remove(ifBlock);
        }

        #endregion

        #region Methods

        private void AddStatementWithoutCloseButton(string formula, bool isElseIf)
        {
            IfStatementBlock block = AddStatement(formula, isElseIf);
            block.CloseContainer.EnableCloseButton = false;
        }
        
        /// <summary>
        /// Only else-if blocks get the "Else If" label; the first block keeps its resource text.
        /// The Close handler is attached for every block, including the first.
        /// </summary>
        private IfStatementBlock AddStatement(string formula, bool isElseIf)
        {
            IfStatementBlock block = new IfStatementBlock();
            if (isElseIf)
            {
                block.IfText = "Else If";
            }
            block.CloseContainer.Close += CloseContainer_Close;
            block.Formula = formula;

            rflpStatements.Controls.Add(block);
            return block;
        }

        /// <summary>
        /// Example: IfCondition "x&gt;0" and ElseIfConditions ["x&lt;0"] give a first block
        /// "x&gt;0" without a close button, then an "Else If" block "x&lt;0". An empty IfCondition
        /// with no else-ifs gives one empty if block.
        /// </summary>
        private void SetBlocks(IfElseData data)
        {
            string formula = data.IfCondition;
            bool elseClause = data.HasElse;
            if (String.IsNullOrEmpty(formula) && data.ElseIfConditions.Count == 0)
            {
                AddStatementWithoutCloseButton("", false);
            }
            else
            {
                AddStatementWithoutCloseButton(formula, false);

                for(int i=0; i<data.ElseIfConditions.Count; i++)
                {
                    formula = data.ElseIfConditions[i];
                    AddStatement(formula, true);
                }
            }
            ckbElseStatement.Checked = elseClause;
        }

        /// <summary>
        /// Example: blocks A, B and C give IfCondition A and ElseIfConditions [B, C]. With no
        /// blocks the loop is skipped and IfCondition keeps its previous value.
        /// </summary>
        private void CollectValues(IfElseData data)
        {
            data.ElseIfConditions.Clear();
            for (int i = 0; i < rflpStatements.Controls.Count; i++)
            {
                IfStatementBlock block = (IfStatementBlock)rflpStatements.Controls[i];
                if (i == 0)
                {
                    data.IfCondition = block.Formula;
                }
                else
                {
                    data.ElseIfConditions.Add(block.Formula);
                }
            }
            data.HasElse = ckbElseStatement.Checked;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
