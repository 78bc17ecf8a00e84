/*
 * Runs a list of inner commands as one undoable step; the list is filled through Commands after
 * construction. Execute runs the commands in list order, and Undo runs them from last to first, so
 * each is reverted in the opposite order from how it was applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
	public class MultiLockAxesCommand : Command
	{
		List<ICommand> _commands = new List<ICommand>();
		List<TransAsAxis> _axes = new List<TransAsAxis>();

    public MultiLockAxesCommand(List<TransAsAxis> axes)
    {
      _axes = axes;
    }

    public List<ICommand> Commands
    {
      get
      {
        return _commands;
      }

    }

    /// <summary>
    /// An exception in any inner command undoes the commands already run, in reverse order, and
    /// is passed on to the caller.
    /// </summary>
    public override void Execute()
    {
      int done = 0;
      try
      {
        for (int i = 0; i < Commands.Count; i++)
        {
          Commands[i].Execute();
          done = i + 1;
        }
      }
      catch (Exception)
      {
        for (int j = done - 1; j >= 0; j--)
        {
          Commands[j].Undo();
        }
        throw;
      }
    }

    public override void Undo()
    {
      if (Commands != null)
      {
        for (int i = Commands.Count - 1; i >= 0; i--)
        {
          Commands[i].Undo();
        }
      }
    }

    /// <summary>
    /// Pairs inner commands by index with those of the earlier MultiLockAxesCommand. A pair that
    /// merges replaces this command's entry; a pair that does not keeps it. With 3 new and 2 old
    /// entries, the third new entry is kept as it is, and old entries beyond this command's count
    /// are dropped.
    /// </summary>
    public override ICommand MergeWith(ICommand previousCommand)
    {
      MultiLockAxesCommand cmd = previousCommand as MultiLockAxesCommand;
      if (cmd != null)
      {
        MultiLockAxesCommand rv = new MultiLockAxesCommand(_axes);
        rv.Commands.AddRange(Commands);

        for (int i = 0; i < Commands.Count; i++)
        {
          if (i < cmd.Commands.Count)
          {
            ICommand newC = Commands[i];
            ICommand oldC = cmd.Commands[i];
            ICommand merged = newC.MergeWith(oldC);

            if (merged != null)
            {
              rv.Commands[i] = merged;
            }
          }
        }
        return rv;
      }

      return null;
    }
	}
}
