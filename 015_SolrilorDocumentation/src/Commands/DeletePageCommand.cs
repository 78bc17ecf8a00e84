/*
 * Deletes pages from a paper view as an undoable command in one of four modes: a single page,
 * every page from an index on, all pages, or a list of page numbers. Execute first saves a
 * DesignPageDescription of each affected page into _list in page order, then removes the pages.
 * Undo inserts empty pages at the same positions and applies the saved descriptions in that order,
 * so _list entry i belongs to the i-th restored page. After restoring, Undo calls FinishUpdating
 * on the paper view's InfoContainer when one is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Documentation.Design;
using Solrilor.Utils.Command;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.ResizingComponents;

namespace Solrilor.Documentation.Commands
{
    public class DeletePageCommand : ElementCommand
    {
        #region fields
        /// <summary>
        /// The list is cleared at the start of each Execute, so running Execute again replaces the
        /// old entries.
        /// </summary>
        private List<DesignPageDescription> _list = new List<DesignPageDescription>();
        private PaperView _paperView;
        /// <summary>
        /// Used by Single and RangeFrom; the list constructor passes -1, because
        /// SpecificPageNumbers reads _pageNumbers instead.
        /// </summary>
        private int _pageNr = -1;
        private DeletionType _type;
        private List<int> _pageNumbers; 
        #endregion
        #region c'tor
        public DeletePageCommand(PaperView paperView, DeletionType type, int pageNr)
        {
            _paperView = paperView;
            _pageNr = pageNr;
            _type = type;
        }

        public DeletePageCommand(PaperView paperView, DeletionType type, List<int> pageNrs)
            :this(paperView, type, -1)
        {
            // Copied so that later changes to the caller's list leave the stored page numbers
            // unchanged.
            _pageNumbers = new List<int>(pageNrs);
        }       
        #endregion
        #region implements ICommand
        public override void Execute()
        {
            PaperControl paperControl = null;

            DesignPageDescription pageDesc = null;
            _list.Clear();
            switch (_type)
            {
                case DeletionType.Single:
                    // The description is taken before RemovePageAt, while the index still points
                    // at the page being deleted.
                    paperControl = _paperView.PaperControls[_pageNr];
                    pageDesc = paperControl.ContentPanel.GetPageDescription();
                    _list.Add(pageDesc);
                    _paperView.RemovePageAt(_pageNr, false);
                    break;
                case DeletionType.RangeFrom:
                    // For example, with 5 pages and _pageNr 2, pages 2, 3 and 4 are saved, and
                    // Undo inserts three pages starting at index 2.
                    for (int i = _pageNr; i < _paperView.PaperControls.Count; i++)
                    {
                        paperControl = _paperView.PaperControls[i];
                        pageDesc = paperControl.ContentPanel.GetPageDescription();
                        _list.Add(pageDesc);
                    }
                    _paperView.RemovePageFrom(_pageNr, false);
                    break;
                case DeletionType.All:
                    for (int i = 0; i < _paperView.PaperControls.Count; i++)
                    {
                        paperControl = _paperView.PaperControls[i];
                        pageDesc = paperControl.ContentPanel.GetPageDescription();
                        _list.Add(pageDesc);
                    }
                    _paperView.RemoveAllPages(false);
                    break;
                case DeletionType.SpecificPageNumbers:
                    // Controls are collected first and removed in one call, so every number in
                    // _pageNumbers indexes the page layout as it was before any removal.
                    List<PaperControl> controlsToDelete = new List<PaperControl>();
                    for(int i = 0; i < _pageNumbers.Count; i++)
                    {
                        int pageNr = _pageNumbers[i];
                        PaperControl control = _paperView.PaperControls[pageNr];
                        pageDesc = control.ContentPanel.GetPageDescription();
                        _list.Add(pageDesc);
                        controlsToDelete.Add(control);
                    }
                    _paperView.RemovePages(controlsToDelete);
                    break;
                default:
                    throw new NotImplementedException("Deletion type not recognized");
            }
        }

        public override void Undo()
        {
            PaperControl paperControl = null;
            List<PaperControl> paperControls = null;
            switch (_type)
            {
                case DeletionType.Single:
                    paperControl = _paperView.InsertEmptyPaperAt(_pageNr);
                    paperControl.ContentPanel.SetPageDescription(_list[0]);
                    break;
                case DeletionType.RangeFrom:
                    paperControls = _paperView.InsertPageRange(_pageNr, _list.Count);
                    for (int i = 0; i < paperControls.Count; i++)
                    {
                        paperControls[i].ContentPanel.SetPageDescription(_list[i]);
                    }
                    break;
                case DeletionType.All:
                    paperControls = _paperView.InsertPageRange(0, _list.Count);
                    for (int i = 0; i < paperControls.Count; i++)
                    {
                        paperControls[i].ContentPanel.SetPageDescription(_list[i]);
                    }
                    break;
                case DeletionType.SpecificPageNumbers:
                    // Pages go back one by one at their stored numbers, which restores the layout
                    // when the numbers are ascending: deleting 1 and 3 from pages 0 to 4 leaves 0,
                    // 2, 4, and inserting at 1 and then at 3 gives 0 to 4 again.
                    for (int i = 0; i < _pageNumbers.Count; i++)
                    {
                        int pageNr = _pageNumbers[i];
                        paperControl = _paperView.InsertEmptyPaperAt(pageNr);
                        paperControl.ContentPanel.SetPageDescription(_list[i]);
                    }
                    break;
                default:
                    throw new NotImplementedException("Deletion type not recognized");
            }

            if (_paperView.InfoContainer != null)
            {
                _paperView.InfoContainer.FinishUpdating();
            }
        }
        #endregion
    }
}
