/*
 * Turns precomputed block nodes, each holding start and end offsets and a collapsed header, into
 * AvalonEdit foldings. UpdateFoldings builds the list through CreateNewFoldings and passes it to
 * the FoldingManager. Nodes whose offsets fall outside the document are skipped, and the result is
 * sorted by start offset.
 */
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit;

using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Editing;
using System;
using ICSharpCode.AvalonEdit.Folding;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class FoldingFormulaEditor
    {
		private List<TIpBlockTreeNode> _blockNodes = new List<TIpBlockTreeNode>();

		/// <summary>
		/// blocks where the editor begins to fold the formels
		/// </summary>
		public System.Collections.Generic.List<TIpBlockTreeNode> BlockNodes
		{
			get { return _blockNodes; }
			set { _blockNodes = value; }
		}

		/// <summary>
		/// Update Current folds in editor
		/// </summary>
		public void UpdateFoldings(FoldingManager manager, TextDocument document)
		{
			// CreateNewFoldings always sets this to -1, meaning no error position.
			int firstErrorOffset;
			IEnumerable<NewFolding> newFoldings = CreateNewFoldings(document, out firstErrorOffset);
			manager.UpdateFoldings(newFoldings, firstErrorOffset);
		}
        
        /// <summary>
        /// Returns the list of new foldings (blocks)
        /// </summary>
        public IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
       
			    List<NewFolding> newFoldings = new List<NewFolding>();



                // An exception while walking the nodes is swallowed, and the foldings collected
                // before it are still returned.
                try
                {
                    if (BlockNodes != null)
                    {
						foreach (TIpBlockTreeNode node in BlockNodes)
                        {
                            CreateFolding(document, newFoldings, node);
                        }
                    }
                }
                catch (Exception)
                {
                }
            
            firstErrorOffset = -1;
            // Sorted by StartOffset, the order that FoldingManager.UpdateFoldings expects.
            newFoldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            return newFoldings;
        }

		/// <summary>
		/// Accepts any tree node but only adds a folding for block nodes, using HeaderCollapsed as
		/// the text shown while the block is folded.
		/// </summary>
		private void CreateFolding(TextDocument document, List<NewFolding> foldMarkers, TIpTreeNode node)
		{
			if (node is TIpBlockTreeNode)
			{
				TIpBlockTreeNode BlockNode = (TIpBlockTreeNode)node;
				if (CheckStartEndBlock(document, BlockNode.StartBlock, BlockNode.EndBlock))
				{
					NewFolding newFolding = new NewFolding(BlockNode.StartBlock, BlockNode.EndBlock);
					newFolding.Name = BlockNode.HeaderCollapsed;
					foldMarkers.Add(newFolding);
				}
			}
		}
		/// <summary>
		/// Both offsets must lie between 0 and TextLength inclusive. For a 100-character document,
		/// 100 passes and 101 fails. Only the range is checked, not the order of start and end.
		/// </summary>
		private bool CheckStartEndBlock(TextDocument document, int StartBlock, int EndBlock)
		{
			if (StartBlock < 0 || StartBlock > document.TextLength)
				return false;
			if (EndBlock < 0 || EndBlock > document.TextLength)
				return false;
			return true;
		}



	}
}
