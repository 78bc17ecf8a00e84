/*
 * Adds pages to a paper view as an undoable command: either one page, or, for NrOfPages, a range
 * created by AddPageRange with the stored count. The constructor records nrOfPages minus the
 * current page count, and Undo uses that difference to remove pages at the end. For example, with
 * 3 pages and nrOfPages 5, _diffPages is 2, so Undo passes Count - 2 to RemovePageFrom.
 */
using System;
using Solrilor.Documentation.Design;
using Solrilor.Utils.Command;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.Commands
{
    public enum AddPageType
    {
        Single,
        NrOfPages
    }

    public class AddPageCommand : ElementCommand
    {
        private PaperView _paperView;
        private AddPageType _type;
        private int _nrOfPages;
        private int _diffPages;

        public AddPageCommand(PaperView paperView, AddPageType type, int nrOfPages)
        {
            _paperView = paperView;
            _type = type;
            _nrOfPages = nrOfPages;
            _diffPages = nrOfPages - paperView.NrOfPages;
        }

        public override void Execute()
        {
            switch (_type)
            {
                case AddPageType.Single: _paperView.AddPage(false); break;
                case AddPageType.NrOfPages: _paperView.AddPageRange(_nrOfPages, false); break;
                default: throw new NotImplementedException("This AddPageType is not implemented yet");
            }
        }

        public override void Undo()
        {
            switch (_type)
            {
                case AddPageType.Single: _paperView.RemovePage(); break;
                case AddPageType.NrOfPages: _paperView.RemovePageFrom(_paperView.PaperControls.Count - _diffPages, false); break;
                default: throw new NotImplementedException("This AddPageType is not implemented yet");
            }
        }
    }
}
