/*
 * Base command with empty Execute, Undo and Dispose and a settable CanExecute; MergeWith returns
 * null, so it never merges.
 */
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
	public class Command : AbstractCommand
	{
    public override bool CanExecute
    {
      get;
      set;
    }

    public override void CanExecuteChanged()
    {

    }

    public override void Execute()
    {

    }

    public override void Undo()
    {

    }

    public override Utils.Command.ICommand MergeWith(Utils.Command.ICommand command)
    {
      return null;
    }

    public override void Dispose()
    {

    }
	}
}
